using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// State shared across scenes: where the player is (world, chapter, stage, team, partner), what
/// a login or battle brought, the parameter handed to the next scene, the player profile and the
/// game settings (kept in PlayerPrefs).
/// </summary>
public class GlobalData
{
	/// <summary>The player's settings of the game, saved on the device.</summary>
	[Serializable]
	public class GameSetting
	{
		public string currentLanguage = "en";
		public ObscuredInt lastTeam;
		public ObscuredBool specialEffects = true;
		public bool isForceFlick;
		public bool bgm = true;
		public bool se = true;
	}

	[Serializable]
	class StoredSetting
	{
		public string currentLanguage = "en";
		public int lastTeam;
		public bool specialEffects = true;
		public bool isForceFlick;
		public bool bgm = true;
		public bool se = true;
	}

	const string SETTING_KEY = "GameSetting";

	static GlobalData instance;

	public ObscuredInt currentWorld;
	public ObscuredInt currentChapter;
	public ObscuredInt currentHardChapter;
	public ObscuredBool currentIsHard;
	public ObscuredInt currentStage;
	public ObscuredInt currentTeamId;
	public ObscuredInt partnerUserId;
	public ObscuredInt partnerTeamId;
	public ObscuredInt readingStoryChapter;
	public ObscuredString stageTitle = string.Empty;

	// What the last login brought.
	public ResourceData loginDLC;
	public List<int> loginHelpedUsers = new List<int>();
	public int loginPalPoint;
	public bool hasPal;

	// Friend buffs sent and received today.
	public int totalBuffed;
	public int totalBeBuffed;

	public DateTime dailyGiftDate;
	public DateTime giftDate;
	public DateTime specialShop;

	// The battle just played and its result.
	public bool finishedMatch;
	public MatchResultServerData matchResultServerData;
	public ServerReturnResultData hunterMatchResultData;

	/// <summary>The parameter the next scene reads (SwitchSceneParam, StorySceneParam ...).</summary>
	public object paramToNextScene;

	public PlayerProfile playerProfile = new PlayerProfile();
	public GameSetting gameSetting = new GameSetting();

	public static GlobalData GetInstance()
	{
		if (instance == null)
		{
			instance = new GlobalData();
			instance.LoadGameSetting();
		}
		return instance;
	}

	void LoadGameSetting()
	{
		// The team last chosen in a team carousel is kept under its own key.
		int lastTeamNo;
		if (int.TryParse(PlayerPrefs.GetString("lastTeamNo", string.Empty), out lastTeamNo))
			gameSetting.lastTeam = lastTeamNo;
		string raw = PlayerPrefs.GetString(SETTING_KEY, string.Empty);
		if (string.IsNullOrEmpty(raw))
			return;
		StoredSetting stored = JsonUtility.FromJson<StoredSetting>(raw);
		if (stored == null)
			return;
		gameSetting.currentLanguage = string.IsNullOrEmpty(stored.currentLanguage) ? "en" : stored.currentLanguage;
		if (!PlayerPrefs.HasKey("lastTeamNo"))
			gameSetting.lastTeam = stored.lastTeam;
		gameSetting.specialEffects = stored.specialEffects;
		gameSetting.isForceFlick = stored.isForceFlick;
		gameSetting.bgm = stored.bgm;
		gameSetting.se = stored.se;
	}

	/// <summary>Writes the game settings to PlayerPrefs.</summary>
	public void SaveGameSetting()
	{
		StoredSetting stored = new StoredSetting();
		stored.currentLanguage = gameSetting.currentLanguage;
		stored.lastTeam = gameSetting.lastTeam;
		stored.specialEffects = gameSetting.specialEffects;
		stored.isForceFlick = gameSetting.isForceFlick;
		stored.bgm = gameSetting.bgm;
		stored.se = gameSetting.se;
		PlayerPrefs.SetString(SETTING_KEY, JsonUtility.ToJson(stored));
		PlayerPrefs.Save();
	}

	/// <summary>Saves what is kept on the device (the settings).</summary>
	public void Save()
	{
		SaveGameSetting();
	}

	/// <summary>Keeps one value on the device under key (PlayerPrefs), written at once.</summary>
	public void Save(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.Save();
	}
}
