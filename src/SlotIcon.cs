using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The square icon of a hero, an equipment or an item (with rarity panel, value, name, marks,
/// selection number and dim / dark overlays), loaded from its prefab into a container. A tap
/// calls the click action; a long tap opens the matching info popup (hero profile, equipment,
/// item) when asked for.
/// </summary>
public class SlotIcon : iMono, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerClickHandler
{
	public enum VisibleType
	{
		NORMAL,
		DIM,
		DARK,
		Invisible,
		Visible = NORMAL
	}

	public enum HeroLayoutType
	{
		ICON_ONLY,
		FULL_INFO_1,
		FULL_INFO_2
	}

	public enum HeroValueType
	{
		LEVEL,
		HP,
		ATK,
		DEF,
		RCV
	}

	public enum ItemLayoutType
	{
		QUANTITY,
		ITEM_ONLY,
		NAME_ONLY,
		QUANTITY_AND_NAME
	}

	public enum EquipmentLayoutType
	{
		NORMAL,
		THIN
	}

	public enum AnimationType
	{
		BREAK_DOWN
	}

	public const string PREFAB_PATH = "Prefabs/UI/SlotIcon";

	/// <summary>
	/// Seconds a press must be held to count as a long tap.
	/// </summary>
	public const float LONG_TAP_TIME = 0.5f;

	public GameObject content_GO;
	public Image panel_Image;
	public Image icon_Image;
	public Image element_Image;
	public Text value_Label;
	public Text name_Label;
	public GameObject shadow_GO;
	public GameObject dim_GO;
	public GameObject dark_GO;
	public GameObject selection_GO;
	public Text selection_Label;
	public GameObject favourite_GO;
	/// <summary>Hero in a team, or equipment worn by a hero.</summary>
	public GameObject inUse_GO;
	public GameObject lock_GO;

	public SlotIconData data { get; private set; }

	private Action onClick;

	private Action onLongTap;

	private bool isPressing;

	private bool isLongTapDone;

	private float pressTime;

	private Coroutine animationCoroutine;

	/// <summary>
	/// Loads a slot icon into container.
	/// </summary>
	public static SlotIcon Load(RectTransform container)
	{
		GameObject prefab = Resources.Load<GameObject>(PREFAB_PATH);
		GameObject go = (GameObject)Instantiate(prefab, container, false);
		go.name = "SlotIcon";
		go.SetActive(true);
		SlotIcon slotIcon = go.GetComponent<SlotIcon>();
		if (slotIcon == null)
		{
			slotIcon = go.AddComponent<SlotIcon>();
		}
		// Keeps the prefab's own layout inside the container (as Instantiate with a parent does).
		ScrollViewUtil.GetRect(go);
		if (container != null)
		{
			go.layer = container.gameObject.layer;
		}
		slotIcon.SetupEmpty();
		return slotIcon;
	}

	/// <summary>
	/// Removes the icon.
	/// </summary>
	public void Unload()
	{
		if (this != null && gameObject != null)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Shows data; onClick (may be null) is the tap action.
	/// </summary>
	public void Setup(SlotIconData data, Action onClick = null)
	{
		if (data == null || data.kind == SlotIconData.Kind.EMPTY)
		{
			SetupEmpty();
			this.onClick = onClick;
			return;
		}
		this.data = data;
		this.onClick = onClick;
		onLongTap = data.isAutoLongTapAction ? (Action)OnAutoLongTap : null;
		ResetAnimation();

		content_GO.SetActive(data.visibleType != VisibleType.Invisible);
		shadow_GO.SetActive(data.haveShadow);
		dim_GO.SetActive(data.visibleType == VisibleType.DIM);
		dark_GO.SetActive(data.visibleType == VisibleType.DARK);
		selection_GO.SetActive(data.selection > 0);
		selection_Label.text = data.selection > 0 ? data.selection.ToString() : string.Empty;

		panel_Image.sprite = data.kind == SlotIconData.Kind.EQUIPMENT ? UIResource.GetEQRankBgSprite(data.rarity) : UIResource.GetRankBgSprite(data.rarity);
		icon_Image.sprite = GetIconSprite(data);
		icon_Image.enabled = true;

		bool showValue = false;
		bool showName = false;
		bool showMarks = data.isForceShowInformation;
		bool showElement = false;
		switch (data.kind)
		{
			case SlotIconData.Kind.HERO:
				showElement = data.heroData != null;
				showValue = data.heroData != null && (data.isForceShowLevel || data.heroLayoutType != HeroLayoutType.ICON_ONLY);
				showMarks = data.heroData != null && (showMarks || data.heroLayoutType == HeroLayoutType.FULL_INFO_1);
				break;
			case SlotIconData.Kind.EQUIPMENT:
				showValue = data.isForceShowLevel || data.equipmentLayoutType == EquipmentLayoutType.NORMAL;
				break;
			case SlotIconData.Kind.ITEM:
				showValue = data.userAsset.haveQuantity && (data.itemLayoutType == ItemLayoutType.QUANTITY || data.itemLayoutType == ItemLayoutType.QUANTITY_AND_NAME);
				showName = data.itemLayoutType == ItemLayoutType.NAME_ONLY || data.itemLayoutType == ItemLayoutType.QUANTITY_AND_NAME;
				break;
		}

		element_Image.gameObject.SetActive(showElement);
		if (showElement)
		{
			element_Image.sprite = data.heroData.elementIconSprite;
		}
		value_Label.gameObject.SetActive(showValue);
		value_Label.text = showValue ? data.valueText : string.Empty;
		name_Label.gameObject.SetActive(showName);
		name_Label.text = showName ? data.nameText : string.Empty;

		favourite_GO.SetActive(showMarks && IsFavourite(data));
		inUse_GO.SetActive(showMarks && IsInUse(data));
		lock_GO.SetActive(showMarks && data.kind == SlotIconData.Kind.HERO && data.heroData.isLocked);
	}

	/// <summary>
	/// Shows an empty slot (no click, no long tap).
	/// </summary>
	public void SetupEmpty()
	{
		data = null;
		onClick = null;
		onLongTap = null;
		ResetAnimation();
		content_GO.SetActive(false);
		shadow_GO.SetActive(false);
		dim_GO.SetActive(false);
		dark_GO.SetActive(false);
		selection_GO.SetActive(false);
		icon_Image.sprite = null;
		icon_Image.enabled = false;
	}

	public void SetOnClick(Action onClick)
	{
		this.onClick = onClick;
	}

	/// <summary>
	/// Long tap opens the equipment popup of the shown equipment in mode; isShowActions lets the
	/// popup offer its actions for that mode.
	/// </summary>
	public void SetOnLongTapAsEquipmentIcon(UIEquipmentPopup.Mode mode, bool isShowActions)
	{
		onLongTap = () =>
		{
			if (data != null && data.equipmentData != null)
			{
				UIEquipmentPopup.Get().SetupAndShow(data.equipmentData, mode, isShowActions);
			}
		};
	}

	public void PlayAnimation(AnimationType animationType)
	{
		switch (animationType)
		{
			case AnimationType.BREAK_DOWN:
				ResetAnimation();
				if (gameObject.activeInHierarchy)
				{
					animationCoroutine = StartCoroutine(BreakDown());
				}
				else
				{
					content_GO.SetActive(false);
				}
				break;
		}
	}

	// The icon swells a little, then shrinks and fades out, leaving the slot empty-looking.
	private IEnumerator BreakDown()
	{
		const float swell = 0.1f;
		const float vanish = 0.25f;
		Transform t = content_GO.transform;
		float time = 0f;
		while (time < swell)
		{
			time += Time.deltaTime;
			float s = 1f + 0.15f * Mathf.Clamp01(time / swell);
			t.localScale = new Vector3(s, s, 1f);
			yield return null;
		}
		time = 0f;
		while (time < vanish)
		{
			time += Time.deltaTime;
			float p = Mathf.Clamp01(time / vanish);
			float s = 1.15f * (1f - p);
			t.localScale = new Vector3(s, s, 1f);
			alpha = 1f - p;
			yield return null;
		}
		content_GO.SetActive(false);
		t.localScale = Vector3.one;
		alpha = 1f;
		animationCoroutine = null;
	}

	private void ResetAnimation()
	{
		if (animationCoroutine != null)
		{
			StopCoroutine(animationCoroutine);
			animationCoroutine = null;
		}
		if (content_GO != null)
		{
			content_GO.transform.localScale = Vector3.one;
		}
		if (GetComponent<CanvasGroup>() != null)
		{
			alpha = 1f;
		}
	}

	private static bool IsFavourite(SlotIconData data)
	{
		if (data.kind == SlotIconData.Kind.HERO) return data.heroData.isFavourite;
		if (data.kind == SlotIconData.Kind.EQUIPMENT) return data.equipmentData.isFavourited;
		return false;
	}

	private static bool IsInUse(SlotIconData data)
	{
		if (data.kind == SlotIconData.Kind.HERO) return data.heroData.isHasTeam;
		if (data.kind == SlotIconData.Kind.EQUIPMENT) return data.equipmentData.isEquipped;
		return false;
	}

	private static Sprite GetIconSprite(SlotIconData data)
	{
		switch (data.kind)
		{
			case SlotIconData.Kind.HERO:
				return UIHeroData.GetHeroSprite(data.cardID, UIHeroData.SpriteType.SLOT_ICON);
			case SlotIconData.Kind.EQUIPMENT:
				TextureRawBundle texture = DLC.Loader.GetTextureRawBundle(data.equipmentData.iconSpriteName);
				return texture != null ? texture.GetSprite() : null;
			case SlotIconData.Kind.ITEM:
				return data.userAsset.sprite;
			default:
				return null;
		}
	}

	// The info popup of what is shown: hero profile, equipment or item.
	private void OnAutoLongTap()
	{
		if (data == null)
		{
			return;
		}
		switch (data.kind)
		{
			case SlotIconData.Kind.HERO:
				UIHeroData heroData = data.heroData;
				if (heroData == null)
				{
					heroData = new UIHeroData(ServerConnection.GetInstance().GetHeroCard(data.cardID, 1));
				}
				UIHeroProfilePopup.Get().SetupAndShow(heroData, data.isLongTapOwnHero && data.heroData != null ? UIHeroProfilePopup.Mode.NORMAL : UIHeroProfilePopup.Mode.GALLERY);
				break;
			case SlotIconData.Kind.EQUIPMENT:
				UIEquipmentPopup.Get().SetupAndShow(data.equipmentData, UIEquipmentPopup.Mode.PREVIEW, false);
				break;
			case SlotIconData.Kind.ITEM:
				UIItemPopup.Get().SetupAndShow(data.userAsset);
				break;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		isPressing = true;
		isLongTapDone = false;
		pressTime = Time.realtimeSinceStartup;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isPressing = false;
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		isPressing = false;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// A press that became a long tap is not also a tap.
		if (isLongTapDone)
		{
			isLongTapDone = false;
			return;
		}
		if (onClick != null)
		{
			onClick();
		}
	}

	private void Update()
	{
		if (isPressing && !isLongTapDone && Time.realtimeSinceStartup - pressTime >= LONG_TAP_TIME)
		{
			isPressing = false;
			if (onLongTap != null)
			{
				isLongTapDone = true;
				onLongTap();
			}
		}
	}
}
