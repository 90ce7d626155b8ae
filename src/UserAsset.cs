/*
 * Describes one reward, item or currency amount as a Type plus three raw numbers, and derives
 * everything shown to the player from the wallet entry that MainUIConfig holds for that Type.
 * Constructors and Parse overloads turn server, shop, exchange and explorer records into that
 * form, mapping reward types through the wallet list. Display properties read the wallet entry on
 * each access, while hero, equipment, base and title details are loaded once on demand and cached.
 * Static helpers report how much of an asset the player holds, and the slot members compare owned
 * counts against profile slot limits.
 */
using System;
using UnityEngine;

public class UserAsset
{
    /// <summary>
    /// NONE is 0, the default, so an asset whose type is never assigned reads as NONE. Members
    /// after an explicit number continue from it: HERO_SLOT is 19 and BATTLE_HP100 is 10002.
    /// </summary>
    public enum Type
    {
        NONE = 0,

        HERO,
        EQUIP,
        EXP,
        FRIEND_POINT,
        AP_RECOVER,
        TITLE,
        BASE,
        DIAMOND,
        COIN,
        CANDY,
        GACHA_PONT,
        EXPLORER_TICKET,
        MYSTERY_TICKET,
        MYSTERYEQUIP_TICKET,
        REBIRTH_TICKET,
        AP_TICKET,
        STAGETIMES_TICKET = 18,
        HERO_SLOT,
        EQUIP_SLOT,
        FRIEND_SLOT,
        IAP_PACKAGE,
        CLEAN_TICKET = 24,
        DOUBLE_TICKET,
        SKILLUP_TICKET,
        BATTLE_TICKET,
        GAME_TICKET,
        MYSTERYBAGGOLD_TICKET,

        //BATTLE ITEM
        BATTLE_BOMB = 10001,
        BATTLE_HP100,
        BATTLE_SP100,
        BATTLE_SHIELD
    }
    public Type type { get; private set; }

    /// <summary>
    /// Raw payload whose meaning depends on type: heroes and equipment carry id, level and count,
    /// while other types carry whatever their source supplies. Which field counts as the quantity
    /// is chosen by the wallet entry's quantityValueType.
    /// </summary>
    public long value1;
    public long value2;
    public long value3;

    /// <summary>
    /// Caches filled by the hero, equip, baseData and titleData getters; only the hero and
    /// equipment constructors seed them directly.
    /// </summary>
    private UIHeroData __hero = null;
    private UIEquipmentData __equip = null;
    private BaseData __baseData = null;
    private TitleData __titleData = null;

    /// <summary>
    /// Level goes to value2 and the count starts at 1; the passed object becomes the cache, so the
    /// hero getter does not reload it.
    /// </summary>
    public UserAsset(UIHeroData heroData)
    {
        __hero = heroData;
        value1 = heroData.cardID;
        value2 = heroData.level;
        value3 = 1;
        type = Type.HERO;
    }

    /// <summary>
    /// Copies type and the three values only; the copy starts with no cached detail objects and no
    /// extra description.
    /// </summary>
    public UserAsset(UserAsset userAsset)
    {
        value1 = userAsset.value1;
        value2 = userAsset.value2;
        value3 = userAsset.value3;
        type = userAsset.type;
    }

    public UserAsset(UIEquipmentData equipmentData)
    {
        __equip = equipmentData;
        value1 = equipmentData.equipmentID;
        value2 = equipmentData.level;
        value3 = 1;
        type = Type.EQUIP;
    }

    /// <summary>
    /// Parameters fill value1, value2 and value3 in order and any not supplied stay 0, so new
    /// UserAsset(Type.COIN, 500) has value1 500 and value2 and value3 0.
    /// </summary>
    public UserAsset(Type type, params long[] parameters)
    {
        if (parameters.Length >= 1) value1 = parameters[0];
        if (parameters.Length >= 2) value2 = parameters[1];
        if (parameters.Length >= 3) value3 = parameters[2];
        this.type = type;
    }

    /// <summary>
    /// The type is found by reward type in the wallet list; if no wallet entry matches, it stays
    /// NONE.
    /// </summary>
    public UserAsset(Stage.RewardType rewardType, params long[] parameters)
    {
        SetupByRewardServerData(rewardType, parameters);
    }

    /// <summary>
    /// Resolves the type through the currency's wallet entry; an unknown currency yields a NONE
    /// asset with value1 0, which UserAssetCollection.AddAsset skips.
    /// </summary>
    public UserAsset(UserDefine.CurrencyType currencyType, int quantity = 1)
    {
        MainUIConfig.WalletData walletData = MainUIConfig.GetInstance().GetWalletData(currencyType);
        if(walletData != null)
        {
            type = walletData.userAssetType;
            value1 = quantity;
        }
        else
        {
            type = Type.NONE;
            value1 = 0;
        }
    }

    /// <summary>
    /// Heroes default to level 1 and equipment to level 0 when no param is sent, and both get a
    /// count of 1 in value3. Other rewards pass only the value, leaving value2 and value3 at 0.
    /// </summary>
    public UserAsset(RewardServerData rewardServerData)
    {
        switch (rewardServerData.reward)
        {
            case Stage.RewardType.HERO:
                int level = 1;
                if (rewardServerData.param != null)
                    level = (int)rewardServerData.param.level;
                SetupByRewardServerData(rewardServerData.reward, rewardServerData.value, level, 1);
                break;
            case Stage.RewardType.EQUIPMENT:
                int equipLevel = 0;
                if (rewardServerData.param != null)
                    equipLevel = (int)rewardServerData.param.level;
                SetupByRewardServerData(rewardServerData.reward, rewardServerData.value, equipLevel, 1);
                break;
            default:
                SetupByRewardServerData(rewardServerData.reward, rewardServerData.value);
                break;
        }
    }

    /// <summary>
    /// Uses the same defaults as the RewardServerData overload: hero level 1, equipment level 0,
    /// count 1.
    /// </summary>
    public UserAsset(RewardSyncData rewardSyncData)
    {
        switch (rewardSyncData.type)
        {
            case Stage.RewardType.HERO:
                int level = 1;
                if (rewardSyncData.parameter != null)
                    level = rewardSyncData.parameter.level;
                SetupByRewardServerData(rewardSyncData.type, rewardSyncData.value, level, 1);
                break;
            case Stage.RewardType.EQUIPMENT:
                int equipLevel = 0;
                if (rewardSyncData.param != null)
                    equipLevel = rewardSyncData.parameter.level;
                SetupByRewardServerData(rewardSyncData.type, rewardSyncData.value, equipLevel, 1);
                break;
            default:
                SetupByRewardServerData(rewardSyncData.type, rewardSyncData.value);
                break;
        }
    }

    /// <summary>
    /// Looked up on every access rather than stored, so most properties below follow the wallet
    /// list as it is at the time of the read.
    /// </summary>
    public MainUIConfig.WalletData walletData { get { return MainUIConfig.GetInstance().GetWalletData(type); } }
    public Stage.RewardType stageRewardType { get { return walletData.rewardType; } }

    /// <summary>
    /// Returns 0 for a null or NONE asset, a type with no wallet entry, or a wallet whose currency
    /// name is empty or absent from the player's value dictionary; otherwise returns the amount
    /// stored under that name.
    /// </summary>
    public static long GetUserHolding(UserAsset userAsset)
    {
        if (userAsset == null || userAsset.type == Type.NONE) return 0;
        if (userAsset.walletData == null) return 0;

        PlayerProfile playerProfile = GlobalData.GetInstance().playerProfile;

        if (!string.IsNullOrEmpty(userAsset.walletData.currencyTypeName) && playerProfile.playerInfoValueDict.ContainsKey(userAsset.walletData.currencyTypeName))
            return playerProfile.playerInfoValueDict[userAsset.walletData.currencyTypeName];

        return 0;
    }

    /// <summary>
    /// Builds a temporary asset with all values 0 only to reach the wallet entry, since the holding
    /// depends on type alone.
    /// </summary>
    public static long GetUserHolding(Type type)
    {
        return GetUserHolding(new UserAsset(type));
    }

    /// <summary>
    /// Compares type and the three raw values; cached details and extraDescription are ignored.
    /// </summary>
    public bool IsEqualTo(UserAsset userAsset2)
    {
        return userAsset2.type == type && userAsset2.value1 == value1 && userAsset2.value2 == value2 && userAsset2.value3 == value3;
    }

    /// <summary>
    /// Chooses the marker used by GetPrefx and GetSuffix: X yields the prefix "X", and each SUFFIX
    /// value maps to one StringDefine quantifier.
    /// </summary>
    public enum PrefixSuffixType
    {
        X = 0,
        SUFFIX_1 = 1,
        SUFFIX_2 = 2,
        SUFFIX_3 = 3,
        SUFFIX_4 = 4,
    }

    public string prefix { get { return GetPrefx(this.type); } }
    public string suffix { get { return GetSuffix(this.type); } }
    /// <summary>
    /// Names which raw value holds the count; NO_QUANTITY means the asset has no count and quantity
    /// returns 0.
    /// </summary>
    public enum QuantityValueType
    {
        NO_QUANTITY = 0,
        VALUE_1 = 1,
        VALUE_2 = 2,
        VALUE_3 = 3,
    }

    public bool haveQuantity { get { return (walletData.quantityValueType != QuantityValueType.NO_QUANTITY); } }
    public long quantity
    {
        get
        {
            // Example: if the wallet entry says VALUE_3 and the asset was built from (7, 5, 2),
            // quantity is 2.
            if (walletData.quantityValueType == QuantityValueType.VALUE_1) return value1;
            if (walletData.quantityValueType == QuantityValueType.VALUE_2) return value2;
            if (walletData.quantityValueType == QuantityValueType.VALUE_3) return value3;
            return 0;
        }
    }

    public void AddQuantity(long quantityAdd = 1)
    {
        // Adds to the same field that quantity reads, so a NO_QUANTITY asset is left unchanged;
        // UserAssetCollection merges duplicates through this.
        if (walletData.quantityValueType == QuantityValueType.VALUE_1) value1 += quantityAdd;
        if (walletData.quantityValueType == QuantityValueType.VALUE_2) value2 += quantityAdd;
        if (walletData.quantityValueType == QuantityValueType.VALUE_3) value3 += quantityAdd;
    }

    public string quantityText { get { return GetQuantityText(this.type, quantity); } }

    public UIHeroData hero
    {
        get
        {
            // Loaded once from ServerConnection with the level raised to at least 1; later changes
            // to value1 or value2 do not refresh the cached hero.
            if (__hero == null)
                __hero = new UIHeroData(ServerConnection.GetInstance().GetHeroCard((int)value1, ((int)value2 > 1 ? (int)value2 : 1)));
            return __hero;
        }
    }

    public UIEquipmentData equip
    {
        get
        {
            // Equipment level is raised to at least 0, and the result is cached the same way as
            // hero.
            if (__equip == null)
                __equip = new UIEquipmentData(ServerConnection.GetInstance().GetEquipByID((int)value1, ((int)value2 > 0 ? (int)value2 : 0)));
            return __equip;
        }
    }

    public BaseData baseData
    {
        get
        {
            if(__baseData == null)
            {
                // An id missing from the server's base list falls back to a placeholder with id 0,
                // and that placeholder is cached as well.
                if (ServerConnection.GetInstance().GetAllBaseList().Exists(x => x.baseID == value1))
                    __baseData = ServerConnection.GetInstance().GetAllBaseList().Find(x => x.baseID == value1);
                else
                    __baseData = new BaseData(0, "DEFAULT");
            }
            return __baseData;
        }
    }

    public TitleData titleData
    {
        get
        {
            if (__titleData == null)
            {
                // Uses the same lookup and placeholder fallback as baseData, against the title
                // list.
                if (ServerConnection.GetInstance().GetAllTitleList().Exists(x => x.titleID == value1))
                    __titleData = ServerConnection.GetInstance().GetAllTitleList().Find(x => x.titleID == value1);
                else
                    __titleData = new TitleData(0, "DEFAULT");
            }
            return __titleData;
        }
    }
    
    public string title
    {
        get
        {
            // Heroes, equipment, titles and bases take their names from the loaded detail objects;
            // every other type translates the wallet's key.
            if (type == Type.HERO) return hero.name;
            if (type == Type.EQUIP) return equip.name;
            if (type == Type.TITLE) return titleData.translatedTitle;
            if (type == Type.BASE) return baseData.translatedBase;
            return Translate.T(walletData.translationKey);
        }
    }

    public string description
    {
        get
        {
            // Heroes, equipment and titles share one generic description key.
            if (type == Type.HERO || type == Type.EQUIP || type == Type.TITLE) return Translate.T("ITEM_DES_TITLE");
            if (type == Type.BASE) return Translate.T("ITEM_DES_BASE");
            return Translate.T(walletData.descriptionTranslationKey);
        }
    }

    public enum TypeTitleType
    {
        NO = 0,
        CONSUMABLE,
        BATTLE_ITEM,
        HERO,
        EQUIPMENT,
        TITLE,
        BASE,
        GEM
    }

    public string typeTitle
    {
        get
        {
            // The heading follows the wallet's typeTitleType rather than type; NO or an unlisted
            // value gives an empty string.
            if (walletData.typeTitleType == TypeTitleType.HERO) return Translate.T("HERO");
            else if (walletData.typeTitleType == TypeTitleType.EQUIPMENT) return Translate.T("EQUIPMENT");
            else if (walletData.typeTitleType == TypeTitleType.TITLE) return Translate.T("TITLE");
            else if (walletData.typeTitleType == TypeTitleType.BASE) return Translate.T("BASE");
            else if (walletData.typeTitleType == TypeTitleType.GEM) return Translate.T("TYPEGEM");
            else if (walletData.typeTitleType == TypeTitleType.CONSUMABLE) return Translate.T("CONSUMABLE");
            else if (walletData.typeTitleType == TypeTitleType.BATTLE_ITEM) return Translate.T("BATTLE_ITEM");
            return string.Empty;
        }
    }

    public string titleFull
    {
        get
        {
            // Example: a hero at level 3 gives typeTitle, then "[name LV3]", then the quantity
            // text; at level 1 the level part is empty. Equipment shows "+level" only when the
            // level is above 0.
            if (type == Type.HERO) return String.Format("{0} [{1} {2}] {3}", typeTitle, title, (hero.level > 1 ? "LV" + hero.level : string.Empty), quantityText);
            if (type == Type.EQUIP) return String.Format("{0} [{1} {2}] {3}", typeTitle, title, (equip.level > 0 ? "+" + equip.level : string.Empty), quantityText);
            if (type == Type.TITLE || type == Type.BASE) return String.Format("{0} [{1}]", typeTitle, title);
            // Other types show the title alone when they have no count, otherwise the title
            // followed by the quantity text.
            if (walletData.quantityValueType == QuantityValueType.NO_QUANTITY) return String.Format("{0}", title);
            return String.Format("{0} {1}", title, quantityText);
        }
    }
    
    /// <summary>
    /// Fills the values the same way as the Type constructor, then scans the wallet list. When
    /// several entries share the reward type the last one wins, and when none match the type is
    /// left unchanged.
    /// </summary>
    private void SetupByRewardServerData(Stage.RewardType rewardType, params long[] parameters)
    {
        if (parameters.Length >= 1) value1 = parameters[0];
        if (parameters.Length >= 2) value2 = parameters[1];
        if (parameters.Length >= 3) value3 = parameters[2];
        
        foreach(MainUIConfig.WalletData walletData in MainUIConfig.GetInstance().walletDatas)
        {
            if (walletData != null && walletData.rewardType == rewardType)
            {
                type = walletData.userAssetType;
            }
        }
    }

    public Sprite sprite {
        get { 
            // Bases use their own mini image; all other types take the wallet sprite, with
            // quantity cast to int.
            if (type == Type.BASE) return UIResource.getBaseMini(baseData);
            return GetIconSprite(type, (int)quantity); } }
    /// <summary>
    /// The plural sprite is used only above 2: a quantity of 3 picks userAssetPluralSprite, while 1
    /// or 2 pick userAssetSprite.
    /// </summary>
    public static Sprite GetIconSprite(Type type, int quantity = 0)
    {
        MainUIConfig.WalletData walletDataLocal = MainUIConfig.GetInstance().GetWalletData(type);
        return (quantity > 2 ? walletDataLocal.userAssetPluralSprite : walletDataLocal.userAssetSprite);
    }

    public float spriteScale
    {
        get
        {
            if (this.type == UserAsset.Type.BASE)
                return 0.85f;
            return 1;
        }
    }

    public int panelRarity
    {
        get
        {
            // Heroes and equipment get rarity 0 and every other type gets 3.
            if (type == Type.HERO || type == Type.EQUIP) return 0;
            return 3;
        }
    }

    public string extraDescription { get; private set; }
    public bool haveExtraDescription { get { return !string.IsNullOrEmpty(extraDescription); } }
    /// <summary>
    /// Returns the same instance so the call can be chained after a constructor or Parse.
    /// </summary>
    public UserAsset SetExtraDescription(string extraDescription)
    {
        this.extraDescription = extraDescription;
        return this;
    }

    #region CollectionType
    /// <summary>
    /// A temporary asset of the type gives access to its wallet entry; only the X marker produces a
    /// prefix.
    /// </summary>
    public static string GetPrefx(Type type)
    {
        UserAsset userAsset = new UserAsset(type);
        if (userAsset.walletData.prefixSuffixType == PrefixSuffixType.X) return "X";
        return string.Empty;
    }

    public static string GetSuffix(Type type)
    {
        UserAsset userAsset = new UserAsset(type);

        if (userAsset.walletData.prefixSuffixType == PrefixSuffixType.SUFFIX_1) return StringDefine.QUANTIFIER1;
        if (userAsset.walletData.prefixSuffixType == PrefixSuffixType.SUFFIX_2) return StringDefine.QUANTIFIER2;
        if (userAsset.walletData.prefixSuffixType == PrefixSuffixType.SUFFIX_3) return StringDefine.QUANTIFIER3;
        if (userAsset.walletData.prefixSuffixType == PrefixSuffixType.SUFFIX_4) return StringDefine.QUANTIFIER4;
        return string.Empty;
    }

    /// <summary>
    /// Returns an empty string when the type has no count; otherwise the translated template
    /// receives the prefix, the number formatted by ToNumberString, and the suffix.
    /// </summary>
    public static string GetQuantityText(Type type, long quantity)
    {
        UserAsset userAsset = new UserAsset(type);

        if (!userAsset.haveQuantity) return string.Empty;

        return Translate.T("USERASSET_QUANTITY_TEXT", GetPrefx(type), ExtensionMethods.ToNumberString(quantity), GetSuffix(type));
    }

    /// <summary>
    /// Heroes and equipment map to id, level and a count of 1; other types go through the
    /// reward-type constructor with the value alone.
    /// </summary>
    public static UserAsset Parse(ChapterExplorerItemStaticInfo chapterExplorerItemStaticInfo)
    {
        switch (chapterExplorerItemStaticInfo.type)
        {
            case Stage.RewardType.HERO:
                return new UserAsset(Type.HERO, chapterExplorerItemStaticInfo.value, chapterExplorerItemStaticInfo.level, 1);
            case Stage.RewardType.EQUIPMENT:
                return new UserAsset(Type.EQUIP, chapterExplorerItemStaticInfo.value, chapterExplorerItemStaticInfo.level, 1);
            default:
                return new UserAsset(chapterExplorerItemStaticInfo.type, chapterExplorerItemStaticInfo.value);
        }
    }

    /// <summary>
    /// The exchange amount becomes value3 for heroes and equipment, and value2, after the value,
    /// for other types.
    /// </summary>
    public static UserAsset Parse(ExchangeData exchangeData)
    {
        switch (exchangeData.type)
        {
            case Stage.RewardType.HERO:
                return new UserAsset(Type.HERO, exchangeData.card.cardID, exchangeData.card.level, exchangeData.amount);
            case Stage.RewardType.EQUIPMENT:
                return new UserAsset(Type.EQUIP, exchangeData.equipment.equipmentID, exchangeData.equipment.level, exchangeData.amount);
            default:
                return new UserAsset(exchangeData.type, exchangeData.value, exchangeData.amount);
        }
    }

    public static UserAsset Parse(RewardServerData rewardServerData)
    {
        return new UserAsset(rewardServerData);
    }

    /// <summary>
    /// For items other than heroes and equipment, value1 is the result of Common.CostAccumulate
    /// applied to value, purchaseTimes, valueRate and maxValue.
    /// </summary>
    public static UserAsset Parse(ShopItemData shopItemData)
    {
        switch (shopItemData.type)
        {
            case Stage.RewardType.HERO:
                return new UserAsset(Type.HERO, shopItemData.value, shopItemData.parameter.level, 1);
            case Stage.RewardType.EQUIPMENT:
                return new UserAsset(Type.EQUIP, shopItemData.value, shopItemData.parameter.level, 1);
            default:
                int cost = Common.CostAccumulate(shopItemData.value, shopItemData.purchaseTimes, shopItemData.valueRate, shopItemData.maxValue);
                return new UserAsset(shopItemData.type, cost);
        }
    }

    /// <summary>
    /// Heroes and equipment are built directly with the sent level and a count of 1; other types
    /// map through the reward-type constructor.
    /// </summary>
    public static UserAsset Parse(RewardSyncData rewardServerData)
    {
        switch (rewardServerData.type)
        {
            case Stage.RewardType.HERO:
                return new UserAsset(Type.HERO, rewardServerData.value, rewardServerData.parameter.level, 1);
            case Stage.RewardType.EQUIPMENT:
                return new UserAsset(Type.EQUIP, rewardServerData.value, rewardServerData.parameter.level, 1);
            default:
                return new UserAsset(rewardServerData.type, rewardServerData.value);
        }
    }

    /// <summary>
    /// The first wallet entry with a non-NONE type and this currency wins; with no match the result
    /// is a NONE asset.
    /// </summary>
    public static UserAsset Parse(UserDefine.CurrencyType currencyType, long cost)
    {
        foreach (MainUIConfig.WalletData walletData in MainUIConfig.GetInstance().walletDatas)
        {
            if (walletData != null && walletData.userAssetType != Type.NONE && walletData.currencyType == currencyType)
                return new UserAsset(walletData.userAssetType, cost);
        }
        return new UserAsset(Type.NONE);
    }
    #endregion

    #region Slot Logic
    public bool isUserHolding
    {
        get
        {
            // Reads the current holding from the player profile on each access.
            return (userHoldingCount > 0);
        }
    }

    public long userHoldingCount
    {
        get
        {
            return GetUserHolding(this);
        }
    }

    public bool isTypeSlot
    {
        get
        {
            return (this.type == UserAsset.Type.EQUIP_SLOT || this.type == UserAsset.Type.HERO_SLOT || this.type == UserAsset.Type.FRIEND_SLOT);
        }
    }

    /// <summary>
    /// True only when more are owned than the slots allow, so 51 heroes with 50 hero slots gives
    /// true and 50 with 50 gives false. Non-slot types always give false.
    /// </summary>
    public bool isSlotExcceed
    {
        get
        {
            if (!isTypeSlot) return false;
            return (slotCurrentCount > slotMaxCount);
        }
    }

    public int slotMaxCount
    {
        get
        {
            // Slot limits come from the player profile and current counts from ServerConnection;
            // non-slot types give 0 for both.
            if (this.type == Type.HERO_SLOT) return (int)GlobalData.GetInstance().playerProfile.heroSlot;
            if (this.type == Type.EQUIP_SLOT) return (int)GlobalData.GetInstance().playerProfile.equipSlot;
            if (this.type == Type.FRIEND_SLOT) return (int)GlobalData.GetInstance().playerProfile.friendSlot;
            return 0;
        }
    }

    public int slotCurrentCount
    {
        get
        {
            if (this.type == Type.HERO_SLOT) return ServerConnection.GetInstance().NumberOfHeroes();
            if (this.type == Type.EQUIP_SLOT) return ServerConnection.GetInstance().NumberOfEquips();
            if (this.type == Type.FRIEND_SLOT) return ServerConnection.GetInstance().NumberOfFriends();
            return 0;
        }
    }
    #endregion
}
