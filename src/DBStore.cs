using System;
using System.Collections.Generic;

/// <summary>The tables of the local DB, as saved to its file (one list per table, named as in sync data).</summary>
[Serializable]
public class DBStore
{
	public List<GiftData> gift = new List<GiftData>();
	public List<BagHeroes> bag = new List<BagHeroes>();
	public List<EquipBagSyncData> equipBag = new List<EquipBagSyncData>();
	public List<BagHeroes> card = new List<BagHeroes>();
	public List<int> userCardHistory = new List<int>();
	public List<EquipBagSyncData> equipment = new List<EquipBagSyncData>();
	public List<int> userEquipmentHistory = new List<int>();
	public List<WorldStaticInfo> world = new List<WorldStaticInfo>();
	public List<ChapterStaticInfo> chapter = new List<ChapterStaticInfo>();
	public List<StageStaticInfo> stage = new List<StageStaticInfo>();
	public List<BaseData> @base = new List<BaseData>();
	public List<BaseData> userBase = new List<BaseData>();
	public List<ShopData> shop = new List<ShopData>();
	public List<ShopItemData> shopItem = new List<ShopItemData>();
	public List<ChapterExplorerStaticInfo> userExplorer = new List<ChapterExplorerStaticInfo>();
	public List<ChapterExplorerItemStaticInfo> explorerItem = new List<ChapterExplorerItemStaticInfo>();
	public List<LoginRewardData> userLoginReward = new List<LoginRewardData>();
	public List<RewardSyncData> reward = new List<RewardSyncData>();
	public List<StageRankData> stageRank = new List<StageRankData>();
	public List<StageRankScoreData> stageRankScore = new List<StageRankScoreData>();
	public List<StageRankRewardData> stageRankReward = new List<StageRankRewardData>();
	public List<UserStageRankSyncData> userStageRank = new List<UserStageRankSyncData>();
	public List<UserStageRankRewardSyncData> userStageRankReward = new List<UserStageRankRewardSyncData>();
	public List<MessageData> message = new List<MessageData>();
	public List<IAPDataContent> iap = new List<IAPDataContent>();
	public List<StageMissionSyncData> stageMission = new List<StageMissionSyncData>();
	public List<UserSyncData> user = new List<UserSyncData>();
	public List<Team> team = new List<Team>();
	public List<FriendData> friend = new List<FriendData>();
	public List<FriendRequestData> friendRequest = new List<FriendRequestData>();
	public List<FriendData> foreigner = new List<FriendData>();
	public List<FriendData> partner = new List<FriendData>();
	public List<GachaCategory> gachaCategory = new List<GachaCategory>();
	public List<GachaCardSyncData> gachaCard = new List<GachaCardSyncData>();
	public List<MissionData> mission = new List<MissionData>();
	public List<MissionHelpData> missionHelp = new List<MissionHelpData>();
	public List<AchievementPopupData> achievement = new List<AchievementPopupData>();
	public List<AnnouncementData> announcement = new List<AnnouncementData>();
	public List<TitleData> title = new List<TitleData>();
	public List<TitleData> userTitle = new List<TitleData>();
	public List<ExchangeData> exchange = new List<ExchangeData>();
	public List<MysteryBagData> mysteryBag = new List<MysteryBagData>();
	public List<MysteryBagItemSyncData> mysteryBagItem = new List<MysteryBagItemSyncData>();
	public List<SkillSyncData> skill = new List<SkillSyncData>();
	public List<CardEvolutionSyncData> evolution = new List<CardEvolutionSyncData>();
	public List<HeroExpSyncData> heroExp = new List<HeroExpSyncData>();
	public List<UserLevelSyncData> userLevel = new List<UserLevelSyncData>();
	public List<HeroSkillUpSyncData> heroSkillUp = new List<HeroSkillUpSyncData>();
	public List<HeroSkillUpRateSyncData> heroSkillUpRate = new List<HeroSkillUpRateSyncData>();
	public List<EquipmentUpgradeSyncData> equipmentUpgrade = new List<EquipmentUpgradeSyncData>();
	public List<EquipmentFavouriteSyncData> equipmentFavourite = new List<EquipmentFavouriteSyncData>();
	public List<EquipmentFuseData> equipmentFuse = new List<EquipmentFuseData>();
	public List<EquipmentFuseItemsData> equipmentFuseItems = new List<EquipmentFuseItemsData>();
	public List<StageObjectiveSyncData> stageObjective = new List<StageObjectiveSyncData>();
	public List<StageMonsterDisplayData> stageMonsterDisplay = new List<StageMonsterDisplayData>();
	public List<StageDropSyncData> stageDrop = new List<StageDropSyncData>();
	public List<StageRestrictSyncData> stageRestrict = new List<StageRestrictSyncData>();
	public List<ResourceContentData> resource = new List<ResourceContentData>();
	public List<IapRewardSyncData> iapReward = new List<IapRewardSyncData>();
	public List<IAPBonusDataContent> iapBonus = new List<IAPBonusDataContent>();
	public List<IapRecordData> iapRecord = new List<IapRecordData>();
	public List<ItemUsedSyncData> itemUsed = new List<ItemUsedSyncData>();
	public List<ConfigSyncData> config = new List<ConfigSyncData>();
	public List<TutorialData> tutorial = new List<TutorialData>();
	public List<TutorialGroupData> tutorialGroup = new List<TutorialGroupData>();
	public List<FacebookInviteData> facebookInvite = new List<FacebookInviteData>();
	public List<UserAccountData> userAccount = new List<UserAccountData>();
	public List<FriendBuffSyncData> friendBuff = new List<FriendBuffSyncData>();

	/// <summary>The key fields of each table's rows (empty: the row itself is its key).</summary>
	public static readonly Dictionary<string, string[]> keys = new Dictionary<string, string[]>
	{
		{ "gift", new string[] { "giftID" } },
		{ "bag", new string[] { "bagID" } },
		{ "equipBag", new string[] { "equipBagID" } },
		{ "card", new string[] { "cardID", "level" } },
		{ "userCardHistory", new string[] {  } },
		{ "equipment", new string[] { "equipmentID", "level" } },
		{ "userEquipmentHistory", new string[] {  } },
		{ "world", new string[] { "worldID" } },
		{ "chapter", new string[] { "chapterID" } },
		{ "stage", new string[] { "stageID" } },
		{ "base", new string[] { "baseID" } },
		{ "userBase", new string[] { "baseID" } },
		{ "shop", new string[] { "shopID" } },
		{ "shopItem", new string[] { "shopItemID" } },
		{ "userExplorer", new string[] { "chapterID" } },
		{ "explorerItem", new string[] { "explorerItemID" } },
		{ "userLoginReward", new string[] { "day" } },
		{ "reward", new string[] { "rewardID" } },
		{ "stageRank", new string[] { "stageRankID" } },
		{ "stageRankScore", new string[] { "stageRankScoreID" } },
		{ "stageRankReward", new string[] { "stageRankRewardID" } },
		{ "userStageRank", new string[] { "stageRankID" } },
		{ "userStageRankReward", new string[] { "stageRankRewardID" } },
		{ "message", new string[] { "messageID" } },
		{ "iap", new string[] { "iapPackageID" } },
		{ "stageMission", new string[] { "stageMissionID" } },
		{ "user", new string[] { "userID" } },
		{ "team", new string[] { "teamId" } },
		{ "friend", new string[] { "userID" } },
		{ "friendRequest", new string[] { "friendRequestID" } },
		{ "foreigner", new string[] { "userID" } },
		{ "partner", new string[] { "userID", "teamID" } },
		{ "gachaCategory", new string[] { "drawCatID" } },
		{ "gachaCard", new string[] { "drawCatID", "cardID" } },
		{ "mission", new string[] { "userMissionID" } },
		{ "missionHelp", new string[] { "userMissionID" } },
		{ "achievement", new string[] { "achievementID" } },
		{ "announcement", new string[] { "announcementID" } },
		{ "title", new string[] { "titleID" } },
		{ "userTitle", new string[] { "titleID" } },
		{ "exchange", new string[] { "exchangeID" } },
		{ "mysteryBag", new string[] { "mysteryBagID" } },
		{ "mysteryBagItem", new string[] { "mysteryBagItemID" } },
		{ "skill", new string[] { "skillID", "level" } },
		{ "evolution", new string[] { "cardID" } },
		{ "heroExp", new string[] { "rarity", "level" } },
		{ "userLevel", new string[] { "level" } },
		{ "heroSkillUp", new string[] { "bagID" } },
		{ "heroSkillUpRate", new string[] { "rarity", "levels" } },
		{ "equipmentUpgrade", new string[] { "equipmentID", "level" } },
		{ "equipmentFavourite", new string[] { "cardID", "equipmentID" } },
		{ "equipmentFuse", new string[] { "equipmentFuseID" } },
		{ "equipmentFuseItems", new string[] { "equipmentFuseItemsID" } },
		{ "stageObjective", new string[] { "stageObjectiveID" } },
		{ "stageMonsterDisplay", new string[] { "stageID", "monsterID" } },
		{ "stageDrop", new string[] { "stageDropID" } },
		{ "stageRestrict", new string[] { "stageRestrictID" } },
		{ "resource", new string[] { "resourceID" } },
		{ "iapReward", new string[] { "iapRewardID" } },
		{ "iapBonus", new string[] { "iapBonusID" } },
		{ "iapRecord", new string[] { "iapRecordID" } },
		{ "itemUsed", new string[] { "type" } },
		{ "config", new string[] { "key" } },
		{ "tutorial", new string[] { "id" } },
		{ "tutorialGroup", new string[] { "gid" } },
		{ "facebookInvite", new string[] { "fbID" } },
		{ "userAccount", new string[] { "userID" } },
		{ "friendBuff", new string[] { "fromUserID", "userID" } },
	};
}
