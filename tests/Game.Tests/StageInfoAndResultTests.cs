extern alias GameServerStandIn;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using GS = GameServerStandIn::GameServer;

// Through the game-server stand-in (in process, on a free port): a player logged in
// with stored credentials (full sync into the local DB), the main scene as the host builds it, the
// stage info popup opened as the world map would, its battle-start checks, the stage start; then
// the main scene after a match showing the battle result (submit, popups, then home or story).
public class StageInfoAndResultTests : IDisposable
{
	public class EventProbe : MonoBehaviour
	{
		public List<ServerEvent> events = new List<ServerEvent>();

		void OnServerEvent(ServerEvent e)
		{
			events.Add(e);
		}
	}

	readonly string dataPath = Path.Combine(Path.GetTempPath(), "j10-" + Guid.NewGuid().ToString("N"));
	readonly GS.UserState user;
	// What the loading scene was asked to go on to (the battle or the story scene).
	string nextScene;
	SwitchSceneParam nextSceneParam;

	public StageInfoAndResultTests()
	{
		TestWorld.Reset();
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
		TestWorld.UseServerStandIn();
		lock (GS.Store.Lock)
			user = GS.NewUser.Create("Tester", "test");
		PlayerPrefs.SetInt("UserId", user.userID);
		PlayerPrefs.SetString("Secret", user.secret);
		PlayerPrefs.Save();
		GlobalData.GetInstance().finishedMatch = false;
		GlobalData.GetInstance().hunterMatchResultData = null;
		SceneManager.Register(ScreenId.LOADING_SCREEN, () =>
		{
			nextSceneParam = (SwitchSceneParam)GlobalData.GetInstance().paramToNextScene;
			nextScene = nextSceneParam.nextScene;
		});
	}

	public void Dispose()
	{
		StageDataLoader.DestroyMe();
		TestWorld.Quit();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		try { Directory.Delete(dataPath, true); } catch (Exception) { }
	}

	static void Pump(Func<bool> done, string what)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 15, "timed out waiting for " + what);
			EngineLoop.Step();
			Thread.Sleep(1);
		}
	}

	// The server's state changed (as by play elsewhere); a login with the stored credentials brings
	// it to the device as the full sync.
	void Login(Action<GS.UserState> change = null)
	{
		if (change != null)
			lock (GS.Store.Lock)
				change(user);
		GameObject probe = new GameObject("loginProbe");
		List<ServerEvent> events = probe.AddComponent<EventProbe>().events;
		EventManager.GetInstance().addEventListener(ServerEvent.LOGIN, probe, "OnServerEvent");
		ServerConnection.GetInstance().MemberLogin();
		Pump(() => events.Count > 0, "login");
		EventManager.GetInstance().removeEventListener(ServerEvent.LOGIN, probe);
		UnityEngine.Object.Destroy(probe);
		Assert.Equal(ServerEvent.ServerResultCode.SUCCESS, events[0].result);
	}

	static void OpenMainScene()
	{
		SceneManager.LoadScene(ScreenId.MAIN_SCREEN);
		Pump(() => Game.mainUIController.currentPage == MainUIController.MainUIPage.MAIN && !Game.mainUIController.fading, "home page");
	}

	static MainUIPopUp Shown<T>() where T : MainUIPopUp
	{
		Pump(() => MainUIPopUpController.currentPopup is T && !MainUIPopUpController.currentPopup.isBusy, typeof(T).Name);
		return MainUIPopUpController.currentPopup;
	}

	static string Message()
	{
		return ((MainUIGeneralPopup)Shown<MainUIGeneralPopup>()).message_Label.text;
	}

	// Taps the button of the shown popup that carries this text key.
	static void Press(string key)
	{
		MainUIGeneralPopup_ButtonControl control = MainUIPopUpController.currentPopup.GetComponentInChildren<MainUIGeneralPopup_ButtonControl>();
		Button button = control.button01_Label.text == Translate.T(key) ? control.button01 : control.button02;
		Assert.True(button.gameObject.activeSelf && (button == control.button01 || control.button02_Label.text == Translate.T(key)), "no button " + key);
		button.onClick.Invoke();
	}

	// The chapter selection page of the stage's world (the home page's adventure button opens it)
	// and a tap on the stage: the stage info popup, with the team used last.
	static UIStageInfo_PopUp OpenStageInfo(int stageID = 1)
	{
		UIStageData stage = UIStageData.Get(stageID);
		Game.mainUIController.PageShow(MainUIController.MainUIPage.CHAPTER_SELECTION, true, stage.worldData);
		Pump(() => Game.mainUIController.currentCanvas is UIChapterSelection_MainUICanvas && !Game.mainUIController.fading, "chapter selection");
		Game.mainUIController.currentCanvas.GetComponentsInChildren<UIHome_Button>().Single(x => x.title_Label.text == stage.stageName).button.onClick.Invoke();
		return (UIStageInfo_PopUp)Shown<UIStageInfo_PopUp>();
	}

	void StartStageOne()
	{
		StartStage(1);
	}

	void StartStage(int stageID)
	{
		OpenMainScene();
		OpenStageInfo(stageID);
		Press("BATTLE_START");
		Pump(() => nextScene != null, "the stage start");
	}

	// The battle won with three stars, as TempSceneController.submitToServer leaves it, and the main
	// scene loaded after it. Each result popup: the first tap skips its animation, the second closes
	// it; each popup after them is closed with its back button. Gives the popups seen.
	List<string> WinAndSkipThroughTheResult(Func<bool> done)
	{
		GameData gd = StageDataLoader.GetInstance().GetGameData();
		MatchResultServerData result = new MatchResultServerData();
		result.stageID = gd.stageInfo.stageID;
		result.worldID = gd.stageInfo.worldID;
		result.userStageID = gd.stageInfo.userStageID;
		result.teamID = (int)GlobalData.GetInstance().currentTeamId;
		result.isWin = true;
		result.rating = 3;
		GlobalData.GetInstance().matchResultServerData = result;
		GlobalData.GetInstance().finishedMatch = true;
		nextScene = null;
		SceneManager.LoadScene(ScreenId.MAIN_SCREEN);
		return SkipThroughTheResult(done);
	}

	// The result popups skipped and closed until done; gives the popups seen.
	static List<string> SkipThroughTheResult(Func<bool> done)
	{
		List<string> shown = new List<string>();
		Stopwatch clock = Stopwatch.StartNew();
		while (!done())
		{
			Assert.True(clock.Elapsed.TotalSeconds < 15, "the result flow stopped after " + string.Join(", ", shown));
			EngineLoop.Step();
			UIBattleResult_Popup resultPopup = UnityEngine.Object.FindObjectOfType<UIBattleResult_Popup>();
			MainUIPopUp popup = MainUIPopUpController.currentPopup;
			if (resultPopup != null && !resultPopup.isClosing)
			{
				if (resultPopup.isPlaying)
					shown.Add(resultPopup.GetType().Name);
				resultPopup.skip_Button.onClick.Invoke();
			}
			else if (popup != null && !popup.isBusy)
			{
				shown.Add(popup.GetType().Name);
				popup.OnClicked_BackButton();
			}
		}
		return shown;
	}

	static Dictionary<string, object> Row(GS.UserState u, string table, string key, int value)
	{
		return u.Find(table, key, value);
	}

	// The data set's stage 4 wants team heroes of level 2 and a player of level 3, and has one play (a
	// stage ticket pays for another); the player's heroes (level 1), level and plays change as by play.
	static void Levels(GS.UserState u, int heroLevel, int userLevel)
	{
		foreach (Dictionary<string, object> hero in u.Table("bag"))
			hero["level"] = heroLevel;
		u.Row["level"] = userLevel;
	}

	[Fact]
	public void BattleStart_RefusesInOrder_FullHeroBag_TeamRestriction_UserLevel_Stamina_TimesLimit_ThenStartsTheStage()
	{
		// Hero bag over its slots, no stamina, and stage 4's one play used, without a stage ticket.
		Login(u =>
		{
			u.Row["heroSlot"] = 1;
			u.Row["ap"] = 0;
			GS.Rewards.AddAmount(u.Row, "timesTicket", -1);
			Row(u, "stage", "stageID", 4)["times"] = 0;
		});
		OpenMainScene();
		UITeamData team = new UITeamData(ServerConnection.GetInstance().GetTeamList()[0]);
		UIStageInfo_PopUp info = OpenStageInfo(4);
		Assert.True(info.timesTicket_RT.gameObject.activeSelf);

		Press("BATTLE_START");
		Assert.Equal(Translate.T("HERO_SLOT_FULL"), Message());
		// Back closes both popups; the player opens the stage again from the map.
		Press("BACK");
		Pump(() => MainUIPopUpController.currentPopup == null, "popups closed");

		string[] refusals = { Translate.T("STAGE_RESTRICTED_MY_TEAM"), Translate.T("STAGE_RESTRICTION_MIN_USER_LEVEL", 3) };
		for (int heroLevel = 1; heroLevel <= 2; heroLevel++)
		{
			Login(u => { u.Row["heroSlot"] = 50; Levels(u, heroLevel, 1); });
			OpenStageInfo(4);
			Press("BATTLE_START");
			Assert.Equal(refusals[heroLevel - 1], Message());
			Press("OK");
			MainUIPopUpController.Unregister(null);
			Pump(() => MainUIPopUpController.currentPopup == null, "popups closed");
		}

		Login(u => Levels(u, 2, 3));
		team = new UITeamData(ServerConnection.GetInstance().GetTeamList()[0]);
		OpenStageInfo(4);
		Press("BATTLE_START");
		Assert.Equal(Translate.T("NOT_ENOUGH_AP"), Message());
		// Back reopens the stage info popup.
		Press("BACK");
		info = (UIStageInfo_PopUp)Shown<UIStageInfo_PopUp>();

		Login(u => u.Row["ap"] = 20);
		Press("BATTLE_START");
		// No stage ticket held: the recover popup offers only OK, which goes back to the stage info.
		Shown<MainUIStageLimitRecoverPopup>();
		Press("OK");
		info = (UIStageInfo_PopUp)Shown<UIStageInfo_PopUp>();

		Press("BACK");
		Pump(() => MainUIPopUpController.currentPopup == null, "popups closed");

		Login(u => Row(u, "stage", "stageID", 4)["times"] = 1);
		OpenStageInfo(4);
		Press("BATTLE_START");
		Pump(() => nextScene != null, "the battle scene");
		Assert.Equal(ScreenId.BATTLE_SCREEN, nextScene);
		GameData gd = StageDataLoader.GetInstance().GetGameData();
		Assert.Equal(4, gd.stageInfo.stageID);
		Assert.Equal(team.teamID, (int)GlobalData.GetInstance().currentTeamId);
		lock (GS.Store.Lock)
		{
			Assert.Equal(14, Convert.ToInt32(user.Row["ap"]));
			Assert.Equal(0, Convert.ToInt32(Row(user, "stage", "stageID", 4)["times"]));
		}
	}

	[Fact]
	public void BattleResult_SubmitsTheMatch_PlaysAndSkipsThePopups_ThenGoesHome()
	{
		// 40 exp from stage 1 takes the player from 20 to level 2; the win opens stage 2.
		Login(u => u.Row["exp"] = 20);
		StartStageOne();
		Assert.Equal(ScreenId.BATTLE_SCREEN, nextScene);
		List<string> shown = WinAndSkipThroughTheResult(() => Game.mainUIController.currentPage == MainUIController.MainUIPage.MAIN && !Game.mainUIController.fading);
		// The stage's rating reward (500 coins) shows in its popup.
		Assert.Equal(new[] { "UIBattleResult_Loot_Popup", "UIBattleResult_Team_Popup", "MainUIRewardVideoPopup", "UserLevelUpPopup", "MainUIChapterUnlockPopup" }, shown);
		lock (GS.Store.Lock)
		{
			Assert.False(user.memo.ContainsKey(GS.StageHandlers.PLAY));
			Assert.Equal(2, Convert.ToInt32(user.Row["level"]));
			Assert.Equal(3, Convert.ToInt32(Row(user, "stage", "stageID", 1)["rating"]));
		}
		Assert.Equal(2, GlobalData.GetInstance().playerProfile.currentLevel);
		Assert.True(UIStageData.Get(2).isAvailable);

		// A second win of the same stage: no level up, and stage 2 is not announced again.
		StartStageOne();
		shown = WinAndSkipThroughTheResult(() => Game.mainUIController.currentPage == MainUIController.MainUIPage.MAIN && !Game.mainUIController.fading);
		Assert.Equal(new[] { "UIBattleResult_Loot_Popup", "UIBattleResult_Team_Popup", "MainUIRewardVideoPopup" }, shown);
	}

	[Fact]
	public void BattleMenu_ShowsTheStage_BackClosesIt_GiveUpEndsTheBattleLost_AndTheResultGoesHome()
	{
		// Past the basic tutorial, in which the menu's give up is locked.
		Login(u => u.Row["passTutorial"] = 1);
		StartStageOne();
		SceneManager.LoadScene(nextScene);
		TempSceneController scene = TempSceneController.GetInstance();
		Pump(() => scene.roundState == BattleProcess.RoundStates.HEROSTART, "the player's turn");

		// The HUD's menu button.
		BattleUIController.getInstance().onClickMenu();
		UIStageInfo_InGame_PopUp menu = UnityEngine.Object.FindObjectOfType<UIStageInfo_InGame_PopUp>();
		Assert.Equal(UIStageData.Get(1).stageName, menu.stageName_Label.text);
		Assert.Equal("WAVE 1/" + scene.totalWave, menu.currentWave_Label.text);
		Assert.True(menu.giveUp_Button.interactable);
		menu.OnClicked_Back();
		Pump(() => menu == null, "the menu closed");
		Assert.Equal(BattleProcess.BattleStates.ROUNDLOOP, scene.battleState);

		BattleUIController.getInstance().onClickMenu();
		UnityEngine.Object.FindObjectOfType<UIStageInfo_InGame_PopUp>().OnClicked_GiveUp();
		Pump(() => Game.mainUIController != null && Game.mainUIController.currentPage == MainUIController.MainUIPage.BATTLE_RESULT, "the result page");
		SkipThroughTheResult(() => Game.mainUIController.currentPage == MainUIController.MainUIPage.MAIN && !Game.mainUIController.fading);
		Assert.True(GlobalData.GetInstance().matchResultServerData.isGiveUp);
		lock (GS.Store.Lock)
		{
			Assert.False(user.memo.ContainsKey(GS.StageHandlers.PLAY));
			Assert.Equal(0, Convert.ToInt32(Row(user, "stage", "stageID", 1)["rating"]));
		}
	}

	[Fact]
	public void TimesLimit_WithATicketHeld_TheTicketShowsInTheItemPopup_AndTheRecoverPopupsOkStartsTheStage()
	{
		// A player of level 3 with level-2 heroes has used stage 4's play; he holds his starting stage ticket.
		Login(u => { Levels(u, 2, 3); Row(u, "stage", "stageID", 4)["times"] = 0; });
		OpenMainScene();
		UIStageInfo_PopUp info = OpenStageInfo(4);
		Assert.Equal("1", info.timesTicketCount_Label.text);
		// What the MainSceneResource prefab holds: the rank backgrounds of the slot icons.
		UIResource.GetInstance().rankBgList = new List<Sprite>(new Sprite[6]);

		// The ticket icon opens the item popup with the count held; its back returns to the stage.
		info.OnClicked_Ticket();
		UIItemPopup item = (UIItemPopup)Shown<UIItemPopup>();
		Assert.Equal("1", item.holdingCount_Label.text);
		Assert.True(item.userHoldingCount_RT.gameObject.activeSelf);
		Press("BACK");
		Assert.Same(info, Shown<UIStageInfo_PopUp>());

		Press("BATTLE_START");
		MainUIStageLimitRecoverPopup recover = (MainUIStageLimitRecoverPopup)Shown<MainUIStageLimitRecoverPopup>();
		Assert.True(recover.recoverTicket_GO.activeSelf);
		Press("OK");
		Pump(() => nextScene != null, "the battle scene");
		Assert.Equal(ScreenId.BATTLE_SCREEN, nextScene);
		lock (GS.Store.Lock)
			Assert.Equal(0, GS.Rewards.Amount(user.Row, "timesTicket"));
		Assert.Equal(0, new UserAsset(UserAsset.Type.STAGETIMES_TICKET).userHoldingCount);
	}

	[Fact]
	public void SavedBattle_TheNextStartResumesIt_ANewStageStartDropsIt()
	{
		Login();
		StartStageOne();
		// The battle saved its round (TempSceneController.SaveData); the game is quit and started again.
		LevelSerializer.SaveBattleData(new TempSceneControllerData());
		StageDataLoader.DestroyMe();
		TestWorld.Quit();
		PlayerPrefs.SetInt("OpeningSeen", 1);
		nextScene = null;
		SceneManager.LoadScene(ScreenId.COVER_PAGE);
		Pump(() => nextScene != null, "the start");
		Assert.Equal(ScreenId.BATTLE_SCREEN, nextScene);
		Assert.Equal(1, StageDataLoader.GetInstance().GetGameData().stageInfo.stageID);
		Assert.Equal(1, (int)GlobalData.GetInstance().currentStage);

		// A stage started anew is not given that save.
		nextScene = null;
		StartStageOne();
		Assert.False(ServerConnection.GetInstance().HasSavedStage());
	}

	[Fact]
	public void StoryStage_StartsWithItsStory_AndTheResultGoesOnToItsSecondPart()
	{
		// Stage 2 (its story in two parts, a download of the data set) opened by an earlier win; the
		// login's downloads bring the story to the device.
		Login(u => Row(u, "stage", "stageID", 2)["status"] = 1);
		OpenMainScene();
		Pump(() => Game.mainUIController.currentPage == MainUIController.MainUIPage.MAIN && !Game.mainUIController.fading, "the login's downloads");
		StartStage(2);
		StorySceneParam before = (StorySceneParam)nextSceneParam.paramsToNextScene;
		Assert.Equal(ScreenId.STORY_SCENE, nextScene);
		Assert.Equal(ScreenId.BATTLE_SCREEN, before.nextScene);
		Assert.Equal("story_0002", before.scriptName);
		Assert.Equal(0, before.scriptId);

		WinAndSkipThroughTheResult(() => nextScene != null);
		StorySceneParam after = (StorySceneParam)nextSceneParam.paramsToNextScene;
		Assert.Equal(ScreenId.STORY_SCENE, nextScene);
		Assert.Equal(ScreenId.MAIN_SCREEN, after.nextScene);
		Assert.Equal("story_0002", after.scriptName);
		Assert.Equal(1, after.scriptId);
	}

	[Fact]
	public void RankingStage_TheResultShowsThePlaysPoints_TheTotalAndTheRank()
	{
		// Stage 801 of the ranking world: a clear in fewer than ten moves scores 100 + 50.
		Login();
		StartStage(801);
		Assert.Equal(ScreenId.BATTLE_SCREEN, nextScene);
		string[] ranking = null;
		List<string> shown = WinAndSkipThroughTheResult(() =>
		{
			UIBattleResult_Ranking_Popup popup = UnityEngine.Object.FindObjectOfType<UIBattleResult_Ranking_Popup>();
			if (popup != null && popup.ranking_RT.gameObject.activeSelf)
				ranking = new[] { popup.point_Label.text, popup.totalPoint_Label.text, popup.rank_Label.text };
			return Game.mainUIController.currentPage == MainUIController.MainUIPage.MAIN && !Game.mainUIController.fading;
		});
		Assert.Equal("UIBattleResult_Ranking_Popup", shown[0]);
		Assert.Equal(new[] { "+150", "150", "1" }, ranking);
	}

	[Fact]
	public void MiniGame_TheCampsButtonOpensTheMiniGameWorld_ItsStagePlays_AndTheWinGoesHomeWithoutTheResultPopups()
	{
		Login();
		OpenMainScene();
		Game.mainUIController.PageShow(MainUIController.MainUIPage.CAMP, true);
		Pump(() => Game.mainUIController.currentCanvas is UICamp_MainUICanvas && !Game.mainUIController.fading, "the camp");
		((UICamp_MainUICanvas)Game.mainUIController.currentCanvas).miniGameButton.button.onClick.Invoke();
		Pump(() => Game.mainUIController.currentCanvas is UIChapterSelection_MainUICanvas && !Game.mainUIController.fading, "the mini game page");
		Assert.Equal(Translate.T("WORLD_4_NAME"), Game.mainUIController.titleBar.mainTitle01_Text.text);
		Game.mainUIController.currentCanvas.GetComponentInChildren<UIHome_Button>().button.onClick.Invoke();
		Shown<UIStageInfo_PopUp>();
		Press("BATTLE_START");
		Pump(() => nextScene != null, "the stage start");
		Assert.Equal(ScreenId.BATTLE_SCREEN, nextScene);
		StageInfo stage = StageDataLoader.GetInstance().GetGameData().stageInfo;
		Assert.Equal(World.WorldType.MINI_GAME, stage.worldType);
		Assert.Empty(WinAndSkipThroughTheResult(() => Game.mainUIController.currentPage == MainUIController.MainUIPage.MAIN && !Game.mainUIController.fading));
		lock (GS.Store.Lock)
			Assert.Equal(3, Convert.ToInt32(Row(user, "stage", "stageID", stage.stageID)["rating"]));
	}
}
