using UnityEngine;

/// <summary>
/// What a SlotIcon shows: a hero, an equipment or an item (UserAsset), with the layout and look
/// set through the chainable Set* methods. Built once per row and reused when the row is redrawn.
/// </summary>
public class SlotIconData
{
	public enum Kind
	{
		EMPTY,
		HERO,
		EQUIPMENT,
		ITEM
	}

	public Kind kind { get; private set; }

	public UIHeroData heroData { get; private set; }

	/// <summary>
	/// Card shown when only the card number is known (a friend's invitation).
	/// </summary>
	public int cardID { get; private set; }

	public UIEquipmentData equipmentData { get; private set; }

	public UserAsset userAsset { get; private set; }

	/// <summary>
	/// Shows the level (or the chosen hero value) whatever the layout.
	/// </summary>
	public bool isForceShowLevel { get; private set; }

	/// <summary>
	/// Shows the marks (favourite, in team / equipped, locked) whatever the layout.
	/// </summary>
	public bool isForceShowInformation { get; private set; }

	public bool isAutoLongTapAction { get; private set; }

	/// <summary>
	/// For heroes: the profile opened by the long tap allows its own-hero actions.
	/// </summary>
	public bool isLongTapOwnHero { get; private set; }

	public bool haveShadow { get; private set; }

	/// <summary>
	/// Selection number drawn on the icon (1 for the first picked); 0 or less draws none.
	/// </summary>
	public int selection { get; private set; }

	public SlotIcon.VisibleType visibleType { get; private set; }

	public SlotIcon.HeroLayoutType heroLayoutType { get; private set; }

	public SlotIcon.HeroValueType heroValueType { get; private set; }

	public SlotIcon.ItemLayoutType itemLayoutType { get; private set; }

	public SlotIcon.EquipmentLayoutType equipmentLayoutType { get; private set; }

	private SlotIconData()
	{
		kind = Kind.EMPTY;
		visibleType = SlotIcon.VisibleType.NORMAL;
		heroLayoutType = SlotIcon.HeroLayoutType.ICON_ONLY;
		heroValueType = SlotIcon.HeroValueType.LEVEL;
		itemLayoutType = SlotIcon.ItemLayoutType.QUANTITY;
		equipmentLayoutType = SlotIcon.EquipmentLayoutType.NORMAL;
		isLongTapOwnHero = true;
	}

	/// <summary>
	/// A hero (friends' heroes included); null shows an empty slot.
	/// </summary>
	public SlotIconData(UIHeroData heroData, bool isForceShowLevel = false, bool isForceShowInformation = false) : this()
	{
		this.heroData = heroData;
		if (heroData != null)
		{
			kind = Kind.HERO;
			cardID = heroData.cardID;
		}
		this.isForceShowLevel = isForceShowLevel;
		this.isForceShowInformation = isForceShowInformation;
	}

	/// <summary>
	/// An equipment; null shows an empty slot.
	/// </summary>
	public SlotIconData(UIEquipmentData equipmentData, bool isForceShowLevel = false, bool isForceShowInformation = false) : this()
	{
		this.equipmentData = equipmentData;
		if (equipmentData != null)
		{
			kind = Kind.EQUIPMENT;
		}
		this.isForceShowLevel = isForceShowLevel;
		this.isForceShowInformation = isForceShowInformation;
	}

	/// <summary>
	/// An item, currency or reward; heroes and equipments given as assets are shown as such, with
	/// the asset's quantity.
	/// </summary>
	public SlotIconData(UserAsset userAsset) : this()
	{
		this.userAsset = userAsset;
		if (userAsset == null || userAsset.type == UserAsset.Type.NONE)
		{
			return;
		}
		kind = Kind.ITEM;
		if (userAsset.type == UserAsset.Type.HERO)
		{
			kind = Kind.HERO;
			heroData = userAsset.hero;
			cardID = heroData.cardID;
		}
		else if (userAsset.type == UserAsset.Type.EQUIP)
		{
			kind = Kind.EQUIPMENT;
			equipmentData = userAsset.equip;
		}
	}

	/// <summary>
	/// The inviting friend's hero, known by its card only.
	/// </summary>
	public SlotIconData(UIHuntingFriendInvitationData invitationData) : this()
	{
		if (invitationData != null)
		{
			kind = Kind.HERO;
			cardID = invitationData.cardID;
		}
	}

	public SlotIconData SetIsAutoLongTapAction(bool isAutoLongTapAction, bool isLongTapOwnHero = true)
	{
		this.isAutoLongTapAction = isAutoLongTapAction;
		this.isLongTapOwnHero = isLongTapOwnHero;
		return this;
	}

	public SlotIconData SetShadow(bool haveShadow)
	{
		this.haveShadow = haveShadow;
		return this;
	}

	public SlotIconData SetSelection(int selection)
	{
		this.selection = selection;
		return this;
	}

	public SlotIconData SetVisibleType(SlotIcon.VisibleType visibleType)
	{
		this.visibleType = visibleType;
		return this;
	}

	public SlotIconData SetHeroLayoutType(SlotIcon.HeroLayoutType heroLayoutType)
	{
		this.heroLayoutType = heroLayoutType;
		return this;
	}

	public SlotIconData SetHeroValueType(SlotIcon.HeroValueType heroValueType)
	{
		this.heroValueType = heroValueType;
		return this;
	}

	public SlotIconData SetItemLayoutType(SlotIcon.ItemLayoutType itemLayoutType)
	{
		this.itemLayoutType = itemLayoutType;
		return this;
	}

	public SlotIconData SetEquipmentLayoutType(SlotIcon.EquipmentLayoutType equipmentLayoutType)
	{
		this.equipmentLayoutType = equipmentLayoutType;
		return this;
	}

	/// <summary>
	/// Rarity of the slot panel.
	/// </summary>
	public int rarity
	{
		get
		{
			switch (kind)
			{
				case Kind.HERO: return heroData != null ? heroData.rarity : 0;
				case Kind.EQUIPMENT: return equipmentData.rarity;
				case Kind.ITEM: return userAsset.panelRarity;
				default: return 0;
			}
		}
	}

	/// <summary>
	/// Text of the value label: the hero value chosen (level, HP, ATK, DEF, RCV), the equipment
	/// level, or the item quantity.
	/// </summary>
	public string valueText
	{
		get
		{
			switch (kind)
			{
				case Kind.HERO:
					if (heroData == null)
					{
						return string.Empty;
					}
					switch (heroValueType)
					{
						case SlotIcon.HeroValueType.HP: return heroData.modHp.ToString();
						case SlotIcon.HeroValueType.ATK: return heroData.modAtk.ToString();
						case SlotIcon.HeroValueType.DEF: return heroData.modDef.ToString();
						case SlotIcon.HeroValueType.RCV: return heroData.modRcv.ToString();
						default: return "Lv." + heroData.level;
					}
				case Kind.EQUIPMENT:
					return equipmentData.levelText;
				case Kind.ITEM:
					return userAsset.quantityText;
				default:
					return string.Empty;
			}
		}
	}

	/// <summary>
	/// Name shown under the icon.
	/// </summary>
	public string nameText
	{
		get
		{
			switch (kind)
			{
				case Kind.HERO: return heroData != null ? heroData.name : string.Empty;
				case Kind.EQUIPMENT: return equipmentData.name;
				case Kind.ITEM: return userAsset.title;
				default: return string.Empty;
			}
		}
	}
}
