using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The local store: a copy of the player's data and of the game's tables as the server synced
/// them (see SyncReturnData), kept in memory and saved as JSON under persistentDataPath (file
/// named by the md5 of "db"). It also keeps the index of downloaded files (DLC), each stored under
/// the md5 of its name, in the index file named by the md5 of "dlc".
/// </summary>
public class DB : MonoBehaviour
{
	static DB instance;

	DBStore store = new DBStore();
	List<DlcSyncData> dlcIndex;
	DateTime dlcIndexTime;

	public static DB GetInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("DB");
			instance = go.AddComponent<DB>();
			DontDestroyOnLoad(go);
		}
		return instance;
	}

	void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(this);
			return;
		}
		if (instance == null)
		{
			instance = this;
			Load();
		}
	}

	#region File
	/// <summary>The name a file is stored under: the md5 of its name, as lower-case hex.</summary>
	public string getMd5Sum(string name)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(name ?? string.Empty));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}

	string StorePath { get { return Path.Combine(Application.persistentDataPath, getMd5Sum("db")); } }
	string DlcIndexPath { get { return Path.Combine(Application.persistentDataPath, getMd5Sum("dlc")); } }

	void Load()
	{
		store = null;
		try
		{
			if (File.Exists(StorePath))
				store = JsonUtility.FromJson<DBStore>(File.ReadAllText(StorePath));
		}
		catch (Exception e)
		{
			Debug.LogWarning("The local DB could not be read, starting empty: " + e.Message);
		}
		if (store == null)
			store = new DBStore();
	}

	/// <summary>Writes the store to its file.</summary>
	public void Save()
	{
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
			File.WriteAllText(StorePath, JsonUtility.ToJson(store));
		}
		catch (Exception e)
		{
			Debug.LogError("The local DB could not be saved: " + e.Message);
		}
	}

	/// <summary>Forgets every table (the account left the device).</summary>
	public void ClearAll()
	{
		store = new DBStore();
		if (File.Exists(StorePath))
			File.Delete(StorePath);
	}
	#endregion

	#region Sync
	/// <summary>
	/// Applies a reply's sync data to the tables and saves them, then brings the player profile
	/// up to date and announces SYNC_DONE (arguments["result"] = sync), SYNC_USER_INFO when the
	/// user row changed and SYNC_VERSION when the data version changed. requester is the object
	/// of the request that brought the data.
	/// </summary>
	public IEnumerator syncDB(SyncReturnData sync, GameObject requester)
	{
		if (sync == null)
			yield break;
		Dictionary<string, SyncActionData> changed = sync.GetChangedDB();
		foreach (KeyValuePair<string, SyncActionData> pair in changed)
			ApplyTable(pair.Key, pair.Value);
		Save();

		if (!string.IsNullOrEmpty(sync.version) || !string.IsNullOrEmpty(sync.dbVersion))
			ServerConnection.GetInstance().SetDataVersion(sync.version, sync.dbVersion);

		if (changed.ContainsKey("user"))
		{
			UserSyncData user = getUser();
			if (user != null)
			{
				GlobalData.GetInstance().dailyGiftDate = user.dailyGiftDate.GetConvertFromString();
				GlobalData.GetInstance().giftDate = user.giftDate.GetConvertFromString();
				GlobalData.GetInstance().specialShop = user.specialShopDate.GetConvertFromString();
			}
			ServerConnection.GetInstance().LoadPlayerInfo();
		}
		yield return null;

		SyncEvent done = new SyncEvent(SyncEvent.SYNC_DONE);
		done.arguments["result"] = sync;
		done.arguments["requester"] = requester;
		EventManager.GetInstance().dispatchEvent(done);
		if (changed.ContainsKey("user"))
			EventManager.GetInstance().dispatchEvent(new SyncEvent(SyncEvent.SYNC_USER_INFO));
		if (!string.IsNullOrEmpty(sync.version))
		{
			SyncEvent version = new SyncEvent(SyncEvent.SYNC_VERSION);
			version.arguments["version"] = sync.version;
			EventManager.GetInstance().dispatchEvent(version);
		}
	}

	void ApplyTable(string table, SyncActionData action)
	{
		FieldInfo field = typeof(DBStore).GetField(table, BindingFlags.Public | BindingFlags.Instance);
		if (field == null)
		{
			Debug.LogWarning("Sync of an unknown table: " + table);
			return;
		}
		IList rows = (IList)field.GetValue(store);
		string[] keyFields = DBStore.keys.ContainsKey(table) ? DBStore.keys[table] : new string[0];

		if (action.action == "replace")
		{
			rows.Clear();
			AddAll(rows, action.GetData(), keyFields);
		}
		else
		{
			AddAll(rows, action.GetData(), keyFields);
		}
		AddAll(rows, action.GetInsertData(), keyFields);
		AddAll(rows, action.GetUpdateData(), keyFields);
		if (action.GetDeleteData() != null)
		{
			foreach (object row in action.GetDeleteData())
			{
				int index = IndexOf(rows, Key(row, keyFields), keyFields);
				if (index >= 0)
					rows.RemoveAt(index);
			}
		}
	}

	static void AddAll(IList rows, IList changes, string[] keyFields)
	{
		if (changes == null)
			return;
		foreach (object row in changes)
		{
			if (row == null)
				continue;
			int index = IndexOf(rows, Key(row, keyFields), keyFields);
			if (index >= 0)
				rows[index] = row;
			else
				rows.Add(row);
		}
	}

	static int IndexOf(IList rows, string key, string[] keyFields)
	{
		for (int i = 0; i < rows.Count; i++)
		{
			if (rows[i] != null && Key(rows[i], keyFields) == key)
				return i;
		}
		return -1;
	}

	static string Key(object row, string[] keyFields)
	{
		if (row == null)
			return string.Empty;
		if (keyFields.Length == 0)
			return row.ToString();
		StringBuilder sb = new StringBuilder();
		foreach (string name in keyFields)
		{
			FieldInfo f = row.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
			object value = f == null ? null : f.GetValue(row);
			sb.Append(value).Append('|');
		}
		return sb.ToString();
	}
	#endregion

	#region Config
	/// <summary>The value under key in the server's config table, or null.</summary>
	public string GetConfigValue(string key)
	{
		ConfigSyncData row = store.config.Find(x => x.key == key);
		return row == null ? null : row.value;
	}
	#endregion

	#region User
	public UserSyncData getUser()
	{
		return store.user.Count > 0 ? store.user[0] : null;
	}

	public UserAccountData GetUserAccount()
	{
		return store.userAccount.Count > 0 ? store.userAccount[0] : null;
	}

	/// <summary>The exp the player needs at level (and what the level brings).</summary>
	public UserLevelSyncData userLevelupPreview(int level)
	{
		return store.userLevel.Find(x => x.level == level);
	}

	public List<TitleData> GetTitleList()
	{
		return new List<TitleData>(store.userTitle);
	}

	public List<TitleData> GetAllTitleList()
	{
		return new List<TitleData>(store.title);
	}

	public TitleData GetTitle(string title)
	{
		return store.title.Find(x => x.title == title);
	}

	public List<BaseData> GetBaseList()
	{
		return new List<BaseData>(store.userBase);
	}

	public List<BaseData> GetAllBaseList()
	{
		return new List<BaseData>(store.@base);
	}

	public BaseData GetBase(string baseName)
	{
		return store.@base.Find(x => x.@base == baseName);
	}

	public bool isItemUsedToday(Stage.RewardType type)
	{
		return numOfItemUsedToday(type) > 0;
	}

	/// <summary>How many of a battle item were used today (server day).</summary>
	public int numOfItemUsedToday(Stage.RewardType type)
	{
		ItemUsedSyncData row = store.itemUsed.Find(x => x.type == type);
		if (row == null)
			return 0;
		DateTime date = row.date.GetConvertFromString();
		return date.Date == TimerController.getInstance().getCurrentTime().Date ? row.count : 0;
	}
	#endregion

	#region Heroes
	/// <summary>The card at a level: the card row closest at or below that level, set to it.</summary>
	public BagHeroes GetCardLevel(int cardID, int level)
	{
		BagHeroes exact = store.card.Find(x => x.cardID == cardID && x.level == level);
		if (exact != null)
			return exact.Clone();
		BagHeroes best = null;
		foreach (BagHeroes row in store.card)
		{
			if (row.cardID != cardID || row.level > level)
				continue;
			if (best == null || row.level > best.level)
				best = row;
		}
		if (best == null)
			return null;
		BagHeroes copy = best.Clone();
		copy.level = Mathf.Clamp(level, 1, Mathf.Max(1, best.maxLevel));
		return copy;
	}

	/// <summary>Every card at level 1 (one row per card).</summary>
	public List<BagHeroes> GetAllCards()
	{
		Dictionary<int, BagHeroes> byCard = new Dictionary<int, BagHeroes>();
		foreach (BagHeroes row in store.card)
		{
			BagHeroes known;
			if (!byCard.TryGetValue(row.cardID, out known) || row.level < known.level)
				byCard[row.cardID] = row;
		}
		return byCard.Values.ToList();
	}

	/// <summary>The user's heroes; withEquipment fills each one's equips from the equipment bag.</summary>
	public List<BagHeroes> getBag(int userID, bool withEquipment)
	{
		List<BagHeroes> result = store.bag.FindAll(x => x.userID == userID || x.userID == 0);
		if (withEquipment)
		{
			foreach (BagHeroes hero in result)
				FillHero(hero);
		}
		return result;
	}

	void FillHero(BagHeroes hero)
	{
		hero.equips = store.equipBag.FindAll(e => e.cards != null && e.cards.Contains(hero.bagID));
		hero.teamIDs = store.team.FindAll(t => t.members.Exists(m => m.bagID == hero.bagID)).Select(t => t.teamId).ToList();
		hero.hasTeam = hero.teamIDs.Count > 0;
	}

	public BagHeroes getBagByID(int bagID)
	{
		BagHeroes hero = store.bag.Find(x => x.bagID == bagID);
		if (hero != null)
			FillHero(hero);
		return hero;
	}

	/// <summary>The heroes that can take a skill-up: those whose skill is below its max.</summary>
	public List<BagHeroes> getBagForHeroSkillUp(int userID)
	{
		return getBag(userID, true).FindAll(x => x.skillLevel < x.maxSkillLevel);
	}

	public int totalNumberOfHeroes(int userID)
	{
		return store.bag.Count(x => x.userID == userID || x.userID == 0);
	}

	/// <summary>The exp a card needs to reach level (by the card's rarity).</summary>
	public int heroExp(int cardID, int level)
	{
		BagHeroes card = GetCardLevel(cardID, 1);
		int rarity = card == null ? 0 : card.rarity;
		HeroExpSyncData row = store.heroExp.Find(x => x.rarity == rarity && x.level == level);
		return row == null ? 0 : row.exp;
	}

	public bool hasEvolution(int bagID)
	{
		BagHeroes hero = store.bag.Find(x => x.bagID == bagID);
		return hero != null && store.evolution.Exists(x => x.cardID == hero.cardID);
	}

	public List<CardEvolutionSyncData> GetAllEvolutions()
	{
		return new List<CardEvolutionSyncData>(store.evolution);
	}

	public List<int> GetUserCardHistory()
	{
		return new List<int>(store.userCardHistory);
	}

	public List<BagHeroes> GetNewHeroesList()
	{
		return store.bag.FindAll(x => x.isNew);
	}

	public int GetNumberOfNewHeroes()
	{
		return store.bag.Count(x => x.isNew);
	}

	public void ClearNumberOfNewHeroes()
	{
		foreach (BagHeroes hero in store.bag)
			hero.isNew = false;
		Save();
	}

	public HeroSkillUpData getHeroSkillUpRate(int bagID)
	{
		HeroSkillUpSyncData row = store.heroSkillUp.Find(x => x.bagID == bagID);
		HeroSkillUpData data = new HeroSkillUpData();
		data.bagID = bagID;
		data.times = row == null ? 0 : row.times;
		return data;
	}

	/// <summary>
	/// The chance (percent) of gaining each number of skill levels: the rarity's base chances,
	/// each raised by step per earlier try, capped at max.
	/// </summary>
	public Dictionary<int, float> getHeroSkillUpTable(int rarity, int max, float step, int times)
	{
		Dictionary<int, float> table = new Dictionary<int, float>();
		foreach (HeroSkillUpRateSyncData row in store.heroSkillUpRate)
		{
			if (row.rarity != rarity)
				continue;
			table[row.levels] = Mathf.Min(max, row.chance + step * times);
		}
		return table;
	}

	public List<BagHeroes> gachaCard(int drawCatID)
	{
		List<BagHeroes> cards = new List<BagHeroes>();
		foreach (GachaCardSyncData row in store.gachaCard.FindAll(x => x.drawCatID == drawCatID))
		{
			BagHeroes card = GetCardLevel(row.cardID, row.level);
			if (card != null)
				cards.Add(card);
		}
		return cards;
	}

	public List<GachaCategory> gachaCat()
	{
		return new List<GachaCategory>(store.gachaCategory);
	}

	public GachaCategory gachaCatById(int drawCatID)
	{
		return store.gachaCategory.Find(x => x.drawCatID == drawCatID);
	}
	#endregion

	#region Skills
	public SkillSyncData getSkillWithLevel(int skillID, int level)
	{
		SkillSyncData exact = store.skill.Find(x => x.skillID == skillID && x.level == level);
		if (exact != null)
			return exact;
		// A level without its own row uses the highest row below it.
		SkillSyncData best = null;
		foreach (SkillSyncData row in store.skill)
		{
			if (row.skillID == skillID && row.level <= level && (best == null || row.level > best.level))
				best = row;
		}
		return best;
	}
	#endregion

	#region Equipment
	public List<EquipBagSyncData> getEquipBag(int userID)
	{
		return store.equipBag.FindAll(x => x.userID == userID || x.userID == 0);
	}

	public List<EquipBagSyncData> GetAllEquipments()
	{
		Dictionary<int, EquipBagSyncData> byID = new Dictionary<int, EquipBagSyncData>();
		foreach (EquipBagSyncData row in store.equipment)
		{
			EquipBagSyncData known;
			if (!byID.TryGetValue(row.equipmentID, out known) || row.level < known.level)
				byID[row.equipmentID] = row;
		}
		return byID.Values.ToList();
	}

	/// <summary>The equipment at a level: its row at that level, or the closest below (else the lowest) set to it.</summary>
	public EquipBagSyncData getEquipLevel(int equipmentID, int level)
	{
		EquipBagSyncData exact = store.equipment.Find(x => x.equipmentID == equipmentID && x.level == level);
		if (exact != null)
			return exact.Clone();
		EquipBagSyncData best = null;
		foreach (EquipBagSyncData row in store.equipment)
		{
			if (row.equipmentID == equipmentID && row.level <= level && (best == null || row.level > best.level))
				best = row;
		}
		// A level below every row (callers pass 0 for "no level") takes the lowest row.
		if (best == null)
			best = store.equipment.Where(x => x.equipmentID == equipmentID).OrderBy(x => x.level).FirstOrDefault();
		if (best == null)
			return null;
		EquipBagSyncData copy = best.Clone();
		copy.level = Mathf.Clamp(level, best.minLevel, Mathf.Max(best.minLevel, best.maxLevel));
		return copy;
	}

	public EquipmentUpgradeSyncData getEquipmentUpgrade(int equipmentID, int level)
	{
		return store.equipmentUpgrade.Find(x => x.equipmentID == equipmentID && x.level == level);
	}

	public List<EquipmentFavouriteSyncData> getEquipmentFavouriteByCardID(int cardID)
	{
		return store.equipmentFavourite.FindAll(x => x.cardID == cardID);
	}

	public List<EquipmentFavouriteSyncData> getEquipmentFavouriteByEquipID(int equipmentID)
	{
		return store.equipmentFavourite.FindAll(x => x.equipmentID == equipmentID);
	}

	public int totalNumberOfEquip(int userID)
	{
		return store.equipBag.Count(x => x.userID == userID || x.userID == 0);
	}

	public List<int> GetUserEquipmentHistory()
	{
		return new List<int>(store.userEquipmentHistory);
	}

	public List<EquipBagSyncData> GetNewEquipsList()
	{
		return store.equipBag.FindAll(x => x.isNew);
	}

	public int GetNumberOfNewEquips()
	{
		return store.equipBag.Count(x => x.isNew);
	}

	public void ClearNumberOfNewEquips()
	{
		foreach (EquipBagSyncData equip in store.equipBag)
			equip.isNew = false;
		Save();
	}

	public List<EquipmentFuseData> GetAllEquipmentFuseData()
	{
		return new List<EquipmentFuseData>(store.equipmentFuse);
	}

	public List<EquipmentFuseItemsData> GetAllEquipmentFuseItemData()
	{
		return new List<EquipmentFuseItemsData>(store.equipmentFuseItems);
	}
	#endregion

	#region Teams
	/// <summary>The player's teams with their member heroes (in member order) filled from the bag.</summary>
	public List<Team> getTeam()
	{
		List<Team> teams = new List<Team>();
		foreach (Team row in store.team.OrderBy(t => t.teamNo))
		{
			Team team = new Team(row.teamId, row.teamNo, row.totalCost, row.members, new List<BagHeroes>());
			foreach (MemberSyncData member in row.members.OrderBy(m => m.order))
			{
				BagHeroes hero = getBagByID(member.bagID);
				if (hero != null)
					team.heroes.Add(hero);
			}
			teams.Add(team);
		}
		return teams;
	}

	/// <summary>The first team the bag hero is a member of, or null.</summary>
	public Team getTeamByBagId(int bagID)
	{
		Team row = store.team.Find(t => t.members.Exists(m => m.bagID == bagID));
		return row == null ? null : getTeam().Find(t => t.teamId == row.teamId);
	}
	#endregion

	#region Friends
	/// <summary>The friends, optionally only those whose name contains nameFilter, ordered by orderBy ("level", "name" or "login").</summary>
	public List<FriendData> friendList(string nameFilter, string orderBy)
	{
		IEnumerable<FriendData> list = store.friend;
		if (!string.IsNullOrEmpty(nameFilter))
			list = list.Where(x => x.name != null && x.name.Contains(nameFilter));
		if (orderBy == "level")
			list = list.OrderByDescending(x => x.level);
		else if (orderBy == "name")
			list = list.OrderBy(x => x.name);
		else if (orderBy == "login")
			list = list.OrderByDescending(x => x.lastLoginDate.GetConvertFromString());
		return list.ToList();
	}

	public List<FriendData> foreignerList()
	{
		return new List<FriendData>(store.foreigner);
	}

	/// <summary>The partners offered for a stage: friends first, then other players.</summary>
	public List<FriendData> partnerList()
	{
		return store.partner.OrderByDescending(x => x.isFriend).ToList();
	}

	/// <summary>Partners beyond the first offer: the other players not already offered.</summary>
	public List<FriendData> morePartnerList()
	{
		return store.foreigner.FindAll(f => !store.partner.Exists(p => p.userID == f.userID));
	}

	public FriendData GetPartner(int userID, int teamID)
	{
		FriendData partner = store.partner.Find(x => x.userID == userID && x.teamID == teamID);
		if (partner == null)
			partner = store.partner.Find(x => x.userID == userID);
		if (partner == null)
			partner = store.friend.Find(x => x.userID == userID);
		return partner;
	}

	public List<FriendRequestData> friendRequestList()
	{
		return new List<FriendRequestData>(store.friendRequest);
	}

	public bool isThisMyFriend(int userID)
	{
		return store.friend.Exists(x => x.userID == userID);
	}

	/// <summary>Whether userID sent the player a friend request.</summary>
	public bool isThisInvitedMe(int userID)
	{
		return store.friendRequest.Exists(x => x.requestUserID == userID);
	}

	/// <summary>Whether the player sent userID a friend request.</summary>
	public bool isMeInviteThis(int userID)
	{
		return store.friendRequest.Exists(x => x.userID == userID);
	}

	public int totalNumberOfFriend(int userID)
	{
		return store.friend.Count(x => x.userID != userID);
	}

	/// <summary>Friend requests sent to the player.</summary>
	public int totalNumberOfRequest()
	{
		UserSyncData user = getUser();
		int me = user == null ? 0 : user.userID;
		return store.friendRequest.Count(x => x.userID == me);
	}

	/// <summary>Buffs userID sent today.</summary>
	public int GetFriendBuffCount(int userID)
	{
		DateTime today = TimerController.getInstance().getCurrentTime().Date;
		return store.friendBuff.Count(x => x.fromUserID == userID && x.date.GetConvertFromString().Date == today);
	}

	/// <summary>Buffs userID received today.</summary>
	public int GetFriendBeBuffCount(int userID)
	{
		DateTime today = TimerController.getInstance().getCurrentTime().Date;
		return store.friendBuff.Count(x => x.userID == userID && x.date.GetConvertFromString().Date == today);
	}

	public List<FacebookInviteData> getFacebookInviteData()
	{
		return new List<FacebookInviteData>(store.facebookInvite);
	}

	public List<MessageData> getMessages()
	{
		return store.message.OrderByDescending(x => x.createDate.GetConvertFromString()).ToList();
	}

	/// <summary>Marks a message read.</summary>
	public void readMessage(int messageID)
	{
		MessageData message = store.message.Find(x => x.messageID == messageID);
		if (message != null && !message.read)
		{
			message.read = true;
			Save();
		}
	}
	#endregion

	#region Missions, gifts, achievements
	public List<MissionData> getMissionList()
	{
		return new List<MissionData>(store.mission);
	}

	public List<MissionHelpData> getFriendMissionList()
	{
		return new List<MissionHelpData>(store.missionHelp);
	}

	public List<GiftData> getGifts()
	{
		return new List<GiftData>(store.gift);
	}

	public List<LoginRewardData> getLoginRewardList()
	{
		return store.userLoginReward.OrderBy(x => x.day).ToList();
	}

	public List<AchievementPopupData> getAchievement(bool completed)
	{
		return store.achievement.FindAll(x => x.completed == completed);
	}

	public List<AchievementPopupData> getAchievementByGroup(UserDefine.AchievementGroup group, bool completed)
	{
		return store.achievement.FindAll(x => x.group == group && x.completed == completed);
	}

	/// <summary>The notices showing now.</summary>
	public List<AnnouncementData> GetAnnoucement()
	{
		DateTime now = TimerController.getInstance().getCurrentTime();
		return store.announcement.FindAll(x =>
			(string.IsNullOrEmpty(x.startDate) || x.startDate.GetConvertFromString() <= now) &&
			(string.IsNullOrEmpty(x.endDate) || x.endDate.GetConvertFromString() > now));
	}

	public List<ExchangeData> GetExchangeList()
	{
		return new List<ExchangeData>(store.exchange);
	}

	public List<MysteryBagData> GetMysteryBagList()
	{
		return new List<MysteryBagData>(store.mysteryBag);
	}

	public List<MysteryBagItemSyncData> GetMysteryBagItemByMysteryBagID(int mysteryBagID)
	{
		return store.mysteryBagItem.FindAll(x => x.mysteryBagID == mysteryBagID);
	}
	#endregion

	#region Worlds and stages
	/// <summary>The world with its chapters.</summary>
	public WorldStaticInfo getWorld(int worldID)
	{
		WorldStaticInfo world = store.world.Find(x => x.worldID == worldID);
		if (world != null)
			world.chapters = store.chapter.FindAll(c => c.worldID == worldID).OrderBy(c => c.chapterNo).ToList();
		return world;
	}

	public List<WorldStaticInfo> getWorldByType(World.WorldType type)
	{
		return store.world.FindAll(x => x.type == type).Select(x => getWorld(x.worldID)).ToList();
	}

	public List<WorldStaticInfo> getAllWorlds()
	{
		return store.world.Select(x => getWorld(x.worldID)).ToList();
	}

	/// <summary>The chapter with its stages: the open ones, or all of them.</summary>
	public ChapterStaticInfo getChapter(int chapterID, bool all)
	{
		ChapterStaticInfo chapter = store.chapter.Find(x => x.chapterID == chapterID);
		if (chapter != null)
		{
			chapter.stage = store.stage.FindAll(s => s.chapterID == chapterID && (all || s.status != Stage.StageStatus.CLOSE))
				.OrderBy(s => s.stageID).ToList();
		}
		return chapter;
	}

	public List<ChapterStaticInfo> getAllChapters()
	{
		return new List<ChapterStaticInfo>(store.chapter);
	}

	public List<StageStaticInfo> getAllStages()
	{
		return new List<StageStaticInfo>(store.stage);
	}

	public List<StageStaticInfo> getStageByType(Stage.StageType type)
	{
		return store.stage.FindAll(x => x.type == type);
	}

	public List<StageObjectiveSyncData> getStageObjective(int stageID)
	{
		return store.stageObjective.FindAll(x => x.stageID == stageID);
	}

	public List<StageMonsterDisplayData> getStageMonsterDisplay(int stageID)
	{
		return store.stageMonsterDisplay.FindAll(x => x.stageID == stageID);
	}

	public List<StageDropSyncData> getStageDrops(int stageID)
	{
		return store.stageDrop.FindAll(x => x.stageID == stageID);
	}

	public List<StageRestrictSyncData> getStageRestrictions(int stageID)
	{
		return store.stageRestrict.FindAll(x => x.stageID == stageID);
	}

	public List<StageMissionSyncData> GetAllStageMissions()
	{
		return new List<StageMissionSyncData>(store.stageMission);
	}

	public List<StageRankData> GetStageRanks()
	{
		return new List<StageRankData>(store.stageRank);
	}

	public List<StageRankScoreData> GetStageRankScores()
	{
		return new List<StageRankScoreData>(store.stageRankScore);
	}

	public List<StageRankRewardData> GetStageRankReward()
	{
		return new List<StageRankRewardData>(store.stageRankReward);
	}

	public List<UserStageRankSyncData> GetUserStageRank()
	{
		return new List<UserStageRankSyncData>(store.userStageRank);
	}

	public List<UserStageRankRewardSyncData> GetUserStageRankReward()
	{
		return new List<UserStageRankRewardSyncData>(store.userStageRankReward);
	}

	/// <summary>The tutorial lessons; withGroupOrder sorts them by their group's order.</summary>
	public List<TutorialData> GetTutorialData(bool withGroupOrder)
	{
		List<TutorialData> list = new List<TutorialData>(store.tutorial);
		if (withGroupOrder)
		{
			list = list.OrderBy(t =>
			{
				TutorialGroupData group = store.tutorialGroup.Find(g => g.gid == t.gid);
				return group == null ? int.MaxValue : group.order;
			}).ThenBy(t => t.id).ToList();
		}
		return list;
	}

	public List<TutorialGroupData> GetTutorialGroupData()
	{
		return store.tutorialGroup.OrderBy(g => g.order).ToList();
	}
	#endregion

	#region Rewards, shops, explorers, IAP
	/// <summary>A reward row as a JSON object (field name to value), or null.</summary>
	public Dictionary<string, object> getReward(int rewardID)
	{
		RewardSyncData row = getRewardSyncData(rewardID);
		return row == null ? null : MiniJSON.Json.Deserialize(JsonUtility.ToJson(row)) as Dictionary<string, object>;
	}

	public RewardSyncData getRewardSyncData(int rewardID)
	{
		return store.reward.Find(x => x.rewardID == rewardID);
	}

	public List<RewardSyncData> getRewards()
	{
		return new List<RewardSyncData>(store.reward);
	}

	public List<ShopData> getShops()
	{
		return new List<ShopData>(store.shop);
	}

	public ShopData getShopByID(int shopID)
	{
		return store.shop.Find(x => x.shopID == shopID);
	}

	public List<ShopItemData> getShopItems()
	{
		return new List<ShopItemData>(store.shopItem);
	}

	public List<ChapterExplorerStaticInfo> getExplorers()
	{
		return new List<ChapterExplorerStaticInfo>(store.userExplorer);
	}

	public List<ChapterExplorerItemStaticInfo> getExplorerItems()
	{
		return new List<ChapterExplorerItemStaticInfo>(store.explorerItem);
	}

	/// <summary>The expeditions running now.</summary>
	public List<ChapterExplorerStaticInfo> GetActiveExplorer()
	{
		return store.userExplorer.FindAll(x => x.active);
	}

	/// <summary>Whether an expedition can be started for free now.</summary>
	public bool isFreeExplorer()
	{
		return store.userExplorer.Exists(x => x.free && !x.active);
	}

	public List<IAPDataContent> getIAPList()
	{
		return new List<IAPDataContent>(store.iap);
	}

	public List<IapRewardSyncData> GetIAPRewardList()
	{
		return new List<IapRewardSyncData>(store.iapReward);
	}

	public List<IapRecordData> IAPPurchaseHistory()
	{
		return new List<IapRecordData>(store.iapRecord);
	}

	/// <summary>The first-purchase bonus, while the player has not bought anything yet.</summary>
	public IAPBonusDataContent FirstIAPBonus()
	{
		if (store.iapRecord.Count > 0)
			return null;
		return store.iapBonus.Find(x => x.type == 0);
	}

	/// <summary>The period bonuses running now.</summary>
	public List<IAPBonusDataContent> PeriodIAPBonus()
	{
		DateTime now = TimerController.getInstance().getCurrentTime();
		return store.iapBonus.FindAll(x => x.type == 1 &&
			x.startDate.GetConvertFromString() <= now && x.endDate.GetConvertFromString() > now);
	}
	#endregion

	#region DLC
	public List<ResourceContentData> getAllDLContent()
	{
		return new List<ResourceContentData>(store.resource);
	}

	public List<ResourceContentData> getDLContentByPack(int packID)
	{
		return store.resource.FindAll(x => x.packID == packID);
	}

	public ResourceContentData getDLContentByFile(string file)
	{
		return store.resource.Find(x => x.file == file);
	}

	/// <summary>The files of the language pack of language.</summary>
	public List<ResourceContentData> GetDLCPack(string language)
	{
		return store.resource.FindAll(x => x.language == language);
	}

	List<DlcSyncData> DlcIndex()
	{
		// The index file is also written by the streaming-asset copy (PreDownload): it is read
		// again whenever the file changed.
		DateTime fileTime = File.Exists(DlcIndexPath) ? File.GetLastWriteTimeUtc(DlcIndexPath) : DateTime.MinValue;
		if (dlcIndex != null && fileTime == dlcIndexTime)
			return dlcIndex;
		dlcIndexTime = fileTime;
		dlcIndex = new List<DlcSyncData>();
		try
		{
			if (File.Exists(DlcIndexPath))
			{
				DlcSyncList list = JsonUtility.FromJson<DlcSyncList>(File.ReadAllText(DlcIndexPath));
				if (list != null && list.syncList != null)
					dlcIndex.AddRange(list.syncList.Where(x => x != null));
			}
		}
		catch (Exception e)
		{
			Debug.LogWarning("The download index could not be read: " + e.Message);
		}
		return dlcIndex;
	}

	void SaveDlcIndex()
	{
		DlcSyncList list = new DlcSyncList();
		list.syncList = DlcIndex().ToArray();
		Directory.CreateDirectory(Path.GetDirectoryName(DlcIndexPath));
		File.WriteAllText(DlcIndexPath, JsonUtility.ToJson(list));
		dlcIndexTime = File.GetLastWriteTimeUtc(DlcIndexPath);
	}

	public List<DlcSyncData> GetAllDLC()
	{
		return new List<DlcSyncData>(DlcIndex());
	}

	/// <summary>The stored file of path, if it is at least version.</summary>
	public DlcSyncData GetDLC(string path, int version)
	{
		return DlcIndex().Find(x => x.file == path && x.version >= version);
	}

	/// <summary>Records that path (version) is stored in filePath (its md5 name).</summary>
	public void SaveDLC(string path, int version, string filePath, AssetBundleController.AssetType type)
	{
		List<DlcSyncData> index = DlcIndex();
		index.RemoveAll(x => x.file == path);
		DlcSyncData data = new DlcSyncData();
		data.file = path;
		data.version = version;
		data.filePath = filePath;
		data.type = type;
		index.Add(data);
		SaveDlcIndex();
	}

	/// <summary>Forgets path and deletes its stored file.</summary>
	public void DeleteDLC(string path)
	{
		List<DlcSyncData> index = DlcIndex();
		foreach (DlcSyncData data in index.FindAll(x => x.file == path))
		{
			string full = Path.Combine(Application.persistentDataPath, data.filePath ?? string.Empty);
			if (!string.IsNullOrEmpty(data.filePath) && File.Exists(full))
				File.Delete(full);
		}
		index.RemoveAll(x => x.file == path);
		SaveDlcIndex();
	}

	/// <summary>
	/// Deletes stored files the game no longer lists (not in the resource table, or an older
	/// version than listed); bundled copies (version 0) stay.
	/// </summary>
	public void ClearUnusedDLC()
	{
		foreach (DlcSyncData data in DlcIndex().ToList())
		{
			if (data.version == 0)
				continue;
			ResourceContentData content = getDLContentByFile(data.file);
			if (content == null || content.version > data.version)
				DeleteDLC(data.file);
		}
		PlayerPrefs.SetString("clientVersionClearDLC", ServerConnection.bundleVersion);
		PlayerPrefs.Save();
	}
	#endregion
}
