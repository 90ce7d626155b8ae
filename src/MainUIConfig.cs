using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main UI's configuration object: for each kind of user asset (currency, ticket, hero ...)
/// its wallet entry, i.e. the reward type and currency it corresponds to, the player-profile value
/// holding it, its text keys, icons and how its quantity is shown. The scene's object would carry
/// the list; when none was set, the game's standard wallet table is used.
/// </summary>
public class MainUIConfig : MonoBehaviour
{
	[Serializable]
	public class WalletData
	{
		public UserAsset.Type userAssetType;
		public Stage.RewardType rewardType;
		public UserDefine.CurrencyType currencyType;
		// Key of PlayerProfile.playerInfoValueDict that holds the player's amount (empty: not held).
		public string currencyTypeName = string.Empty;
		public string translationKey = string.Empty;
		public string descriptionTranslationKey = string.Empty;
		public UserAsset.PrefixSuffixType prefixSuffixType;
		public UserAsset.QuantityValueType quantityValueType = UserAsset.QuantityValueType.VALUE_1;
		public UserAsset.TypeTitleType typeTitleType;
		public Sprite userAssetSprite;
		public Sprite userAssetPluralSprite;
	}

	static MainUIConfig instance;

	public List<WalletData> walletDatas = new List<WalletData>();

	// The dialogue lines of the menus' characters (a JSON array of UIDialogueJsonData).
	public TextAsset uiDialogueData;
	// Prefabs of the hero profile and item popups.
	public GameObject mainUIHeroProfilePopup_GO;
	public GameObject mainUIItemPopup_GO;
	// Prefabs of the general popups and their button row.
	public GameObject mainUIGeneralPopup_GO;
	public GameObject mainUIGeneralPopupButtonControl_GO;
	public GameObject mainUIRewardPopup_GO;
	public GameObject mainUIStageInfoPopup_GO;
	public GameObject mainUIStageLimitRecoverPopup_GO;
	public GameObject mainUISortingPopup_GO;
	public GameObject mainUIUserLevelUpPopup_GO;
	public GameObject mainUIChapterUnlockPopup_GO;
	// Prefab of the classroom lesson popup (UILivClassroomPopup).
	public GameObject mainUILivClassroomPopup_GO;

	public static MainUIConfig GetInstance()
	{
		if (instance == null)
		{
			instance = new GameObject("MainUIConfig").AddComponent<MainUIConfig>();
			DontDestroyOnLoad(instance.gameObject);
		}
		return instance;
	}

	void Awake()
	{
		instance = this;
		if (walletDatas == null || walletDatas.Count == 0)
			walletDatas = StandardWallets();
	}

	public WalletData GetWalletData(UserAsset.Type type)
	{
		return walletDatas.Find(x => x != null && x.userAssetType == type);
	}

	public WalletData GetWalletData(UserDefine.CurrencyType currencyType)
	{
		if (currencyType == UserDefine.CurrencyType.NONE)
			return null;
		return walletDatas.Find(x => x != null && x.currencyType == currencyType);
	}

	public WalletData GetWalletDataByCurrency(string currencyTypeName)
	{
		if (string.IsNullOrEmpty(currencyTypeName))
			return null;
		return walletDatas.Find(x => x != null && x.currencyTypeName == currencyTypeName);
	}

	/// <summary>A new popup of that prefab in the main UI's popup layer (not shown yet).</summary>
	static T GetPopup<T>(GameObject prefab) where T : MainUIPopUp
	{
		return iMono.InstantiateAtStaging<T>(prefab);
	}

	public MainUIGeneralPopup GetGeneralPopup()
	{
		return GetPopup<MainUIGeneralPopup>(mainUIGeneralPopup_GO);
	}

	public MainUIRewardPopup GetRewardPopup()
	{
		return GetPopup<MainUIRewardPopup>(mainUIRewardPopup_GO);
	}

	public UIStageInfo_PopUp GetStageInfoPopup()
	{
		return GetPopup<UIStageInfo_PopUp>(mainUIStageInfoPopup_GO);
	}

	public MainUIStageLimitRecoverPopup GetStageLimitRecoverPopup()
	{
		return GetPopup<MainUIStageLimitRecoverPopup>(mainUIStageLimitRecoverPopup_GO);
	}

	public MainUISortingPopup GetSortingPopup()
	{
		return GetPopup<MainUISortingPopup>(mainUISortingPopup_GO);
	}

	/// <summary>A popup button row placed under parent.</summary>
	public MainUIGeneralPopup_ButtonControl GetGeneralPopupButtonControl(Transform parent)
	{
		return iMono.InstantiateAt<MainUIGeneralPopup_ButtonControl>(mainUIGeneralPopupButtonControl_GO, parent, true);
	}

	static WalletData Wallet(UserAsset.Type type, Stage.RewardType rewardType, UserDefine.CurrencyType currencyType, string currencyTypeName,
		UserAsset.TypeTitleType titleType, UserAsset.QuantityValueType quantity, UserAsset.PrefixSuffixType prefixSuffix)
	{
		WalletData data = new WalletData();
		data.userAssetType = type;
		data.rewardType = rewardType;
		data.currencyType = currencyType;
		data.currencyTypeName = currencyTypeName;
		data.translationKey = "USERASSET_" + type;
		data.descriptionTranslationKey = "USERASSET_" + type + "_DESCRIPTION";
		data.typeTitleType = titleType;
		data.quantityValueType = quantity;
		data.prefixSuffixType = prefixSuffix;
		return data;
	}

	/// <summary>The game's wallet table: one entry per asset type the rewards, shops and profile use.</summary>
	static List<WalletData> StandardWallets()
	{
		UserAsset.QuantityValueType v1 = UserAsset.QuantityValueType.VALUE_1;
		UserAsset.QuantityValueType v3 = UserAsset.QuantityValueType.VALUE_3;
		UserAsset.TypeTitleType gem = UserAsset.TypeTitleType.GEM;
		UserAsset.TypeTitleType item = UserAsset.TypeTitleType.CONSUMABLE;
		UserAsset.TypeTitleType battle = UserAsset.TypeTitleType.BATTLE_ITEM;
		UserAsset.PrefixSuffixType x = UserAsset.PrefixSuffixType.X;
		UserAsset.PrefixSuffixType s1 = UserAsset.PrefixSuffixType.SUFFIX_1;
		return new List<WalletData>
		{
			Wallet(UserAsset.Type.HERO, Stage.RewardType.HERO, UserDefine.CurrencyType.NONE, string.Empty, UserAsset.TypeTitleType.HERO, v3, x),
			Wallet(UserAsset.Type.EQUIP, Stage.RewardType.EQUIPMENT, UserDefine.CurrencyType.NONE, string.Empty, UserAsset.TypeTitleType.EQUIPMENT, v3, x),
			Wallet(UserAsset.Type.TITLE, Stage.RewardType.TITLE, UserDefine.CurrencyType.NONE, string.Empty, UserAsset.TypeTitleType.TITLE, UserAsset.QuantityValueType.NO_QUANTITY, x),
			Wallet(UserAsset.Type.BASE, Stage.RewardType.NO, UserDefine.CurrencyType.NONE, string.Empty, UserAsset.TypeTitleType.BASE, UserAsset.QuantityValueType.NO_QUANTITY, x),
			Wallet(UserAsset.Type.COIN, Stage.RewardType.COINS, UserDefine.CurrencyType.COIN, "coin", gem, v1, s1),
			Wallet(UserAsset.Type.DIAMOND, Stage.RewardType.DIAMOND, UserDefine.CurrencyType.DIAMOND, "diamond", gem, v1, s1),
			Wallet(UserAsset.Type.EXP, Stage.RewardType.NO, UserDefine.CurrencyType.NONE, "exp", gem, v1, s1),
			Wallet(UserAsset.Type.FRIEND_POINT, Stage.RewardType.NO, UserDefine.CurrencyType.PAL, "palPoint", gem, v1, s1),
			Wallet(UserAsset.Type.AP_RECOVER, Stage.RewardType.ENERGY, UserDefine.CurrencyType.NONE, "currentStamina", gem, v1, s1),
			Wallet(UserAsset.Type.CANDY, Stage.RewardType.CANDY, UserDefine.CurrencyType.CANDY, "candy", gem, v1, s1),
			Wallet(UserAsset.Type.EXPLORER_TICKET, Stage.RewardType.EXPLORERKEY, UserDefine.CurrencyType.EXPLORER_TICKET, "explorerTicket", item, v1, x),
			Wallet(UserAsset.Type.MYSTERY_TICKET, Stage.RewardType.MYSTERYBAG, UserDefine.CurrencyType.MYSTERY_TICKET, "mysteryTicket", item, v1, x),
			Wallet(UserAsset.Type.REBIRTH_TICKET, Stage.RewardType.REBIRTH, UserDefine.CurrencyType.NONE, "rebirthTicket", battle, v1, x),
			Wallet(UserAsset.Type.STAGETIMES_TICKET, Stage.RewardType.TIMESTICKET, UserDefine.CurrencyType.STAGETIMES_TICKET, "timesTicket", item, v1, x),
			Wallet(UserAsset.Type.AP_TICKET, Stage.RewardType.ENERGYTICKET, UserDefine.CurrencyType.NONE, "energyTicket", item, v1, x),
			Wallet(UserAsset.Type.BATTLE_BOMB, Stage.RewardType.BOMBTICKET, UserDefine.CurrencyType.NONE, "bombTicket", battle, v1, x),
			Wallet(UserAsset.Type.BATTLE_HP100, Stage.RewardType.HP, UserDefine.CurrencyType.NONE, "hpTicket", battle, v1, x),
			Wallet(UserAsset.Type.BATTLE_SP100, Stage.RewardType.SP, UserDefine.CurrencyType.NONE, "spTicket", battle, v1, x),
			Wallet(UserAsset.Type.BATTLE_SHIELD, Stage.RewardType.SHIELD, UserDefine.CurrencyType.NONE, "shieldTicket", battle, v1, x),
		};
	}
}
