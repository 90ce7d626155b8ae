using System.Collections;
using UnityEngine;

/// <summary>
/// One cell of the loot grid: a dropped hero, a dropped equipment, a rating reward with its
/// rating stars, or an empty padding cell. Cells are created hidden and pop in one by one.
/// </summary>
public class UIBattleResult_LootSlot : iMono
{
	public RectTransform slotIcon_RT;
	/// <summary>
	/// Rating stars of a rating reward, one per rating point (1 to 3).
	/// </summary>
	public GameObject[] ratingStar_GOs;

	private UIBattleResult_Data.Loot loot;
	private SlotIcon slotIcon;
	private bool isDone;

	private const float popTime = 0.15f;

	public void Setup(UIBattleResult_Data.Loot loot)
	{
		this.loot = loot;

		slotIcon = SlotIcon.Load(slotIcon_RT);
		switch (loot.type)
		{
		case UIBattleResult_Data.Loot.Type.HERO:
			slotIcon.Setup(new SlotIconData(loot.heroData));
			break;
		case UIBattleResult_Data.Loot.Type.EQUIP:
			slotIcon.Setup(new SlotIconData(loot.equipmentData, false, false));
			break;
		case UIBattleResult_Data.Loot.Type.EXTRA:
			slotIcon.Setup(new SlotIconData(new UserAsset(loot.reward)));
			break;
		default:
			slotIcon.SetupEmpty();
			break;
		}

		for (int i = 0; i < ratingStar_GOs.Length; ++i)
		{
			ratingStar_GOs[i].SetActive(loot.type == UIBattleResult_Data.Loot.Type.EXTRA && i < loot.rating);
		}
	}

	/// <summary>
	/// Shows the cell with a pop and returns how long to wait before the next one; empty cells
	/// appear at once. A cell already shown returns 0.
	/// </summary>
	public float Play()
	{
		if (isDone)
			return 0f;
		isDone = true;
		gameObject.SetActive(true);
		if (loot.type == UIBattleResult_Data.Loot.Type.EMPTY)
		{
			transform.localScale = Vector3.one;
			return 0f;
		}
		StartCoroutine(PopIn());
		return popTime;
	}

	private IEnumerator PopIn()
	{
		for (float t = 0; t < popTime; t += Time.deltaTime)
		{
			float scale = Easing.easeOutBack(0f, 1f, t / popTime);
			transform.localScale = new Vector3(scale, scale, scale);
			yield return null;
		}
		transform.localScale = Vector3.one;
	}

	public void ForceDone()
	{
		isDone = true;
		StopAllCoroutines();
		gameObject.SetActive(true);
		transform.localScale = Vector3.one;
	}

	void OnDestroy()
	{
		if (slotIcon != null)
			slotIcon.Unload();
	}
}
