using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Icon of a skill (passive, equipment skill ...) with its level, loaded from its prefab into a
/// container; an empty slot when there is no skill. A tap calls the click action.
/// </summary>
public class SkillIcon : iMono, IPointerClickHandler
{
	public const string PREFAB_PATH = "Prefabs/UI/SkillIcon";

	public Image icon_Image;
	public Text level_Label;
	public GameObject empty_GO;

	public UISkillData skillData { get; private set; }

	private Action onClick;

	/// <summary>
	/// Loads a skill icon into container.
	/// </summary>
	public static SkillIcon Load(RectTransform container)
	{
		GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH);
		GameObject go = (GameObject)Instantiate(prefab, container, false);
		go.name = "SkillIcon";
		go.SetActive(true);
		SkillIcon skillIcon = go.GetComponent<SkillIcon>();
		if (skillIcon == null)
		{
			skillIcon = go.AddComponent<SkillIcon>();
		}
		// Keeps the prefab's own layout inside the container (as Instantiate with a parent does).
		ScrollViewUtil.GetRect(go);
		if (container != null)
		{
			go.layer = container.gameObject.layer;
		}
		skillIcon.Setup(null);
		return skillIcon;
	}

	/// <summary>
	/// Shows the skill; null shows an empty slot.
	/// </summary>
	public void Setup(UISkillData skillData)
	{
		this.skillData = skillData;
		bool have = skillData != null;
		empty_GO.SetActive(!have);
		icon_Image.enabled = have;
		level_Label.gameObject.SetActive(have);
		if (!have)
		{
			icon_Image.sprite = null;
			level_Label.text = string.Empty;
			return;
		}
		TextureRawBundle texture = DLC.Loader.GetTextureRawBundle(skillData.iconSpriteName);
		icon_Image.sprite = texture != null ? texture.GetSprite() : UIResource.GetPassiveSkillIconSprite(skillData.skillServerData.skillID);
		level_Label.text = "Lv." + skillData.skillLevel;
	}

	/// <summary>
	/// Tap action; not called while the slot is empty.
	/// </summary>
	public void SetOnClick(Action onClick)
	{
		this.onClick = onClick;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (skillData != null && onClick != null)
		{
			onClick();
		}
	}

	public void Unload()
	{
		Destroy(gameObject);
	}
}
