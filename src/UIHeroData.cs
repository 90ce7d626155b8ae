/*
 * Wraps one server hero record (BagHeroes) for the UI and derives display names, asset names,
 * stats, filter flags, skills, equipment and upgrade previews from it. Static helpers build names
 * of the form "char_{cardID:D4}_{type}" and load texture bundles through AssetBundleController.
 * The constructor calls BaseSetup, which stores the record and takes the hero's HeroFilter bitmask
 * from a static per-card cache or builds it. Skill and equipment lists, exp bounds and evolution
 * data are built lazily on first read. Equipment edits change the local list, and RefreshEquipment
 * then writes that list back into the record and re-runs BaseSetup so the lists are rebuilt from
 * the record on the next read.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using static Coins;
using static Nature;
using static BattleDefine;

/// <summary>
/// Most instance properties read through to heroServerData on every call, so they reflect later
/// edits to that record without any refresh.
/// </summary>
public class UIHeroData
{
	// All assets relative
	public enum AssetType
	{
		/// <summary>
		/// GetAssetName has no case for ALL, so it produces a name with an empty suffix, e.g. card
		/// 7 gives "char_0007_".
		/// </summary>
		ALL,
		ICON,
		SLOT_ICON,
		PROFILE,
		INGAME_NORMAL,
		INGAME_HURT,
	}

	/// <summary>
	/// Shared by all instances and keyed by card ID. The value depends only on the element, attack
	/// type and race of the first record seen for that card. Entries are only ever added here.
	/// </summary>
	private static Dictionary<int, HeroFilter> cachedHeroFilterDict = new Dictionary<int, HeroFilter>();

	/// <summary>
	/// Each overload pair works the same way: the UIHeroData form forwards its cardID, and the int
	/// form builds the asset name for one AssetType and asks AssetBundleController for a bundle of
	/// the matching type.
	/// </summary>
	public static TextureRawBundle GetIconAsset(UIHeroData heroData) {
		return GetIconAsset(heroData.cardID);
	}
	public static TextureRawBundle GetIconAsset(int cardID) {
		return AssetBundleController.GetInstance().GetTextureRawBundle<TextureRawBundle>(GetAssetName(cardID, AssetType.ICON));
	}
	public static TextureRawBundle GetSlotIconAsset(UIHeroData heroData) {
		return GetSlotIconAsset(heroData.cardID);
	}
	public static TextureRawBundle GetSlotIconAsset(int cardID) {
		return AssetBundleController.GetInstance().GetTextureRawBundle<TextureRawBundle>(GetAssetName(cardID, AssetType.SLOT_ICON));
	}
	public static HeroProfile_TextureRawBundle GetProfileAsset(UIHeroData heroData) {
		return GetProfileAsset(heroData.cardID);
	}
	public static HeroProfile_TextureRawBundle GetProfileAsset(int cardID) {
		return AssetBundleController.GetInstance().GetTextureRawBundle<HeroProfile_TextureRawBundle>(GetAssetName(cardID, AssetType.PROFILE));
	}
	public static HeroBattle_TextureRawBundle GetBattleNormalAsset(UIHeroData heroData) {
		return GetBattleNormalAsset(heroData.cardID);
	}
	public static HeroBattle_TextureRawBundle GetBattleNormalAsset(int cardID) {
		return AssetBundleController.GetInstance().GetTextureRawBundle<HeroBattle_TextureRawBundle>(GetAssetName(cardID, AssetType.INGAME_NORMAL));
	}
	public static HeroBattle_TextureRawBundle GetBattleHurtAsset(UIHeroData heroData) {
		return GetBattleHurtAsset(heroData.cardID);
	}
	public static HeroBattle_TextureRawBundle GetBattleHurtAsset(int cardID) {
		return AssetBundleController.GetInstance().GetTextureRawBundle<HeroBattle_TextureRawBundle>(GetAssetName(cardID, AssetType.INGAME_HURT));
	}

	/// <summary>
	/// D4 pads the ID to at least four digits. Card 7 with ICON gives "char_0007_icon", card 12345
	/// gives "char_12345_icon" and card -5 gives "char_-0005_icon".
	/// </summary>
	public static string GetAssetName(int cardID, AssetType assetType) {
		var type = string.Empty;
		switch (assetType) {
		case AssetType.ICON: type = "icon"; break;
		case AssetType.SLOT_ICON: type = "slotIcon"; break;
		case AssetType.PROFILE: type = "profile"; break;
		case AssetType.INGAME_NORMAL: type = "normal"; break;
		case AssetType.INGAME_HURT: type = "hurt"; break;
		}
		return string.Format("char_{0:D4}_{1}", cardID, type);
	}

	public static string GetElementName(UIHeroData heroData) {
		return GetElementName(heroData.element);
	}
	/// <summary>
	/// WATER to DARK map to keys ELEMENT_1 to ELEMENT_5. Any other value yields an empty string
	/// rather than null, so callers can display the result directly.
	/// </summary>
	public static string GetElementName(Element element) {
		switch (element) {
		case Element.WATER: 	return Translate.T("ELEMENT_1"); 
		case Element.FIRE: 		return Translate.T("ELEMENT_2"); 
		case Element.WOOD: 		return Translate.T("ELEMENT_3"); 
		case Element.LIGHT: 	return Translate.T("ELEMENT_4"); 
		case Element.DARK: 		return Translate.T("ELEMENT_5"); 
		default: 				return string.Empty;
		}
	}

	public static string GetRaceName(UIHeroData heroData) {
		return GetRaceName(heroData.race);
	}
	/// <summary>
	/// Keys RACE_1 to RACE_10 follow the order of the cases. Any unlisted race yields an empty
	/// string.
	/// </summary>
	public static string GetRaceName(Race race) {
		switch (race) {
		case Race.MYTHICAL: return Translate.T("RACE_1");
		case Race.LEGEND:   return Translate.T("RACE_2");
		case Race.HERO:     return Translate.T("RACE_3");
		case Race.CHAOS:    return Translate.T("RACE_4");
		case Race.GROUP:    return Translate.T("RACE_5");
		case Race.WILD:     return Translate.T("RACE_6");
		case Race.EXP:      return Translate.T("RACE_7");
		case Race.EVO:      return Translate.T("RACE_8");
		case Race.STA:      return Translate.T("RACE_9");
		case Race.GOLD:     return Translate.T("RACE_10");
		default:            return string.Empty;
		}
	}

	public static string GetAttackTypeName(UIHeroData heroData) {
		return GetAttackTypeName(heroData.aoeType);
	}
	/// <summary>
	/// These keys start at 0, unlike the element and race keys, which start at 1. Unlisted values
	/// yield an empty string.
	/// </summary>
	public static string GetAttackTypeName(AttackType attackType) {
		switch (attackType) {
		case AttackType.MELEE: 	return Translate.T("ATTACK_TYPE_0");
		case AttackType.RANGE: 	return Translate.T("ATTACK_TYPE_1");
		case AttackType.MAGE: 	return Translate.T("ATTACK_TYPE_2");
		default: 				return string.Empty;
		}
	}

	public static string GetCoinSizeName(UIHeroData heroData) {
		return GetCoinSizeName(heroData.size);
	}
	/// <summary>
	/// S, M and L map to COIN_SIZE_0 to COIN_SIZE_2. Any other size yields an empty string.
	/// </summary>
	public static string GetCoinSizeName(CoinSize coinSize) {
		switch (coinSize) {
		case CoinSize.S: return Translate.T("COIN_SIZE_0");
		case CoinSize.M: return Translate.T("COIN_SIZE_1");
		case CoinSize.L: return Translate.T("COIN_SIZE_2");
		default:         return string.Empty;
		}
	}

	/// <summary>
	/// Loads the card through ServerConnection.GetHeroCard using only the card ID, then builds
	/// names from that record.
	/// </summary>
	public static List<string> GetAllRelativeAssetNames(int cardID) {
		return GetAllRelativeAssetNames(ServerConnection.GetInstance().GetHeroCard(cardID));
	}
	/// <summary>
	/// A null record gives an empty list. Otherwise the list holds five texture names with ".lz4"
	/// in the order icon, slotIcon, profile, hurt, normal, e.g. "char_0007_icon.lz4" first. A
	/// ".png" skill icon name is then appended for each skill whose type is 3.
	/// </summary>
	public static List<string> GetAllRelativeAssetNames(BagHeroes bagHero) {
		var names = new List<string>();
		if (bagHero != null) {
			names.Add(GetAssetName(bagHero.cardNo, AssetType.ICON) + ".lz4");
			names.Add(GetAssetName(bagHero.cardNo, AssetType.SLOT_ICON) + ".lz4");
			names.Add(GetAssetName(bagHero.cardNo, AssetType.PROFILE) + ".lz4");
			names.Add(GetAssetName(bagHero.cardNo, AssetType.INGAME_HURT) + ".lz4");
			names.Add(GetAssetName(bagHero.cardNo, AssetType.INGAME_NORMAL) + ".lz4");
			if (bagHero.skills != null) {
				foreach (var skill in bagHero.skills) {
					if (skill.type == 3) {
						names.Add(UISkillData.GetIconSpriteName(skill.skillID) + ".png");
					}
				}
			}
		}
		return names;
	}
	public static List<DLC.Asset> GetAllRelativeAssets(int cardID) {
		return GetAllRelativeAssets(ServerConnection.GetInstance().GetHeroCard(cardID));
	}
	/// <summary>
	/// Wraps each name from GetAllRelativeAssetNames in a DLC.Asset and keeps the same order. A
	/// null record gives an empty list.
	/// </summary>
	public static List<DLC.Asset> GetAllRelativeAssets(BagHeroes bagHero) {
		var assets = new List<DLC.Asset>();
		foreach (var name in GetAllRelativeAssetNames(bagHero)) {
			var asset = new DLC.Asset(name);
			assets.Add(asset);
		}
		return assets;
	}

	/// <summary>
	/// The record that every read-through property consults. Only BaseSetup assigns it.
	/// </summary>
	public BagHeroes heroServerData  { get; private set; }
	public HeroFilter heroFilter     { get; private set; }
	/// <summary>
	/// The first read of any of the seven skill and equipment getters runs InitSkillData once, and
	/// that call builds all of the lists together. Every later read returns the cached lists until
	/// BaseSetup clears the flag.
	/// </summary>
	public List<UIEquipmentData> equipments {
		get {
			if (!isInitedSkillData) InitSkillData();
			return _equipments;
		}
	}
	public List<UISkillData> baseSkills {
		get {
			if (!isInitedSkillData) InitSkillData();
			return _baseSkills;
		}
	}
	public List<UISkillData> equipmentSkills {
		get {
			if (!isInitedSkillData) InitSkillData();
			return _equipmentSkills;
		}
	}
	public List<UISkillData> passiveSkills {
		get {
			if (!isInitedSkillData) InitSkillData();
			return _passiveSkills;
		}
	}
	public List<UISkillData> modSkills {
		get {
			if (!isInitedSkillData) InitSkillData();
			return _modSkills;
		}
	}
	public UISkillData leaderSkill {
		get {
			if (!isInitedSkillData) InitSkillData();
			return _leaderSkill;
		}
		private set {
			_leaderSkill = value;
		}
	}
	public UISkillData superSkill {
		get {
			if (!isInitedSkillData) InitSkillData();
			return _superSkill;
		}
		private set {
			_superSkill = value;
		}
	}
	/// <summary>
	/// BaseSetup resets this flag to false, so the lists are rebuilt after RefreshEquipment writes
	/// new equipment into the record.
	/// </summary>
	protected bool isInitedSkillData;
	/// <summary>
	/// A local toggle that inverts the server favourite flag in isFavourite. A server value of true
	/// with this flag set reads as false, so a pending change can show without editing the record.
	/// </summary>
	public bool isModifiedFavourited;
	
	public bool tempCanSelect;
	/// <summary>
	/// Unlike isInitedSkillData, BaseSetup never resets isInitedExpData or isInitedEvoData, so exp
	/// bounds and evolution data are computed once per instance.
	/// </summary>
	private int _currentBaseExp;
	private int _currentMaxExp;
	private bool isInitedExpData;
	private bool isInitedEvoData;
	
	public string name          { get { return heroServerData.translatedName; } }
	public string story         { get { return heroServerData.translatedDescription; } }
	public int cardID           { get { return heroServerData.cardNo; } }
	public int cardNo           { get { return heroServerData.cardNo; } }
	/// <summary>
	/// A negative server price reads as 0.
	/// </summary>
	public int sellPrice        { get { return Mathf.Clamp(heroServerData.sellPrice, 0, int.MaxValue); } }
	/// <summary>
	/// Checks the account's card history table by card ID, so the result does not depend on this
	/// particular bag entry.
	/// </summary>
	public bool isOwned         { get { return Game.runtimeData.db.cardHistoryTable.dataList.Contains(cardID); } }
	public int bagID            { get { return heroServerData.bagID; } }
	/// <summary>
	/// Clamped to the range 1 to maxLevel. A server level of 0 reads as 1, and level 60 with a max
	/// of 50 reads as 50.
	/// </summary>
	public int level            { get { return Mathf.Clamp(heroServerData.level, 1, maxLevel); } }
	public int maxLevel         { get { return heroServerData.maxLevel; } }
	public bool isMaxLevel      { get { return level >= maxLevel; } }
	public int rarity           { get { return heroServerData.rarity; } }
	public int cost             { get { return heroServerData.cost; } }
	public int feedExp          { get { return heroServerData.feedExp; } }
	public bool isFavourite     { get { return isModifiedFavourited ? !heroServerData.favourite : heroServerData.favourite; } }
	public bool isHasTeam       { get { return heroServerData.hasTeam; } }
	/// <summary>
	/// Only a maxLevel of exactly 1 blocks upgrading. Any other value, including 0, counts as
	/// upgradeable.
	/// </summary>
	public bool isAbleToUpgrade { get { return heroServerData.maxLevel != 1; } }
	public DateTime getDate     { get { return heroServerData.getDateTime; } }
	public CoinSize size        { get { return heroServerData.size; } }
	public bool isLocked 		{ get { return heroServerData.@lock; } }
	/// <summary>
	/// Uses isFavourite, so the local favourite toggle already counts. CanAteForUpgrade and
	/// canBeBreak both depend on this.
	/// </summary>
	public bool isAbleToDisolve { get { return !isFavourite && !isHasTeam && !isLocked; } }

	// ステータス
	public int baseHp       { get { return Mathf.FloorToInt(heroServerData.hp * breakBoosted); } }
	/// <summary>
	/// Each of the four base stats multiplies the server value by breakBoosted and floors the
	/// result. With atk 333, an increment of 0.05 and 2 breaks, the factor is 1.1, so 366.3 floors
	/// to 366.
	/// </summary>
	public int baseAtk      { get { return Mathf.FloorToInt(heroServerData.atk * breakBoosted); } }
	public int baseDef      { get { return Mathf.FloorToInt(heroServerData.def * breakBoosted); } }
	public int baseRcv      { get { return Mathf.FloorToInt(heroServerData.rcv * breakBoosted); } }
	public int boosted      { get { return heroServerData.boosted; } }
	/// <summary>
	/// The factor is 1 plus the increment times the number of breaks. With 0 breaks the factor is
	/// exactly 1.
	/// </summary>
	private float breakBoosted { get { return 1f + Game.runtimeData.breakAttritebuteIncrement * (breakedTimes); } }
	public int boostHp      { get { return heroServerData.boostHp; } }
	public int boostAtk     { get { return heroServerData.boostAtk; } }
	public int boostDef     { get { return heroServerData.boostDef; } }
	public int boostRcv     { get { return heroServerData.boostRcv; } }
	/// <summary>
	/// All four caps return the same maxBoost, so totalBoostMax is always four times it. A maxBoost
	/// of 10 gives 40.
	/// </summary>
	public int boostHpMax   { get { return heroServerData.maxBoost; } }
	public int boostAtkMax  { get { return heroServerData.maxBoost; } }
	public int boostDefMax  { get { return heroServerData.maxBoost; } }
	public int boostRcvMax  { get { return heroServerData.maxBoost; } }
	public int boostHpTimes { get { return heroServerData.boostedHp; } }
	public int boostAtkTimes{ get { return heroServerData.boostedAtk; } }
	public int boostDefTimes{ get { return heroServerData.boostedDef; } }
	public int boostRcvTimes{ get { return heroServerData.boostedRcv; } }
	/// <summary>
	/// Compares the number of boosts applied to a stat with that stat's cap. Reaching or passing
	/// the cap counts as max.
	/// </summary>
	public bool isBoostHpMax{ get { return boostHpTimes >= boostHpMax; } }
	public bool isBoostAtkMax{ get { return boostAtkTimes >= boostAtkMax; } }
	public bool isBoostDefMax{ get { return boostDefTimes >= boostDefMax; } }
	public bool isBoostRcvMax{ get { return boostRcvTimes >= boostRcvMax; } }
	public int totalBoostMax{ get { return boostHpMax + boostAtkMax + boostDefMax + boostRcvMax; } }
	public int totalBoosted { get { return boostHpTimes + boostAtkTimes + boostDefTimes + boostRcvTimes; } }
	
	/// <summary>
	/// These checks read equipments and so trigger InitSkillData. Slot 1 is index 0 and slot 2 is
	/// index 1, in the order of the record's equips or of local selection.
	/// </summary>
	public bool haveEquipment1 { get { return equipments != null && equipments.Count > 0; } }
	public bool haveEquipment2 { get { return equipments != null && equipments.Count > 1; } }
	public UIEquipmentData equipment1 { get { return haveEquipment1 ? equipments[0] : null; } }
	public UIEquipmentData equipment2 { get { return haveEquipment2 ? equipments[1] : null; } }
	/// <summary>
	/// An empty slot contributes 0, so the sums below work with zero, one or two items equipped.
	/// </summary>
	public int equipment1Hp{ get { return haveEquipment1 ? equipments[0].modHp : 0; } }
	public int equipment1Atk { get { return haveEquipment1 ? equipments[0].modAtk : 0; } }
	public int equipment1Def { get { return haveEquipment1 ? equipments[0].modDef : 0; } }
	public int equipment1Rcv { get { return haveEquipment1 ? equipments[0].modRcv : 0; } }
	public int equipment2Hp { get { return haveEquipment2 ? equipments[1].modHp : 0; } }
	public int equipment2Atk { get { return haveEquipment2 ? equipments[1].modAtk : 0; } }
	public int equipment2Def { get { return haveEquipment2 ? equipments[1].modDef : 0; } }
	public int equipment2Rcv { get { return haveEquipment2 ? equipments[1].modRcv : 0; } }

	public int equipmentsHp { get { return equipment1Hp + equipment2Hp; } }
	public int equipmentsAtk { get { return equipment1Atk + equipment2Atk; } }
	public int equipmentsDef { get { return equipment1Def + equipment2Def; } }
	public int equipmentsRcv { get { return equipment1Rcv + equipment2Rcv; } }
	
	/// <summary>
	/// Each mod stat is the break-scaled base plus the flat server boost plus both slots. Base
	/// 1100, boost 50 and equipment 30 and 0 give 1180.
	/// </summary>
	public int modHp        { get { return baseHp + boostHp + equipmentsHp; } }
	public int modAtk       { get { return baseAtk + boostAtk + equipmentsAtk; } }
	public int modDef       { get { return baseDef + boostDef + equipmentsDef; } }
	public int modRcv       { get { return baseRcv + boostRcv + equipmentsRcv; } }
	
	// 基本属性
	public Element element    { get { return heroServerData.element; } }
	public AttackType aoeType { get { return heroServerData.aoeType; } }
	public Race race          { get { return heroServerData.race; } }
	/// <summary>
	/// The panel sprite is chosen by rarity alone. The element icon is looked up from the whole
	/// server record.
	/// </summary>
	public Sprite panelSprite { get { return UIResource.GetRankBgSprite(rarity); } }
	public Sprite elementIconSprite { get { return UIResource.GetHeroesElementIconSprite(heroServerData); } }
	
	// リーダースキル
	public bool haveLeaderSkill     { get { return leaderSkill != null; } }
	/// <summary>
	/// Reading this builds the skill lists if needed. It returns an empty string when no leader
	/// skill was found.
	/// </summary>
	public string leaderSkillName   { get { return haveLeaderSkill ? leaderSkill.skillName : string.Empty; } }
	private UISkillData _leaderSkill;
	
	// 超強化スキル
	public bool haveSuperSkill      { get { return superSkill != null; } }
	public string superSkillName    { get { return haveSuperSkill ? superSkill.skillName : string.Empty; } }
	/// <summary>
	/// Returns -1 when there is no super skill, so isClean and GetHeroHash both see -1 in that
	/// case.
	/// </summary>
	public int superSkillLevel      { get { return haveSuperSkill ? superSkill.skillLevel : -1; } }
	public int superSkillMaxLevel   { get { return heroServerData.maxSkillLevel; } }
	/// <summary>
	/// Compares the record's own skill fields rather than superSkill. It can therefore be true for
	/// a hero without a super skill, e.g. when both values are 0.
	/// </summary>
	public bool isSuperSkillMax     { get { return heroServerData.skillLevel >= heroServerData.maxSkillLevel; } }
	private UISkillData _superSkill;
	
	// 限界突破特別処理
	public bool canSkillUp          { get { return !IsMatchFilterGroup(HeroFilter.GROUP_CANNOT_SKILLUP) && !isSuperSkillMax; } }
	/// <summary>
	/// canSkillUp requires that the hero is outside GROUP_CANNOT_SKILLUP and that isSuperSkillMax
	/// is false. canBeSkillUp is only the raw server flag.
	/// </summary>
	public bool canBeSkillUp        { get { return heroServerData.skillUp; } }
	/// <summary>
	/// Uses the same GROUP_CANNOT_SKILLUP exclusion as canSkillUp, plus the maxLevel != 1 rule of
	/// isAbleToUpgrade.
	/// </summary>
	public bool canUpgrade          { get { return !IsMatchFilterGroup(HeroFilter.GROUP_CANNOT_SKILLUP) && maxLevel != 1; } }
	
	// 限界突破
	public int maxBreakTimes        { get { return 5; } }
	/// <summary>
	/// With maxBreakTimes fixed at 5, the fifth break makes this true.
	/// </summary>
	public bool isMaxBreaked        { get { return breakedTimes >= maxBreakTimes; } }
	public int breakedTimes         { get { return heroServerData.breaked; } }
	/// <summary>
	/// True only when the hero can be dissolved, the server break flag is set, and both level and
	/// super skill are at max.
	/// </summary>
	public bool canBeBreak          { get { return isAbleToDisolve && @break && isMaxLevel && isSuperSkillMax; } }
	/// <summary>
	/// Requires max level, max super skill, rarity 5 or higher, fewer than 5 breaks and canUpgrade.
	/// A rarity 5 hero at max level with 4 breaks qualifies, and after its fifth break it no longer
	/// does.
	/// </summary>
	public bool canBreak            { get { return isMaxLevel && isSuperSkillMax && rarity >= 5 && !isMaxBreaked && canUpgrade; } }
	private bool @break             { get { return heroServerData.@break; } }


	/// <summary>
	/// Both ranges and mustSkillUp come from the record's parameters object rather than from the
	/// top-level fields.
	/// </summary>
	public float attackRange1 { get { return heroServerData.parameters.aoeRange1; } }
	public float attackRange2 { get { return heroServerData.parameters.aoeRange2; } }
	public bool mustSkillUp   { get { return heroServerData.parameters.skillUp; } }
	/// <summary>
	/// Level is clamped to at least 1, so level &lt;= 1 means exactly 1. A superSkillLevel of -1,
	/// meaning no super skill, also passes.
	/// </summary>
	public bool isClean       { get { return boosted == 0 && level <= 1 && superSkillLevel <= 1; } }
	
	/*  毎回ループもコストが重いので、ゲッター保持する */
	private List<UIEquipmentData> _equipments = new List<UIEquipmentData>();
	/// <summary>
	/// InitSkillData replaces these lists with new ones instead of clearing them, so references
	/// handed out earlier keep their old contents.
	/// </summary>
	private List<UISkillData> _baseSkills = new List<UISkillData>();
	private List<UISkillData> _passiveSkills = new List<UISkillData>();
	private List<UISkillData> _equipmentSkills = new List<UISkillData>();
	private List<UISkillData> _modSkills = new List<UISkillData>();
	/// <summary>
	/// All setup runs through BaseSetup, the same path RefreshEquipment uses after an equipment
	/// change.
	/// </summary>
	public UIHeroData (BagHeroes heroServerData) {
		BaseSetup(heroServerData);
	}

	/// <summary>
	/// The target must be dissolvable and in GROUP_EAT_FOR_UPGRADE. If this hero is already at max
	/// level, only RACE_STA targets are accepted. Below max level, any such target is accepted.
	/// </summary>
	public bool CanAteForUpgrade(UIHeroData eatTarget) {
		if (eatTarget.isAbleToDisolve && eatTarget.IsMatchFilterGroup(HeroFilter.GROUP_EAT_FOR_UPGRADE)) {
			if (isMaxLevel) {
				if (eatTarget.IsMatchFilterGroup(HeroFilter.RACE_STA)) {
					return true;
				}
			} else {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Feeding a hero of the same element gives 1.5 times the exp, truncated toward zero, so a
	/// feedExp of 101 gives 151.
	/// </summary>
	public int GetFeedExp(UIHeroData eatTarget) {
		if (element == eatTarget.element) return (int)(eatTarget.feedExp * 1.5f);
		return eatTarget.feedExp;
	}
	/// <summary>
	/// A hero at level 30 with no super skill and no equipment gives "[7|30|-1|[0]|[0]]". Equipped
	/// slots insert each item's own hash.
	/// </summary>
	public string GetHeroHash() {
		return string.Format("[{0}|{1}|{2}|[{3}]|[{4}]]",
		                     cardID,
		                     level,
		                     superSkillLevel,
		                     haveEquipment1 ? equipment1.GetEquipmentHash() : "0",
		                     haveEquipment2 ? equipment2.GetEquipmentHash() : "0");
	}

	/// <summary>
	/// Create builds a hero from the card template at the given level. GetFromBag loads a specific
	/// owned hero by bag ID.
	/// </summary>
	public static UIHeroData Create(int cardID, int level = 1) {
		return new UIHeroData(ServerConnection.GetInstance().GetHeroCard(cardID, level));
	}
	public static UIHeroData GetFromBag(int bagID) {
		return new UIHeroData(ServerConnection.GetInstance().GetHeroById(bagID));
	}

	/// <summary>
	/// Indices 0 and 1 read baseSkills. Index 2 and above read equipmentSkills shifted by 2, so
	/// index 3 gives equipmentSkills[1]. Index 1 with only one base skill returns null and does not
	/// fall through to the equipment skills.
	/// </summary>
	public UISkillData GetOrderedPassiveSkill(int index) {
		// PASSIVE 2個 + Equip 2個 (2を引いた数)
		if (2 > index) {
			if (baseSkills.Count > index) {
				return baseSkills[index];
			}
		} else {
			index -= 2;
			if (index >= 0 && equipmentSkills.Count > index) {
				return equipmentSkills[index];
			}
		}
		return null;
	}
	/// <summary>
	/// Indexes the combined list: the hero's own passives come first, then equipment skills, each
	/// in record order.
	/// </summary>
	public UISkillData GetPassiveSkill(int index) {
		if (passiveSkills.Count > index) {
			return passiveSkills[index];
		}
		return null;
	}
	/// <summary>
	/// Sets the flag before reading anything, so the property setters used below cannot re-enter
	/// this method. Each skill is classed in order as passive, then leader, then super. A skill
	/// that is none of these is dropped, and if several leader or super skills exist, the last one
	/// wins.
	/// </summary>
	private void InitSkillData() {
		isInitedSkillData = true;
		/* SKILL */
		_modSkills = new List<UISkillData>();
		_baseSkills = new List<UISkillData>();
		_passiveSkills = new List<UISkillData>();
		leaderSkill = null;
		superSkill = null;
		if (heroServerData.skills != null) {
			foreach (var sf in heroServerData.skills) {
				if (sf != null) {
					var skillData = new UISkillData(sf);
					skillData.ownerType = UISkillData.OwnerType.HERO;
					if (skillData.isPassiveSkill) {
						_baseSkills.Add(skillData);
						_modSkills.Add(skillData);
						_passiveSkills.Add(skillData);
					} else if (skillData.isLeaderSkill) {
						leaderSkill = skillData;
					} else if (skillData.isSuperSkill) {
						superSkill = skillData;
					}
				}
			}
		}
		/* EQUIP */
		_equipments = new List<UIEquipmentData>();
		_equipmentSkills = new List<UISkillData>();
		// Each non-null equip is wrapped together with the hero record. Its skill, if it has one,
		// is appended after the hero's own passives in three lists, and the equipment itself is
		// kept whether or not it has a skill.
		if (heroServerData.equips != null) {
			foreach (var e in heroServerData.equips) {
				if (e != null) {
					var uiEquip = new UIEquipmentData(e, heroServerData);
					if (uiEquip.haveSkill) {
						_equipmentSkills.Add(uiEquip.skillData);
						_modSkills.Add(uiEquip.skillData);
						_passiveSkills.Add(uiEquip.skillData);
					}
					_equipments.Add(uiEquip);
				}
			}
		}
	}

	/// <summary>
	/// Marks the skill data as stale, then fills heroFilter from the cache or from element, attack
	/// type and race. A value outside the listed cases adds no bit in its group, and IsMatchFilter
	/// then rejects the hero for that group.
	/// </summary>
	private void BaseSetup(BagHeroes heroServerData) {
		this.heroServerData = heroServerData;
		isInitedSkillData = false;
		if (cachedHeroFilterDict.ContainsKey(cardID)) {
			// cache済みキャラ
			heroFilter = cachedHeroFilterDict[cardID];
		} else {
			// キャッシュしてないキャラ
			heroFilter = HeroFilter.NO;
			if (element == Element.WATER)   heroFilter |= HeroFilter.ELEMENTS_WATER;
			if (element == Element.FIRE)    heroFilter |= HeroFilter.ELEMENTS_FIRE;
			if (element == Element.WOOD)    heroFilter |= HeroFilter.ELEMENTS_WOOD;
			if (element == Element.LIGHT)   heroFilter |= HeroFilter.ELEMENTS_LIGHT;
			if (element == Element.DARK)    heroFilter |= HeroFilter.ELEMENTS_DARK;
			if (aoeType == AttackType.MELEE)  heroFilter |= HeroFilter.AOE_MELEE;
			if (aoeType == AttackType.RANGE)  heroFilter |= HeroFilter.AOE_RANGE;
			if (aoeType == AttackType.MAGE)   heroFilter |= HeroFilter.AOE_MAGE;
			if (race == Race.MYTHICAL)      heroFilter |= HeroFilter.RACE_MYTHICAL;
			if (race == Race.LEGEND)        heroFilter |= HeroFilter.RACE_LEGEND;
			if (race == Race.HERO)          heroFilter |= HeroFilter.RACE_HERO;
			if (race == Race.CHAOS)         heroFilter |= HeroFilter.RACE_CHAOS;
			if (race == Race.GROUP)         heroFilter |= HeroFilter.RACE_GROUP;
			if (race == Race.WILD)          heroFilter |= HeroFilter.RACE_WILD;
			if (race == Race.EXP)           heroFilter |= HeroFilter.RACE_EXP;
			if (race == Race.EVO)           heroFilter |= HeroFilter.RACE_EVO;
			if (race == Race.STA)           heroFilter |= HeroFilter.RACE_STA;
			if (race == Race.GOLD)          heroFilter |= HeroFilter.RACE_GOLD;
			// The ContainsKey check above keeps Add from being called with a key that is already
			// present.
			cachedHeroFilterDict.Add(cardID, heroFilter);
		}
	}

	/// <summary>
	/// True when the hero shares at least one bit with the given flags, e.g. a WATER hero tested
	/// against GROUP_ELEMENT.
	/// </summary>
	public bool IsMatchFilterGroup(HeroFilter filter) {
		return ((heroFilter & filter & filter) != 0);
	}

	/// <summary>
	/// Any group that filters does not mention is widened to the whole group. The hero must then
	/// share at least one bit with filters in each of the three groups. With FIRE | RACE_HERO, a
	/// FIRE HERO MAGE passes, while a WATER HERO fails the element test.
	/// </summary>
	public bool IsMatchFilter(HeroFilter filters) {
		// Group指定のないものはそのGroupを全部含むもので埋める
		if ((filters & HeroFilter.GROUP_ELEMENT) == 0) filters |= HeroFilter.GROUP_ELEMENT;
		if ((filters & HeroFilter.GROUP_RACE) == 0) filters |= HeroFilter.GROUP_RACE;
		if ((filters & HeroFilter.GROUP_AOE) == 0) filters |= HeroFilter.GROUP_AOE;
		
		// キャラが属性を所有していない場合
		if ((heroFilter & HeroFilter.GROUP_ELEMENT & filters) == 0) return false;
		
		// キャラが種族を所有していない場合
		if ((heroFilter & HeroFilter.GROUP_RACE & filters) == 0) return false;
		
		// キャラが攻撃タイプを所有していない場合
		if ((heroFilter & HeroFilter.GROUP_AOE & filters) == 0) return false;
		
		return true;
	}

	/// <summary>
	/// The raw total exp from the record. The two properties below give the bounds of the current
	/// level.
	/// </summary>
	public int currentExp {
		get {
			return heroServerData.exp;
		}
	}
	public int currentBaseExp {
		get {
			if (!isInitedExpData) InitExpData();
			return _currentBaseExp;
		}
	}
	public int currentMaxExp {
		get {
			if (!isInitedExpData) InitExpData();
			return _currentMaxExp;
		}
	}
	public float expProgress {
		get {
			// Divides the hero's exp gained within the current level by that level's span. At
			// max level this gives 1. If the span is 0, float division yields NaN or infinity
			// rather than throwing.
			return isMaxLevel ? 1f : ((float)(currentExp - currentBaseExp) / (float)(currentMaxExp - currentBaseExp));
		}
	}
	/// <summary>
	/// The flag is set first so that reading currentBaseExp on the second line returns the stored
	/// field instead of calling this method again. At max level the span is 0, but expProgress
	/// returns 1 before dividing. With base 1000, max 1500 and exp 1200, progress is 0.4.
	/// </summary>
	private void InitExpData () {
		isInitedExpData = true;
		_currentBaseExp = DB.GetInstance().heroExp(cardID, level);
		_currentMaxExp = isMaxLevel ? currentBaseExp : DB.GetInstance().heroExp(cardID, level + 1);
	}
	
	/// <summary>
	/// A missing card leaves the field null. The flag stops repeated table lookups for a card that
	/// has no evolution.
	/// </summary>
	public CardEvolutionSyncData evolutionData {
		get {
			if (!isInitedEvoData) {
                isInitedEvoData = true;
				if (Game.runtimeData.db.evolutionTable.dataDict.ContainsKey(cardID)) {
					__evolutionData = Game.runtimeData.db.evolutionTable.dataDict[cardID];
				}
			}
			return __evolutionData;
		}
	}
	private CardEvolutionSyncData __evolutionData;

	// 現在のLVから変更するのにゴールドの計算等の理由でゲームバランスに関わるので多分使用してはいけない
	// プレビュー用途等でも使ってはNG
	// 使うなら実装時相談を
	public UIHeroData GetHeroByLevel (int targetLevel) {
		// The requested level is clamped to the range 1 to maxLevel, so 99 with a max of 50 builds
		// a level 50 instance.
		return UIHeroData.Create(heroServerData.cardID, Mathf.Clamp(targetLevel, 1, maxLevel));
	}

	/// <summary>
	/// Gives "7:12[|]" with no equipment, and "7:12[300:45|]" with one item whose equipment ID is
	/// 300 and bag ID is 45.
	/// </summary>
	public string GetHash() {
		var equipmentServerDataHash = string.Empty;
		var equipmentServerDataHash2 = string.Empty;
		if (haveEquipment1) equipmentServerDataHash = equipment1.equipmentID + ":" + equipment1.bagID;
		if (haveEquipment2) equipmentServerDataHash2 = equipment2.equipmentID + ":" + equipment2.bagID;
		return cardID + ":" + bagID + "[" + equipmentServerDataHash + "|" + equipmentServerDataHash2 + "]";
	}

	/// <summary>
	/// True while fewer than two slots are filled.
	/// </summary>
	public bool CanEquipment() {
		if (!haveEquipment1 || !haveEquipment2) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Writes the current equipment selection into the record before handing the record out.
	/// </summary>
	public BagHeroes GetAsServerHero() {
		RefreshEquipment();
		return heroServerData;
	}

	/// <summary>
	/// This writes equipment, then rebuilds equips from the held items. Calling BaseSetup resets isInitedSkillData,
	/// so the next read of equipments rebuilds _equipments from equips. Any unsent local selection
	/// in _equipments is then replaced by what equips holds.
	/// </summary>
	private void RefreshEquipment() {
		// InitSkillData must run before equips is cleared. Otherwise a lazy rebuild would read the
		// emptied equips and lose the current selection.
		heroServerData.equipment = new List<EquipBagSyncData>();
		if (!isInitedSkillData) InitSkillData();
		if (heroServerData.equips != null) heroServerData.equips.Clear();
		if (haveEquipment1) heroServerData.equips.Add(equipment1.equipmentServerData);
		if (haveEquipment2) heroServerData.equips.Add(equipment2.equipmentServerData);
		BaseSetup(heroServerData);
	}

	/// <summary>
	/// Empties the local selection, then writes it into the record through RefreshEquipment.
	/// </summary>
	public void ClearEquipments() {
		_equipments = new List<UIEquipmentData>();
		RefreshEquipment();
	}

	/// <summary>
	/// Toggles by bag ID: a match removes every entry with that bag ID, and otherwise the item is
	/// added if a slot is free. It returns false only when the item is not equipped and both slots
	/// are full. Reading equipments first makes sure the lists exist before _equipments is changed.
	/// </summary>
	public bool SelectOrDeselectEquipment(UIEquipmentData equipmentData) {
		if (equipments.Exists(x => x.bagID == equipmentData.bagID)) {
			// 既に装備中の場合は装備から外す
			_equipments.RemoveAll(x => x.bagID == equipmentData.bagID);
			RefreshEquipment();
		} else if (CanEquipment()) {
			// 装備していない＆装備可能な場合は装備する
			_equipments.Add(equipmentData);
			RefreshEquipment();
		} else {
			// 装備していない＆装備不可な場合はNG
			return false;
		}
		return true;
	}
	
	// 限界突破のメイン処理
	public int GetBreakHpIncrement() {
		// Each break increment is the unscaled server stat times the increment, rounded rather
		// than floored as in baseHp. An hp of 333 with 0.05 gives 16.65, which rounds to 17.
		return Mathf.RoundToInt(heroServerData.hp * Game.runtimeData.breakAttritebuteIncrement);
	}
	
	public int GetBreakAtkIncrement() {
		return Mathf.RoundToInt(heroServerData.atk * Game.runtimeData.breakAttritebuteIncrement);
	}
	
	public int GetBreakDefIncrement() {
		return Mathf.RoundToInt(heroServerData.def * Game.runtimeData.breakAttritebuteIncrement);
	}
	
	public int GetBreakRcvIncrement() {
		return Mathf.RoundToInt(heroServerData.rcv * Game.runtimeData.breakAttritebuteIncrement);
	}
	
	public int GetBreakBoostIncrement() {
		// An increment of 5 gives 20.
		return Game.runtimeData.breakBoostIncrement * 4;
	}
	
	/// <summary>
	/// The price comes from UIResource using the clamped level and the number of heroes selected.
	/// </summary>
	public int GetPowerUpPrice(int selectedCount) {
		return UIResource.PowerUpPrice(level, selectedCount);
	}
	
	/// <summary>
	/// canEvolution also requires the current clamped level to reach the table's requireLevel.
	/// </summary>
	public bool haveEvolution { get { return evolutionData != null; } }
	public bool canEvolution { get { return haveEvolution && level >= evolutionData.requireLevel; } }

	#region GENERAL
	/// <summary>
	/// Mirrors AssetType without ALL. GetHeroSpriteName produces the same strings as GetAssetName.
	/// </summary>
	public enum SpriteType {
		ICON,
		SLOT_ICON,
		PROFILE,
		INGAME_NORMAL,
		INGAME_HURT,
	}
	
	public Sprite GetSprite(SpriteType spriteType) {
		return GetHeroSprite(cardID, spriteType);
	}
	public string GetSpriteName(SpriteType spriteType) {
		return GetHeroSpriteName(cardID, spriteType);
	}
	
	/// <summary>
	/// ICON and SLOT_ICON try the texture bundle first. If the bundle is null, or for any other
	/// type, it falls back to UIResource.GetSpriteAsset, passing 70 for PROFILE and 100 otherwise.
	/// </summary>
	public static Sprite GetHeroSprite(int cardID, SpriteType spriteType) {
		if (spriteType == SpriteType.ICON) {
			var resource = AssetBundleController.GetInstance().GetTextureRawBundle<TextureRawBundle>(GetHeroSpriteName(cardID, spriteType));
			if (resource != null) {
				return resource.GetSprite();
			}
		} else if (spriteType == SpriteType.SLOT_ICON) {
			var resource = AssetBundleController.GetInstance().GetTextureRawBundle<TextureRawBundle>(GetHeroSpriteName(cardID, spriteType));
			if (resource != null) {
				return resource.GetSprite();
			}
		}
		return UIResource.GetSpriteAsset(GetHeroSpriteName(cardID, spriteType), (spriteType == SpriteType.PROFILE ? 70 : 100));
	}
	
	public static string GetHeroSpriteName(int cardID, SpriteType spriteType) {
		string type = string.Empty;
		switch (spriteType) {
		case SpriteType.ICON: 				type = "icon"; 			break;
		case SpriteType.SLOT_ICON: 			type = "slotIcon"; 		break;
		case SpriteType.PROFILE: 			type = "profile"; 		break;
		case SpriteType.INGAME_NORMAL: 		type = "normal"; 		break;
		case SpriteType.INGAME_HURT: 		type = "hurt"; 			break;
		}
		return string.Format("char_{0:D4}_{1}", cardID, type);
	}
	
	/// <summary>
	/// Returns four names without extensions and without the slot icon. GetAllRelativeAssetNames,
	/// by contrast, returns five names with ".lz4".
	/// </summary>
	public static string[] GetHeroDownloadAssetNames(int cardID) {
		return new string[]{
			GetHeroSpriteName(cardID, SpriteType.ICON),
			GetHeroSpriteName(cardID, SpriteType.PROFILE),
			GetHeroSpriteName(cardID, SpriteType.INGAME_NORMAL),
			GetHeroSpriteName(cardID, SpriteType.INGAME_HURT),
		};
	}
	
	/// <summary>
	/// Reads the _baseSkills field directly rather than the lazy property, so skill icons appear
	/// only if the skill lists have already been built.
	/// </summary>
	public List<string> GetAllDownloadAssetNames() {
		var arr = new List<string>();
		foreach (var s in GetHeroDownloadAssetNames(cardID)) {
			arr.Add(s);
		}
		foreach (var skill in _baseSkills) {
			if (skill != null) {
				arr.Add(skill.iconSpriteName);
			}
		}
		return arr;
	}
	public List<DLC.Asset> GetAllDLCs() {
		return UIHeroData.GetAllRelativeAssets(heroServerData);
	}
	#endregion

	public UpgradePreviewData GetUpgradePreviewData(List<UIHeroData> feedHeroDatas) {
		return new UpgradePreviewData(this, feedHeroDatas);
	}

	public class UpgradePreviewData {
		public int totalFeedExp;
		public int currentExp;
		public int targetLevel;
		public int targetBaseExp;
		public int targetNextExp;
		public int targetFeedExp;	
		public UpgradePreviewData(UIHeroData heroData, List<UIHeroData> feedHeroDatas) {
			totalFeedExp = 0;
			// The same-element bonus applies to each fed hero on its own. An empty list gives a
			// total of 0.
			foreach (var feedHero in feedHeroDatas) {
				totalFeedExp += heroData.GetFeedExp(feedHero);
			}
			currentExp = heroData.currentExp;
			targetLevel = heroData.level;

			var maxLevel = heroData.maxLevel;
			var targetExp = currentExp + totalFeedExp;
			// Starting at int.MinValue makes the loop condition true on the first pass for any
			// larger targetExp.
			int nextExp = int.MinValue;
			
			// The level rises only while targetExp is strictly above the next threshold, and never
			// past maxLevel. Level 10 with 900 exp plus 700 fed gives 1600; with thresholds 1000,
			// 1500 and 2000 it climbs to 12 and stops at 2000.
			while(targetExp > nextExp && targetLevel < maxLevel)
			{
				nextExp = DB.GetInstance().heroExp(heroData.cardID, targetLevel + 1);
				if(targetExp > nextExp)
				{
					targetLevel++;
				}
			}
			
			// Continuing the example, the base is 1500 and the next threshold is 2000.
			// targetFeedExp is the smaller of targetExp and the next threshold, so it stays 1600.
			targetBaseExp = DB.GetInstance().heroExp(heroData.cardID, targetLevel);
			targetNextExp = DB.GetInstance().heroExp(heroData.cardID, targetLevel + 1);
			targetFeedExp = Mathf.Min(targetExp, targetNextExp);
		}		
	}
}
