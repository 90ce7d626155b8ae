using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using SCServer;

/// <summary>
/// Core of the connection: the singleton, the session state (user, secret, authorization, token),
/// the settings (server address, cipher key), registration and the logins that the other pieces
/// hand their replies to, the player info and the shop and stage getters.
/// </summary>
public partial class ServerConnection : MonoBehaviour
{
	/// <summary>The version of this client build, as the server and the streaming assets know it.</summary>
	public static string bundleVersion = "1.0.0";

	static ServerConnection mInstance;

	protected int mUserId;
	protected string mUsername = string.Empty;
	protected string mSecret = string.Empty;
	protected string mAuth = string.Empty;
	protected string mToken = string.Empty;
	protected DateTime mExpireDate = DateTime.MinValue;
	protected string mVersion = string.Empty;
	protected string mDbVersion = string.Empty;
	protected string mClientVersion = bundleVersion;
	protected string mCurrentServer = string.Empty;
	protected ServerRequest mRequest;
	// The request held back until a renewed token is in place (see RequestAfterToken).
	protected ServerNextRequest mNextRequest;
	protected bool mDoAnnoucement;
	protected ServerStatus mServerStatus;
	protected List<string> mLanguageList = new List<string>();
	public bool isCheating;

	// Hero skill-up tuning, from the server's config table.
	protected int mHeroSkillUpChanceMax { get { return Game.GetConfigValue<int>("heroSkillUpChanceMax", 100); } }
	protected float mHeroSkillChanceStep { get { return Game.GetConfigValue<float>("heroSkillUpChanceStep", 10f); } }
	protected int mHeroSkillUpCost { get { return Game.GetConfigValue<int>("heroSkillUpCost", 1000); } }
	protected float mHeroSkillUpCostRate { get { return Game.GetConfigValue<float>("heroSkillUpCostRate", 0.5f); } }

	/// <summary>Seconds to recover one stamina point.</summary>
	public int energyRecoverPeriod { get { return Game.GetConfigValue<int>("energyRecoverPeriod", 300); } }

	/// <summary>Whether redeem codes are accepted now.</summary>
	public bool redeemActive { get { return Game.GetConfigValue<bool>("redeemActive", false); } }

	public string token { get { return mToken; } }
	public string username { get { return mUsername; } }
	public string secret { get { return mSecret; } }

	/// <summary>The address downloads are fetched from: the server base plus the download path.</summary>
	public string resourcePath { get { return mCurrentServer + ServerPath.DOWNLOAD; } }

	public static ServerConnection GetInstance()
	{
		if (mInstance == null)
		{
			GameObject go = new GameObject("ServerConnection");
			mInstance = go.AddComponent<ServerConnection>();
		}
		return mInstance;
	}

	void Awake()
	{
		if (mInstance != null && mInstance != this)
		{
			Destroy(gameObject);
			return;
		}
		mInstance = this;
		DontDestroyOnLoad(gameObject);
		if (mCurrentServer == string.Empty)
			SetupConfig();
	}

	/// <summary>
	/// Reads the settings and the stored credentials: the server address (setting
	/// GAME_SERVER_URL), the user id, name and secret and the data versions kept in PlayerPrefs,
	/// and the language list of the config table.
	/// </summary>
	public virtual void SetupConfig()
	{
		string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (string.IsNullOrEmpty(url))
			url = "http://127.0.0.1:8080/";
		if (!url.EndsWith("/"))
			url += "/";
		SetURL(url);

		mUserId = PlayerPrefs.GetInt(ServerPrefsName.USERID, 0);
		mUsername = PlayerPrefs.GetString(ServerPrefsName.USERNAME, string.Empty);
		mSecret = PlayerPrefs.GetString(ServerPrefsName.SECRET, string.Empty);
		mVersion = PlayerPrefs.GetString("Version", string.Empty);
		mDbVersion = PlayerPrefs.GetString("DbVersion", string.Empty);
		mClientVersion = bundleVersion;

		mLanguageList = new List<string>();
		string languages = Game.GetConfigValue<string>("languages", string.Empty);
		foreach (string lang in languages.Split(','))
		{
			if (lang.Trim() != string.Empty)
				mLanguageList.Add(lang.Trim());
		}
		if (mLanguageList.Count == 0)
			mLanguageList.Add(GlobalData.GetInstance().gameSetting.currentLanguage);
	}

	/// <summary>Records whether the server was reached (by a status-checking request).</summary>
	public void SetServerStatus(ServerStatus status)
	{
		mServerStatus = status;
	}

	/// <summary>Keeps the data versions the local DB now holds (sent with token requests).</summary>
	public void SetDataVersion(string version, string dbVersion)
	{
		if (!string.IsNullOrEmpty(version))
		{
			mVersion = version;
			PlayerPrefs.SetString("Version", version);
		}
		if (!string.IsNullOrEmpty(dbVersion))
		{
			mDbVersion = dbVersion;
			PlayerPrefs.SetString("DbVersion", dbVersion);
		}
		PlayerPrefs.Save();
	}

	/// <summary>The cipher key of the protocol, from the setting GAME_CIPHER_KEY.</summary>
	public string GetKey()
	{
		return Crypto.SettingKey();
	}

	/// <summary>A user id and secret are stored: the device has an account.</summary>
	public bool isRegister()
	{
		return mUserId > 0 && !string.IsNullOrEmpty(mSecret);
	}

	/// <summary>A token is held and has not expired.</summary>
	public bool isLogin()
	{
		return !string.IsNullOrEmpty(mToken) && (mExpireDate == DateTime.MinValue || mExpireDate > TimerController.getInstance().getCurrentTime());
	}

	/// <summary>Whether requests may go out now; otherwise they wait for a renewed token.</summary>
	public bool PassedLogin()
	{
		return isLogin();
	}

	#region Register and login
	/// <summary>Creates an account under name. RegisterHandler stores the id and secret and logs in.</summary>
	public virtual void MemberRegister(string name)
	{
		UIController.getInstance().showLoading();
		RemoveToken();
		mUsername = name;
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["action"] = ServerRequestType.REGISTER;
		param["name"] = name;
		param["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName + ")";
		ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(RegisterHandler), "Register");
		SendRequest(ServerPath.REGISTER, param, req, true, true);
	}

	/// <summary>Logs in with a linked email and password.</summary>
	public virtual void LoginByEmail(string email, string password)
	{
		UIController.getInstance().showLoading();
		RemoveToken();
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["action"] = ServerRequestType.LOGIN;
		param["email"] = email;
		param["password"] = password;
		param["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName + ")";
		ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(LoginByEmailHandler), "LoginByEmail");
		SendRequest(ServerPath.AUTH, param, req, true, true);
	}

	/// <summary>Logs in with a Facebook access token.</summary>
	public virtual void LoginByFB(string accessToken)
	{
		UIController.getInstance().showLoading();
		RemoveToken();
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["action"] = ServerRequestType.FB_LOGIN;
		param["accessToken"] = accessToken;
		param["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName + ")";
		ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(LoginByFBHandler), "LoginByFB");
		SendRequest(ServerPath.AUTH, param, req, true, true);
	}

	/// <summary>The OAuth page of the Google login, from the config table.</summary>
	public string GetGoogleLoginURL()
	{
		return Game.GetConfigValue<string>("googleLoginURL", mCurrentServer + "oauth/google");
	}

	/// <summary>The OAuth page of the Sina login, from the config table.</summary>
	public string GetSinaLoginURL()
	{
		return Game.GetConfigValue<string>("sinaLoginURL", mCurrentServer + "oauth/sina");
	}

	/// <summary>Forgets the account on this device: stored credentials, session and local data.</summary>
	public virtual void ClearUserRecord()
	{
		PlayerPrefs.DeleteKey(ServerPrefsName.USERID);
		PlayerPrefs.DeleteKey(ServerPrefsName.USERNAME);
		PlayerPrefs.DeleteKey(ServerPrefsName.SECRET);
		PlayerPrefs.DeleteKey("Version");
		PlayerPrefs.DeleteKey("DbVersion");
		PlayerPrefs.Save();
		mUserId = 0;
		mUsername = string.Empty;
		mSecret = string.Empty;
		mAuth = string.Empty;
		mVersion = string.Empty;
		mDbVersion = string.Empty;
		mExpireDate = DateTime.MinValue;
		RemoveToken();
		ResetRequest();
		DB.GetInstance().ClearAll();
	}
	#endregion

	#region Player
	/// <summary>Fills GlobalData's player profile from the user row of the local DB; the stamina-full reminder follows it.</summary>
	public virtual void LoadPlayerInfo()
	{
		UserSyncData user = DB.GetInstance().getUser();
		PlayerProfile profile = GlobalData.GetInstance().playerProfile;
		if (user == null)
			return;
		profile.Load(user);
		// Exp to the next level and the stamina cap come from the level table when the user row
		// leaves them out.
		UserLevelSyncData next = DB.GetInstance().userLevelupPreview(user.level + 1);
		if (profile.nextExp <= 0 && next != null)
			profile.nextExp = next.requireExp;
		UserLevelSyncData current = DB.GetInstance().userLevelupPreview(user.level);
		if (profile.maxStamina <= 0 && current != null)
			profile.maxStamina = current.maxAp;
		mUsername = user.name;
		ResetAPNotification();
	}
	#endregion

	#region Shop
	/// <summary>Buys one shop item; payType selects the way it is paid (0: its listed currency).</summary>
	public virtual void BuyShopItem(int shopID, int shopItemID, int payType)
	{
		UIController.getInstance().showLoading();
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["action"] = ServerRequestType.BUY;
		param["shopID"] = shopID;
		param["shopItemID"] = shopItemID;
		param["payType"] = payType;
		ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(BuyShopItemHandler), "request");
		SendRequest(ServerPath.SHOP, param, req, false, false);
	}

	protected virtual void BuyShopItemHandler(ServerRequest request)
	{
		ShopReplyHandler(request, ServerEvent.SHOP_BUY);
	}

	/// <summary>Syncs the shops and their items; the reply's sync data lands in the DB.</summary>
	public virtual void GetShops()
	{
		UIController.getInstance().showLoading();
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["action"] = ServerRequestType.TEAM_LIST;
		ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(GetShopsHandler), "request");
		SendRequest(ServerPath.SHOP, param, req, false, false);
	}

	protected virtual void GetShopsHandler(ServerRequest request)
	{
		ShopReplyHandler(request, ServerEvent.SYNC_SHOP);
	}

	void ShopReplyHandler(ServerRequest request, string type)
	{
		ServerReturnData jsonObj = request.jsonObj;
		if (jsonObj == null)
		{
			ServerEvent s1 = new ServerEvent(type, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(1005);
			EventManager.GetInstance().dispatchEvent(s1);
			return;
		}
		if (jsonObj.error != null && jsonObj.error.code != 0)
		{
			ServerEvent s1 = new ServerEvent(type, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(jsonObj.error.code);
			s1.error.message = jsonObj.error.message;
			EventManager.GetInstance().dispatchEvent(s1);
			return;
		}
		if (jsonObj.result != null)
		{
			ServerEvent s = new ServerEvent(type, ServerEvent.ServerResultCode.SUCCESS);
			s.arguments["result"] = jsonObj.result;
			DestroyRequest(request);
			EventManager.GetInstance().dispatchEvent(s);
		}
		else
		{
			ServerEvent s1 = new ServerEvent(type, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(1002);
			EventManager.GetInstance().dispatchEvent(s1);
		}
	}

	public virtual List<ShopData> GetAllShops()
	{
		return DB.GetInstance().getShops();
	}

	public virtual List<ShopItemData> GetShopItems()
	{
		return DB.GetInstance().getShopItems();
	}
	#endregion

	#region Static data
	public virtual WorldStaticInfo GetWorld(int worldID)
	{
		return DB.GetInstance().getWorld(worldID);
	}

	/// <summary>The chapter with its stages (only the open ones unless all is true).</summary>
	public virtual ChapterStaticInfo GetChapterStages(int chapterID, bool all)
	{
		return DB.GetInstance().getChapter(chapterID, all);
	}

	public virtual List<StageDropSyncData> GetDropItemlistByStage(int stageID)
	{
		return DB.GetInstance().getStageDrops(stageID);
	}

	public virtual List<StageRestrictSyncData> GetStageRestrictions(int stageID)
	{
		return DB.GetInstance().getStageRestrictions(stageID);
	}

	public virtual RewardSyncData GetRewardSyncData(int rewardID)
	{
		return DB.GetInstance().getRewardSyncData(rewardID);
	}

	public virtual List<RewardSyncData> GetAllRewards()
	{
		return DB.GetInstance().getRewards();
	}

	public virtual List<ChapterExplorerStaticInfo> GetAllExplorers()
	{
		return DB.GetInstance().getExplorers();
	}

	public virtual List<ChapterExplorerItemStaticInfo> GetAllExplorerItems()
	{
		return DB.GetInstance().getExplorerItems();
	}

	public virtual List<IAPDataContent> GetLocalIAPList()
	{
		return DB.GetInstance().getIAPList();
	}

	/// <summary>
	/// The cooldown (turns) of each hero's super skill, by index; -1 entries (no hero) and
	/// unknown skills give 0.
	/// </summary>
	public virtual List<int> GetSkillCd(List<int> skillIDs, List<int> skillLevels)
	{
		List<int> result = new List<int>();
		for (int i = 0; i < skillIDs.Count; i++)
		{
			int level = i < skillLevels.Count ? skillLevels[i] : 1;
			SkillSyncData skill = skillIDs[i] < 0 ? null : DB.GetInstance().getSkillWithLevel(skillIDs[i], level);
			result.Add(skill == null ? 0 : skill.cd);
		}
		return result;
	}
	#endregion

	#region Stage
	/// <summary>
	/// Starts a stage on the server. The reply's result holds the stage data in the shape
	/// StageDataLoader.Parse reads; START_GAME reports the outcome.
	/// </summary>
	public virtual void LoadStage(int worldID, int stageID, ObscuredInt teamID, ObscuredInt partnerUserID, ObscuredInt partnerTeamID)
	{
		UIController.getInstance().showLoading();
		Dictionary<string, object> param = new Dictionary<string, object>();
		param["action"] = ServerRequestType.STAGE_START;
		param["worldID"] = worldID;
		param["stageID"] = stageID;
		param["teamID"] = (int)teamID;
		param["friendUserID"] = (int)partnerUserID;
		param["friendTeamID"] = (int)partnerTeamID;
		ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(LoadStageHandler), "request");
		SendRequest(ServerPath.BATTLE, param, req, false, false);
	}

	protected virtual void LoadStageHandler(ServerRequest request)
	{
		ServerReturnData jsonObj = request.jsonObj;
		if (jsonObj == null)
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.START_GAME, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(1005);
			EventManager.GetInstance().dispatchEvent(s1);
			return;
		}
		if (jsonObj.error != null && jsonObj.error.code != 0)
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.START_GAME, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(jsonObj.error.code);
			s1.error.message = jsonObj.error.message;
			EventManager.GetInstance().dispatchEvent(s1);
			return;
		}
		Dictionary<string, object> raw = MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
		Dictionary<string, object> stageData = raw != null && raw.ContainsKey("result") ? raw["result"] as Dictionary<string, object> : null;
		if (stageData == null || !stageData.ContainsKey("stage"))
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.START_GAME, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(1002);
			EventManager.GetInstance().dispatchEvent(s1);
			return;
		}
		// A new stage starts: a battle saved of another one is not resumed into it.
		LevelSerializer.RemoveBattleData();
		StageDataLoader.GetInstance().Parse(stageData);
		DestroyRequest(request);
		EventManager.GetInstance().dispatchEvent(new ServerEvent(ServerEvent.START_GAME, ServerEvent.ServerResultCode.SUCCESS));
	}
	#endregion
}
