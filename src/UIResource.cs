/*
 * Serves as a single persistent holder for UI art and lookups. Static helpers reach the one
 * instance through GetInstance, which instantiates the MainSceneResource prefab on first use, and
 * Awake keeps that object across scene loads and creates the two sprite caches. Sprites come from
 * three sources: lists filled in the Inspector and picked by enum or rank switches, asset-bundle
 * loads through AssetBundleController or DLC.Loader, and Resources loads memoised in SpriteDict.
 * Cut-scene sprites must be stored by loadCutScene before GetCutSceneSprite can return them. Text
 * helpers turn enums into StringDefine constants or Translate keys, and characterCasualData parses
 * a JSON table the first time it is read.
 */
using UnityEngine;
using System.Collections.Generic;
using static Coins;
using static Nature;
using MiniJSON;
using System.Security.Cryptography.X509Certificates;
using System;

public class UIResource :MonoBehaviour {
	
	private const string EQUIP_ICON_PATH = "equipment_";
	private const string PASSIVE_SKILL_ICON_PATH = "passive_";
	private const string ISLAND_SPRITE_PATH = "Island/img/UI_MAP_land";
	private const string ISLAND_NAME_SPRITE_PATH = "Island/name/UI_txtLand_";
	private const string STAGE_FEATURE_ICON = "StageFeatureIcon/StageFeatureIcon";
	private const string BASE_PATH = "base_";
	private const string GACHA_BANNER = "gacha_banner";
	/// <summary>
	/// Cache for the GetSprite overloads, keyed either by a Resources path or by bundle path plus
	/// "_" plus asset name. It is created in Awake, so it only exists once the instance does.
	/// </summary>
	private Dictionary<string,Sprite> SpriteDict;
	/// <summary>
	/// Cut-scene sprites keyed by hero id; only loadCutScene fills this and only GetCutSceneSprite
	/// reads it.
	/// </summary>
	private Dictionary<int,Sprite> cutSceneSprite;
	
	/// <summary>
	/// Ordered by element value minus one, as GetElementIconSprite indexes it.
	/// </summary>
	public List<Sprite> elementIcon;
	public List<Sprite> rankBgList;
	public List<Sprite> equipRankBgList;
	public List<Sprite> equipRankBgList2;
	public List<Sprite> coinSizeSpriteList;
	public Sprite coinIconSprite;
	public Sprite candyIconSprite;
	public Sprite diamondIconSprite;
	public List<Sprite> shopOnSaleBg1;
	public List<Sprite> shopOnSaleBg2;
	public List<Sprite> shopOnSaleTextBg;
	public List<Sprite> shopOnSaleText;
	public Sprite luckyBagTicketIcon;
	public Sprite searchTicketIcon;
	public List<Sprite> passiveBgSprite;
	public Sprite questionMarkSprite;
	public Sprite favSprite;
	public Sprite newSprite;
	public List<Sprite> resultSeedSprite;
	public Sprite[] extraRewardSprite;
	[SerializeField] public Sprite skillPlaceholder;
	public Sprite[] generalMenuSprites;
	public Sprite[] arrowSprites;
	public Sprite[] superSkillRangeSprites;
	public Sprite[] elementBreakSprites;
	/// <summary>
	/// Holds three blocks of five element icons, one block per attack type;
	/// GetHeroesElementIconSprite reads indexes 0 to 14.
	/// </summary>
	public List<Sprite> heroesElementIcon;
	
	private Dictionary<int,CharacterCasualDataServerData> mCharacterCasualData;
	
	/// <summary>
	/// The first read parses the CharacterCasualData JSON text, a list of objects each turned into
	/// one entry keyed by its id; Dictionary.Add throws if two entries share an id. Later reads
	/// return the same dictionary without parsing again.
	/// </summary>
	public Dictionary<int, CharacterCasualDataServerData> characterCasualData {
		get {
			if (mCharacterCasualData == null) {
				mCharacterCasualData = new Dictionary<int, CharacterCasualDataServerData>();
				string JSText = AssetBundleController.GetInstance().GetJSText("CharacterCasualData");
				List<object> resultList = Json.Deserialize(JSText) as List<object>;
				for(int i=0; i<resultList.Count; i++ ) {
					CharacterCasualDataServerData ccdsd = CharacterCasualDataServerData.Parse(resultList[i] as Dictionary<string, object>);
					mCharacterCasualData.Add(ccdsd.id, ccdsd);
				}
			}
			return mCharacterCasualData;
		}
	}
	private static UIResource mInstance;
	/// <summary>
	/// Returns the live instance, instantiating the MainSceneResource prefab the first time. The
	/// clone's Awake sets up the caches that every static helper below relies on.
	/// </summary>
	public static UIResource GetInstance()
	{
		if (mInstance == null)
		{
			mInstance = Instantiate(Common.GetResources("Prefabs/UI/MainUI/MainSceneResource")).GetComponent<UIResource>();
		}
		return mInstance;
	}
	
	void Awake()
	{
		// Kept across scene loads so the caches survive. Awake also overwrites mInstance, so the
		// last copy to wake becomes the shared instance.
		DontDestroyOnLoad(gameObject);
		mInstance = this;
		SpriteDict = new Dictionary<string, Sprite>();
		cutSceneSprite = new Dictionary<int, Sprite>();
	}
	
	public Transform uIIslandSelect
	{
		get{
			return GetPrefab("Island Select Canvas");
		}
	}
	
	public Transform uIStageSelect
	{
		get{
			return GetPrefab("Stage Select Canvas");
		}
	}
	
	public Transform uIObjective
	{
		get{
			return GetPrefab("Objective Canvas");
		}
	}
	
	public Transform uIHeroProfile
	{
		get{
			return GetPrefab("HeroProfile Canvas");
		}
	}
	
	public Transform uIHero
	{
		get{
			return GetPrefab("Hero Canvas");
		}
	}
	
	public Transform uITeamFormation
	{
		get{
			return GetPrefab("Team Formation Canvas");
		}
	}
	
	public Transform uIFormation
	{
		get{
			return GetPrefab("Formation Canvas");
		}
	}
	
	public Transform uIHeroScrollView
	{
		get{
			return GetPrefab("Hero Scroll Canvas");
		}
	}
	
	public Transform uIEQScrollView
	{
		get{
			return GetPrefab("EQ Scroll Canvas");
		}
	}
	
	public Transform uIMenuScroll
	{
		get{
			return GetPrefab("Menu Scroll Canvas");
		}
	}
	
	public Transform uIHeroLevelUp
	{
		get{
			return GetPrefab("Level Up Canvas");
		}
	}
	
	public Transform uIHeroLevelUpPage
	{
		get{
			return GetPrefab("Level Up Page Canvas");
		}
	}
	
	public Transform uISelectHero
	{
		get{
			return GetPrefab("Select Hero Canvas");
		}
	}
	
	public Transform uISelectEquip
	{
		get{
			return GetPrefab("Select EQ Canvas");
		}
	}
	
	public Transform uISellHero
	{
		get{
			return GetPrefab("Sell Hero Canvas");
		}
	}
	
	public Transform uIHeroConfirm
	{
		get{
			return GetPrefab("Hero Confirm Canvas");
		}
	}
	
	public Transform uIEquipConfirm
	{
		get{
			return GetPrefab("Equip Confirm Canvas");
		}
	}
	
	public Transform uISellEquip
	{
		get{
			return GetPrefab("Sell Equip Canvas");
		}
	}
	
	public Transform uIEvolution
	{
		get{
			return GetPrefab("Evolution Canvas");
		}
	}
	
	public Transform uIEquipSelectHero
	{
		get{
			return GetPrefab("Equip Select Hero Canvas");
		}
	}
	
	public Transform uIEquipSelectEQ
	{
		get{
			return GetPrefab("Equip Select EQ Canvas");
		}
	}
	
	public Transform uIGacha
	{
		get{
			return GetPrefab("Gacha Canvas");
		}
	}
	
	public Transform gachaPrefab
	{
		get{
			return GetPrefab("GachaPrefab");
		}
	}
	public Transform gachaResultPrefab
	{
		get{
			return GetPrefab("GachaResultPrefab");
		}
	}
	
	public Transform uIHeroScrollOrder
	{
		get{
			return GetPrefab("Hero Scroll Order Canvas");
		}
	}
	
	public Transform uIHeroFav
	{
		get{
			return GetPrefab("Hero Fav Canvas");
		}
	}
	
	public Transform uIEquipFav
	{
		get{
			return GetPrefab("Equip Fav Canvas");
		}
	}
	
	public Transform uIFriendFav
	{
		get{
			return GetPrefab("Friend Fav Canvas");
		}
	}
	
	public Transform uISocial
	{
		get{
			return GetPrefab("Social Canvas");
		}
	}
	
	public Transform uIFriendList
	{
		get{
			return GetPrefab("Friend List Canvas");
		}
	}
	
	public Transform uIFriendRequest
	{
		get{
			return GetPrefab("Friend Request Canvas");
		}
	}
	
	public Transform uIFriendReferral
	{
		get{
			return GetPrefab("Friend Referral Canvas");
		}
	}
	
	public Transform uIFriendSearch
	{
		get{
			return GetPrefab("Friend Search Canvas");
		}
	}
	
	public Transform uIFriendScrollView
	{
		get{
			return GetPrefab("Friend Scroll Canvas");
		}
	}
	
	public Transform uIFriendRequestScrollView
	{
		get{
			return GetPrefab("Friend Request Scroll Canvas");
		}
	}
	
	public Transform uIAlertPopup
	{
		get{
			return GetPrefab("Alert Canvas");
		}
	}
	
	public Transform uIAlertPopup_video
	{
		get{
			return GetPrefab("Alert Canvas_Video");
		}
	}
	
	public Transform uIShopBuyDiamond
	{
		get{
			return GetPrefab("Shop Buy Diamond Canvas");
		}
	}
	
	public Transform uIBuyDiamondScrollView
	{
		get{
			return GetPrefab("Buy Diamond Scroll Canvas");
		}
	}
	
	public Transform uITitle
	{
		get{
			return GetPrefab("Title Canvas");
		}
	}
	
	public Transform uITreeDialog
	{
		get{
			return GetPrefab("Tree Dialog Canvas");
		}
	}
	
	public Transform mUIWebview{
		get{
			return Common.GetResources("Data/webviewCanvas");
		}
	}
	
	public Transform uIShopBuyDiamondPopup
	{
		get{
			return GetPrefab("Shop Buy Diamond Popup Canvas");
		}	
	}
	
	public Transform uINews
	{
		get{
			return GetPrefab("News Canvas");
		}
	}
	
	/// <summary>
	/// Each Transform property above except mUIWebview comes through here, so each read calls
	/// Common.GetResources on "Prefabs/UI/MainUI/" plus the name; for example, "Hero Canvas" gives
	/// "Prefabs/UI/MainUI/Hero Canvas". mUIWebview loads from the Data folder instead.
	/// </summary>
	private Transform GetPrefab(string name)
	{
		return Common.GetResources("Prefabs/UI/MainUI/" + name);
	}
	
	public static Sprite GetAnnounceBannerSprite(string bannerSpriteName)
	{
		// Loads at 100 pixels per unit with caching on, rather than the 64 default of
		// GetSpriteAsset.
		Sprite sp = GetSpriteAsset(bannerSpriteName, 100,true);
		return sp;
	}
	
	public static Sprite GetEquipIconSprite(int id)
	{
		// UIEquipmentData supplies the icon name, and the sprite is built from the raw texture
		// bundle that DLC.Loader returns.
		TextureRawBundle texture = DLC.Loader.GetTextureRawBundle(UIEquipmentData.GetIconSpriteName(id));
			return texture.GetSprite();
	}
	
	public static Sprite GetPassiveSkillIconSprite(int id)
	{
		// The id is padded to four digits, so 7 becomes "passive_0007". When the asset lookup
		// yields null, the Inspector's skillPlaceholder is returned instead.
		Sprite sp = GetSpriteAsset(PASSIVE_SKILL_ICON_PATH + id.ToString("D4"), 100,true);
		if(sp == null){
			return GetInstance().skillPlaceholder;
		}
		return sp;
	}
	
	public static Sprite GetHeroIconSprite(int id)
	{
		return UIHeroData.GetHeroSprite(id, UIHeroData.SpriteType.ICON);
	}
	
	/// <summary>
	/// Loads a hero's profile texture as a 40 pixels-per-unit sprite once per id. If the texture is
	/// null nothing is stored, so a later call tries again.
	/// </summary>
	public static void loadCutScene(int id){
		if(!UIResource.GetInstance().cutSceneSprite.ContainsKey(id)){
			HeroProfile_TextureRawBundle texture = UIHeroData.GetProfileAsset(id);
			if(texture != null){
				UIResource.GetInstance().cutSceneSprite.Add(id, texture.GetSprite(40f));
			}
		}
	}
	
	/// <summary>
	/// Returns only what loadCutScene has already stored, and null for any id not yet loaded.
	/// </summary>
	public static Sprite GetCutSceneSprite(int id){
		if(UIResource.GetInstance().cutSceneSprite.ContainsKey(id)){
			return UIResource.GetInstance().cutSceneSprite[id];
		}
		return null;
	}
	
	public static Sprite GetHeroProfilePicSprite(int id)
	{
		return UIHeroData.GetHeroSprite(id, UIHeroData.SpriteType.PROFILE);
	}
	
	/// <summary>
	/// NORMAL maps to the normal in-game sprite, and every other face type maps to the hurt sprite.
	/// </summary>
	public static Sprite GetHeroIngamePicSprite (int id, CoinsDisplayControl.FaceType faceType = CoinsDisplayControl.FaceType.NORMAL)
	{
		if(faceType == CoinsDisplayControl.FaceType.NORMAL)
		{
			return UIHeroData.GetHeroSprite(id, UIHeroData.SpriteType.INGAME_NORMAL);
		}
		else
		{
			return UIHeroData.GetHeroSprite(id, UIHeroData.SpriteType.INGAME_HURT);
		}
	}
	
	/// <summary>
	/// S, M and L map to slots 0, 1 and 2 of coinSizeSpriteList, so the list needs at least three
	/// entries; any other size gives null.
	/// </summary>
	public static Sprite GetHeroSizeSprite(BattleDefine.CoinSize coinSize)
	{
		switch (coinSize) 
		{
			case BattleDefine.CoinSize.S:
				return GetInstance().coinSizeSpriteList[0];
				break;
			case BattleDefine.CoinSize.M:
				return GetInstance().coinSizeSpriteList[1];
				break;
			case BattleDefine.CoinSize.L:
				return GetInstance().coinSizeSpriteList[2];
				break;
			default:
				return null;
				break;
		}
	}
	
	/// <summary>
	/// The enum overloads in this group cast to int and forward, so each translation key carries
	/// the enum's numeric value; for example, 3 becomes "ELEMENT_3".
	/// </summary>
	public static string GetElementName(Element element)
	{
		return GetElementName((int)element);
	}
	
	public static string GetElementName(int elementID)
	{
		return Translate.T("ELEMENT_" + elementID);
	}
	
	public static string GetHeroRaceName(Race race)
	{
		return GetHeroRaceName((int)race);
	}
	
	public static string GetHeroRaceName(int raceID)
	{
		return Translate.T("RACE_" + raceID);
	}
	
	public static string GetHeroAttackTypeName(AttackType attackType)
	{
		return GetHeroAttackTypeName((int)attackType);
	}
	
	public static string GetHeroAttackTypeName(int AttackTypeID)
	{
		return Translate.T("ATTACK_TYPE_" + AttackTypeID);
	}
	
	public static string GetHeroSizeName(BattleDefine.CoinSize size)
	{
		return GetHeroSizeName((int)size);
	}
	
	public static string GetHeroSizeName(int coinSizeID)
	{
		return Translate.T("COIN_SIZE_" + coinSizeID);
	}
	
	/// <summary>
	/// The element argument matters only for Marking, where 1 to 5 choose the water, fire, wood,
	/// light and dark text and anything else gives the unknown text. ElementNoDamage,
	/// AttackTypeDamageDown and RaceDamageDown all share STATUS_NO_DMG.
	/// </summary>
	public static string GetStatusName(CoinsStatus.status status, int element = 0)
	{
		switch (status) 
		{
			case CoinsStatus.status.Posion:
				return StringDefine.STATUS_POSION;
				break;
			case CoinsStatus.status.Stunned:
				return StringDefine.STATUS_STUN;
				break;
			case CoinsStatus.status.Stopped:
				return StringDefine.STATUS_STOP;
				break;
			case CoinsStatus.status.AtkUp:
				return StringDefine.STATUS_ATK_UP;
				break;
			case CoinsStatus.status.AtkDown:
				return StringDefine.STATUS_ATK_DOWN;
				break;
			case CoinsStatus.status.DefUp:
				return StringDefine.STATUS_DEF_UP;
				break;
			case CoinsStatus.status.DefDown:
				return StringDefine.STATUS_DEF_DOWN;
				break;
			case CoinsStatus.status.FlowerPowder:
				return StringDefine.STATUS_FLOWER;
				break;
			case CoinsStatus.status.Bug:
				return StringDefine.STATUS_BUG;
				break;
			case CoinsStatus.status.ElementDamageDown:
				return StringDefine.STATUS_DMG_DOWN;
				break;
			case CoinsStatus.status.ElementNoDamage:
				return StringDefine.STATUS_NO_DMG;
				break;
			case CoinsStatus.status.Stopped_Dark:
				return StringDefine.STATUS_DARK_STOP;
				break;
			case CoinsStatus.status.Stopped_Light:
				return StringDefine.STATUS_LIGHT_STOP;
				break;
			case CoinsStatus.status.Frozen:
				return StringDefine.STATUS_FROZEN;
				break;
			case CoinsStatus.status.Fire:
				return StringDefine.STATUS_FIRE;
				break;
			case CoinsStatus.status.AttackTypeDamageDown:
				return StringDefine.STATUS_NO_DMG;
				break;
			case CoinsStatus.status.RaceDamageDown:
				return StringDefine.STATUS_NO_DMG;
				break;
			case CoinsStatus.status.CriUp:
				return StringDefine.STATUS_CRI_UP;
				break;
			case CoinsStatus.status.Marking:
				switch (element)
				{
					case 1:
						return StringDefine.STATUS_MARKING_WATER;
						break;
					case 2:
						return StringDefine.STATUS_MARKING_FIRE;
						break;
					case 3:
						return StringDefine.STATUS_MARKING_WOOD;
						break;
					case 4:
						return StringDefine.STATUS_MARKING_LIGHT;
						break;
					case 5:
						return StringDefine.STATUS_MARKING_DARK;
						break;
					default:
						return StringDefine.STATUS_UNKNOWN;
						break;
				}
				break;
			case CoinsStatus.status.MissAttack:
				return StringDefine.STATUS_MISS_ATTACK;
					break;
			default:
				return StringDefine.STATUS_UNKNOWN;
				break;
		}
	}
	
	/// <summary>
	/// Slot 0 serves NULL and any unlisted range, and RECTANGLEANDCIRCLE reuses the rectangle slot
	/// 2, so superSkillRangeSprites needs five entries.
	/// </summary>
	public static Sprite GetSuperSkillRangeType(SuperSkillRangeType superSkillRangeType)
	{
		switch(superSkillRangeType)
		{
			case SuperSkillRangeType.FAN:
				return GetInstance().superSkillRangeSprites[1];
				break;
			case SuperSkillRangeType.RECTANGLE:
				return GetInstance().superSkillRangeSprites[2];
				break;
			case SuperSkillRangeType.CIRCLE:
				return GetInstance().superSkillRangeSprites[3];
				break;
			case SuperSkillRangeType.FULLSCREEN:
				return GetInstance().superSkillRangeSprites[4];
				break;
			case SuperSkillRangeType.RECTANGLEANDCIRCLE:
				return GetInstance().superSkillRangeSprites[2];
				break;
			case SuperSkillRangeType.NULL:
			default:
				return GetInstance().superSkillRangeSprites[0];
				break;
		}
	}
	
	/// <summary>
	/// Memoises Common.LoadSprite by path. The result is stored even when it is null, so a path
	/// that failed once keeps returning null without another load.
	/// </summary>
	public static Sprite GetSprite(string path)
	{
		if (GetInstance().SpriteDict.ContainsKey(path)) {
			return GetInstance().SpriteDict[path];
		} else {
			Sprite sprite = Common.LoadSprite(path);
			GetInstance().SpriteDict.Add(path, sprite);
			return sprite;
		}
	}
	
	/// <summary>
	/// Defaults to 64 pixels per unit; the callers in this class pass 100, or 1000 for full base
	/// sprites.
	/// </summary>
	public static Sprite GetSpriteAsset(string path, int pixelPerUnit = 64, bool isCache = true)
	{
		return AssetBundleController.GetInstance().GetSprite(path, pixelPerUnit, isCache);
	}
	
	/// <summary>
	/// Caches under path + "_" + name, so "ui" and "star" give "ui_star". Unlike the one-argument
	/// overload, a null result is not cached, so a missing asset is looked up again on every call.
	/// </summary>
	public static Sprite GetSprite(string path, string name)
	{
		if (GetInstance().SpriteDict.ContainsKey(path + "_" + name)) {
			return GetInstance().SpriteDict[path + "_" + name];
		}
		else {
			Sprite go = AssetBundleController.GetInstance().GetAsset<Sprite>(path, name);
			if (go != null) GetInstance().SpriteDict.Add(path + "_" + name, go);
			return go;
		}
	}

	private struct Reload_Asset_Data{
		public string path;
		public string name;
	}
	
	/// <summary>
	/// Ratings 2 and 3 pick slots 1 and 2; every other rating, including 0 and 1, falls back to
	/// slot 0.
	/// </summary>
	public static Sprite GetExtraRewardSprite(int rating)
	{
		switch(rating)
		{
			case 2:
				return GetInstance().extraRewardSprite[1];
				break;
			case 3:
				return GetInstance().extraRewardSprite[2];
				break;
			default:
				return GetInstance().extraRewardSprite[0];
				break;
		}
	}
	
	/// <summary>
	/// Ranks 1 to 4 map to index rank minus one; any other rank gives null.
	/// </summary>
	public static Sprite GetEQRankBgSprite(int rank)
	{
		switch (rank) 
		{
			case 1:
				return GetInstance().equipRankBgList[0];
				break;
			case 2:
				return GetInstance().equipRankBgList[1];
				break;
			case 3:
				return GetInstance().equipRankBgList[2];
				break;
			case 4:
				return GetInstance().equipRankBgList[3];
				break;	
			default:
				return null;
				break;
		}
	}
	
	/// <summary>
	/// Rank -1 takes slot 0 and ranks 1 to 4 take the slot with their own number, so
	/// equipRankBgList2 needs five entries. Rank 0 and values above 4 give null.
	/// </summary>
	public static Sprite GetEQRankBgSprite2(int rank)
	{
		switch (rank) 
		{
			case -1:
				return GetInstance().equipRankBgList2[0];
				break;
			case 1:
				return GetInstance().equipRankBgList2[1];
				break;
			case 2:
				return GetInstance().equipRankBgList2[2];
				break;
			case 3:
				return GetInstance().equipRankBgList2[3];
				break;
			case 4:
				return GetInstance().equipRankBgList2[4];
				break;	
			default:
				return null;
				break;
		}
	}
	
	/// <summary>
	/// Ranks 1 and 2 share slot 0, and ranks 3 to 6 take slot rank minus two, so 6 gives slot 4;
	/// any other rank gives null.
	/// </summary>
	public static Sprite GetRankBgSprite(int rank)
	{
		switch (rank) 
		{
			case 1:
			case 2:
				return GetInstance().rankBgList[0];
				break;
			case 3:
				return GetInstance().rankBgList[1];
				break;
			case 4:
				return GetInstance().rankBgList[2];
				break;
			case 5:
				return GetInstance().rankBgList[3];
				break;
			case 6:
				return GetInstance().rankBgList[4];
				break;
			default:
				return null;
				break;
		}
	}
	
	/// <summary>
	/// Reads the slot at element value minus one, so value 2 reads slot 1. Values outside 1 to 6
	/// are logged as errors.
	/// </summary>
	public static Sprite GetElementIconSprite(Element element)
	{
		int ele = (int)element;
		if(ele <= 0 || ele >= 7)
		{
			Debug.LogError("card no element");
		}
		return GetInstance().elementIcon[(int)element-1];
	}
	
	/// <summary>
	/// The price is linear in both arguments: target level 5 for 3 items costs 5 * 100 * 3 = 1500.
	/// </summary>
	public static int PowerUpPrice(int targetLv, int count)
	{
		return targetLv * 100 * count;
	}
	
	/// <summary>
	/// The enum's numeric value is appended to the path, so 2 gives
	/// "StageFeatureIcon/StageFeatureIcon2", and the sprite goes through the GetSprite cache.
	/// </summary>
	public static Sprite getStageFeatureIcon(UIDefine.StageFeatureType stageFeatureType)
	{
		int tmp = (int)stageFeatureType;
		Sprite sp = GetSprite(STAGE_FEATURE_ICON + tmp);
		return sp;
	}
	
	/// <summary>
	/// Reading characterCasualData here triggers the JSON parse on the first call. The method
	/// returns the stored profile position, or zero when the card has no entry; the Vector3 built
	/// here converts to the Vector2 return type, dropping z.
	/// </summary>
	public Vector2 getHeroProfileCasualData(int cardId){
		if(characterCasualData.ContainsKey(cardId)){
			return new Vector3(characterCasualData[cardId].ProfilePosition.x, characterCasualData[cardId].ProfilePosition.y, 0);
			
		} else {
			return new Vector3(0,0,0);
		}
	}
	
	/// <summary>
	/// Slot 0 is for the player's own passive and slot 1 for any other.
	/// </summary>
	public static Sprite getPassiveBg(bool isSelf)
	{
		if(isSelf){
			return GetInstance().passiveBgSprite[0];
		} else {
			return GetInstance().passiveBgSprite[1];
		}
	}
	
	/// <summary>
	/// Any order not listed here leaves the empty string as the result.
	/// </summary>
	public static string getOrderText(UIDefine.ListOrder listOrder)
	{
		string returnText = string.Empty;
		
		switch (listOrder) 
		{
			case UIDefine.ListOrder.FAV:
				returnText = StringDefine.SORTING_FAV;
				break;
			case UIDefine.ListOrder.RANK:
				returnText = StringDefine.SORTING_RANK;
				break;
			case UIDefine.ListOrder.ACTIVE:
				returnText = StringDefine.SORTING_ACTIVE;
				break;
			case UIDefine.ListOrder.ADDED:
				returnText = StringDefine.SORTING_ADDED;
				break;
			case UIDefine.ListOrder.USE:
				returnText = StringDefine.SORTING_USE;
				break;
			case UIDefine.ListOrder.RARE:
				returnText = StringDefine.SORTING_RARE;
				break;
			case UIDefine.ListOrder.COST:
				returnText = StringDefine.SORTING_COST;
				break;
			case UIDefine.ListOrder.HP:
				returnText = StringDefine.SORTING_HP;
				break;
			case UIDefine.ListOrder.ATK:
				returnText = StringDefine.SORTING_ATK;
				break;
			case UIDefine.ListOrder.DEF:
				returnText = StringDefine.SORTING_DEF;
				break;
			case UIDefine.ListOrder.RCV:
				returnText = StringDefine.SORTING_RCV;
				break;
			case UIDefine.ListOrder.SIZE:
				returnText = StringDefine.SORTING_SIZE;
				break;
			case UIDefine.ListOrder.LEVEL:
				returnText = StringDefine.SORTING_LEVEL;
				break;
			case UIDefine.ListOrder.LATEST:
				returnText = StringDefine.SORTING_LATEST;
				break;
			case UIDefine.ListOrder.NUM:
				returnText = StringDefine.SORTING_NUM;
				break;
			case UIDefine.ListOrder.EVO:
				returnText = StringDefine.SORTING_EVO;
				break;
			case UIDefine.ListOrder.RACE:
				returnText = StringDefine.SORTING_RACE;
				break;
			case UIDefine.ListOrder.AOE_TYPE:
				returnText = StringDefine.SORTING_AOE_TYPE;
				break;
			case UIDefine.ListOrder.FEED_EXP:
				returnText = StringDefine.SORTING_FEED_EXP;
				break;
			case UIDefine.ListOrder.SELL_COIN:
				returnText = StringDefine.SORTING_SELL_COIN;
				break;
			case UIDefine.ListOrder.TEAM:
				returnText = StringDefine.SORTING_TEAM;
				break;
			case UIDefine.ListOrder.FRIEND:
				returnText = StringDefine.SORTING_FRIEND;
				break;
			case UIDefine.ListOrder.GET:
				returnText = StringDefine.SORTING_GET;
				break;
			case UIDefine.ListOrder.ELEMENT:
				returnText = StringDefine.SORTING_ELEMENT;
				break;
		}
		
		return returnText;
	}
	
	/// <summary>
	/// Returns null instead of indexing when Common.IsArrayIndexExist rejects the index.
	/// </summary>
	public static Sprite GetGeneralMenuSprite(int spriteIndex)
	{
		if(Common.IsArrayIndexExist(GetInstance().generalMenuSprites, spriteIndex)){
			return GetInstance().generalMenuSprites[spriteIndex];
		} 
		return null;
	}
	
	/// <summary>
	/// Uses the same bounds-checked lookup as GetGeneralMenuSprite, applied to arrowSprites.
	/// </summary>
	public static Sprite GetArrowSprite(int spriteIndex)
	{
		if(Common.IsArrayIndexExist(GetInstance().arrowSprites, spriteIndex)){
			return GetInstance().arrowSprites[spriteIndex];
		}
		return null;
	}
	
	/// <summary>
	/// Water, fire, wood, light and dark take slots 0 to 4 in that order; any other element gives
	/// null.
	/// </summary>
	public static Sprite GetElementBreakSprite(Element element)
	{
		switch (element) 
		{
			case Element.WATER:
				return GetInstance().elementBreakSprites[0];
					break;
			case Element.FIRE:
				return GetInstance().elementBreakSprites[1];
					break;
			case Element.WOOD:
				return GetInstance().elementBreakSprites[2];
					break;
			case Element.LIGHT:
				return GetInstance().elementBreakSprites[3];
					break;
			case Element.DARK:
				return GetInstance().elementBreakSprites[4];
					break;
			default:
				return null;
				break;
		}
	}
	
	/// <summary>
	/// Appends one asterisk per rarity point, so 3 gives "***"; zero or a negative rarity gives an
	/// empty string.
	/// </summary>
	public static string getStarText(int rarity)
	{
		string starText = string.Empty;
		
		for(int i = 0; i < rarity; i++){
			starText += "*";
		}
		
		return starText;
	}

	/// <summary>
	/// Groups without their own text give an empty string.
	/// </summary>
	public static string getAchievementTypeString(UserDefine.AchievementGroup group)
	{
		switch(group){
			case UserDefine.AchievementGroup.STORY:
				return StringDefine.ACHIEVEMENT_TYPE_STORY;
			case UserDefine.AchievementGroup.PROGRESS:
				return StringDefine.ACHIEVEMENT_TYPE_PROGRESS;
			case UserDefine.AchievementGroup.ACHIEVEMENT:
				return StringDefine.ACHIEVEMENT_TYPE_ACHIE;
			default:
				return string.Empty;
		}
	}
	
	/// <summary>
	/// Rarities 1 and 2 share slot 0, and rarities 3 to 5 take slots 1 to 3; any other value gives
	/// null.
	/// </summary>
	public static Sprite getSeedResultSprite(int rarity)
	{
		switch(rarity)
		{
			case 1:
			case 2:
				return GetInstance().resultSeedSprite[0];
				break;
			case 3:
				return GetInstance().resultSeedSprite[1];
				break;
			case 4:
				return GetInstance().resultSeedSprite[2];
				break;
			case 5:
				return GetInstance().resultSeedSprite[3];
				break;
			default:
				return null;
				break;
		}
		
	}

	/// <summary>
	/// A null BaseData is treated as base 0, here and in getBaseMini.
	/// </summary>
	public static Sprite getBase(BaseData baseData){
		if(baseData == null){
			return getBase(0);
		}
		return getBase(baseData.baseID);
	}
	
	public static Sprite getBaseMini(BaseData baseData){
		if(baseData == null){
			return getBaseMini(0);
		}
		return getBaseMini(baseData.baseID);
	}
	
	/// <summary>
	/// A negative id gives null. Otherwise this loads "base_" + id + "m" at 100 pixels per unit, so
	/// 12 gives "base_12m", and falls back to "base_0m" when that sprite is missing.
	/// </summary>
	public static Sprite getBaseMini(int baseID){
		if(baseID >= 0){
			Sprite sp = GetSpriteAsset(BASE_PATH + baseID + "m", 100, true);
			if(sp == null){
				sp = GetSpriteAsset(BASE_PATH + 0 + "m", 100, true);
			}
			return sp;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Loads "base_" + id at 1000 pixels per unit and falls back to "base_0". Negative ids are not
	/// filtered here, so -1 asks for "base_-1" before the fallback.
	/// </summary>
	public static Sprite getBase(int baseId){
		Sprite sp = GetSpriteAsset(BASE_PATH + baseId, 1000, true);
		if(sp == null){
			sp = GetSpriteAsset(BASE_PATH + 0, 1000, true);
		}
		return sp;
	}
	
	/// <summary>
	/// Uses the ingameBase of the player profile held by GlobalData.
	/// </summary>
	public static Sprite getCurrentBase(){
		return getBase(GlobalData.GetInstance().playerProfile.ingameBase);
	}

	public static Sprite GetHeroesElementIconSprite(BagHeroes hero)
	{
		return GetHeroesElementIconSprite(hero.element, hero.aoeType);
	}

	/// <summary>
	/// Element values 1 to 5 and attack type values 0 to 2 index a grid of five icons per attack
	/// type. Values outside those ranges log a message and return null.
	/// </summary>
	public static Sprite GetHeroesElementIconSprite(Nature.Element element, Coins.AttackType aoeType)
	{
		//convert indexes
		int toElement = (int)element - 1;
		int toAoe = (int)aoeType;
		
		//Debug
		if(toElement < 0 || toElement > 4)
		{
			Debug.Log("Element out of range:"+toElement);
			return null;
		}
		
		if(toAoe < 0 || toAoe > 2)
		{
			Debug.Log("Type out of range:"+toAoe);
			return null;
		}
		
		// For example, element value 3 with attack type 1 gives (3 - 1) + 1 * 5 = 7.
		int toIndex = toElement + toAoe * 5;
		
		return GetInstance().heroesElementIcon[toIndex];
	}
}
