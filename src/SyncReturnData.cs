/*
 * Gathers every table's change set from one sync reply, each in its own field, plus two version
 * strings. GetChangedDB walks the public instance fields by reflection and keeps those whose type
 * derives from SyncActionData. It drops fields that are null or have no changes and keys the rest
 * by field name, so adding a table means only adding a field.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// The sync part of a reply: for each table of the local DB that changed, its changes (see
/// SyncActionData), and the data versions the client now holds.
/// </summary>
[Serializable]
public class SyncReturnData
{
	// The versions of the player data and of the static tables after this sync.
	public string version = string.Empty;
	/// <summary>
	/// Plain strings, so GetChangedDB never includes either version.
	/// </summary>
	public string dbVersion = string.Empty;

	public GiftSyncList gift;
	public BagSyncList bag;
	public EquipBagSyncList equipBag;
	public CardSyncList card;
	public UserCardHistorySyncList userCardHistory;
	/// <summary>
	/// Shares its type with equipBag. The two are separate entries in GetChangedDB, told apart only
	/// by field name.
	/// </summary>
	public EquipBagSyncList equipment;
	public UserEquipmentHistorySyncList userEquipmentHistory;
	public WorldSyncList world;
	public ChapterSyncList chapter;
	public StageSyncList stage;
	/// <summary>
	/// The @ is only C# syntax for using the keyword, so reflection reports this field's name, and
	/// its GetChangedDB key, as "base".
	/// </summary>
	public BaseSyncList @base;
	public UserBaseSyncList userBase;
	public ShopSyncList shop;
	public ShopItemSyncList shopItem;
	public UserExplorerSyncList userExplorer;
	public ExplorerItemSyncList explorerItem;
	public UserLoginRewardSyncList userLoginReward;
	public RewardSyncList reward;
	public StageRankSyncList stageRank;
	public StageRankScoreSyncList stageRankScore;
	public StageRankRewardSyncList stageRankReward;
	public UserStageRankSyncList userStageRank;
	public UserStageRankRewardSyncList userStageRankReward;
	public MessageSyncList message;
	public IapSyncList iap;
	public StageMissionSyncList stageMission;
	public UserSyncList user;
	public TeamSyncList team;
	/// <summary>
	/// friend, foreigner and partner share one list type and differ only by field name, which is
	/// the key GetChangedDB gives each.
	/// </summary>
	public FriendSyncList friend;
	public FriendRequestSyncList friendRequest;
	public FriendSyncList foreigner;
	public FriendSyncList partner;
	public GachaCategorySyncList gachaCategory;
	public GachaCardSyncList gachaCard;
	public MissionSyncList mission;
	public MissionHelpSyncList missionHelp;
	public AchievementSyncList achievement;
	public AnnouncementSyncList announcement;
	public TitleSyncList title;
	/// <summary>
	/// Same type as title, kept apart by name.
	/// </summary>
	public TitleSyncList userTitle;
	public ExchangeSyncList exchange;
	public MysteryBagSyncList mysteryBag;
	public MysteryBagItemSyncList mysteryBagItem;
	public SkillSyncList skill;
	public EvolutionSyncList evolution;
	public HeroExpSyncList heroExp;
	public UserLevelSyncList userLevel;
	public HeroSkillUpSyncList heroSkillUp;
	public HeroSkillUpRateSyncList heroSkillUpRate;
	public EquipmentUpgradeSyncList equipmentUpgrade;
	public EquipmentFavouriteSyncList equipmentFavourite;
	public EquipmentFuseSyncList equipmentFuse;
	public EquipmentFuseItemsSyncList equipmentFuseItems;
	public StageObjectiveSyncList stageObjective;
	public StageMonsterDisplaySyncList stageMonsterDisplay;
	public StageDropSyncList stageDrop;
	public StageRestrictSyncList stageRestrict;
	public ResourceSyncList resource;
	public IapRewardSyncList iapReward;
	public IapBonusSyncList iapBonus;
	public IapRecordSyncList iapRecord;
	public ItemUsedSyncList itemUsed;
	public ConfigSyncList config;
	public TutorialSyncList tutorial;
	public TutorialGroupSyncList tutorialGroup;
	public FacebookInviteSyncList facebookInvite;
	public UserAccountSyncList userAccount;
	public FriendBuffSyncList friendBuff;

	/// <summary>The tables that changed, by table name.</summary>
	public Dictionary<string, SyncActionData> GetChangedDB()
	{
		Dictionary<string, SyncActionData> changed = new Dictionary<string, SyncActionData>();
		foreach (FieldInfo field in typeof(SyncReturnData).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Skips the version strings and any field whose type does not derive from
			// SyncActionData.
			if (!typeof(SyncActionData).IsAssignableFrom(field.FieldType))
				continue;
			SyncActionData action = field.GetValue(this) as SyncActionData;
			if (action != null && action.HasChanges())
				changed[field.Name] = action;
		}
		return changed;
	}
}
