using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The controller of the main scene's menus (pages, popups): the main scene's UIController.
/// GetInstance finds it, or creates it when the scene did not hold one.
/// Pages (MainUICanvas) are shown one at a time in mainContentLayer_RT; popups go to
/// mainContentStagingLayer_RT. PageShow leaves the current page (ShouldDismiss may refuse) and
/// builds the next one; the page calls base.Setup once its content is ready, and only then is it
/// shown (title bar, OnBeforeShow, fade in, OnAfterShow).
/// </summary>
public class MainUIController : UIController
{
	public enum MainUIPage
	{
		NONE,
		MAIN,
		GAME_MENU,
		CAMP,
		CHAPTER_SELECTION,
		TEAM_OVERVIEW,
		HERO_BAG,
		HERO_UPGRADE,
		EQUIPMENT_BAG,
		EQUIPMENT_FUSE,
		EQUIPMENT_MERGE,
		EQUIPMENT_SELL,
		SHOP_GENERAL,
		GACHA,
		GACHA_RESULT,
		ACHIEVEMENT,
		CLASSROOM,
		BATTLE_RESULT,
		DOWNLOAD_MANAGER_TUTORIAL,
		HUNTING_CHAPTER_SELECTION,
		HUNTING_HOME,
		HUNTING_LOBBY,
		HUNTING_INVITE,
		HUNTING_REQUEST,
	}

	/// <summary>The page classes of the pages that have one; the others are plain pages.</summary>
	static readonly Dictionary<MainUIPage, string> canvasClassNames = new Dictionary<MainUIPage, string>
	{
		{ MainUIPage.CAMP, "UICamp_MainUICanvas" },
		{ MainUIPage.CHAPTER_SELECTION, "UIChapterSelection_MainUICanvas" },
		{ MainUIPage.HERO_BAG, "UIHeroBag_MainUICanvas" },
		{ MainUIPage.GACHA, "UIGacha_MainUICanvas" },
		{ MainUIPage.GACHA_RESULT, "UIGachaResult_MainUICanvas" },
		{ MainUIPage.HERO_UPGRADE, "UIHeroUpgrade_MainUICanvas" },
		{ MainUIPage.EQUIPMENT_BAG, "UIEquipmentBag_MainUICanvas" },
		{ MainUIPage.EQUIPMENT_FUSE, "UIEquipFuse_MainUICanvas" },
		{ MainUIPage.EQUIPMENT_MERGE, "UIEquipmentMerge_MainUICanvas" },
		{ MainUIPage.EQUIPMENT_SELL, "UIEquipmentSell_MainUICanvas" },
		{ MainUIPage.ACHIEVEMENT, "UIAchievementList_MainUICanvas" },
		{ MainUIPage.CLASSROOM, "UIClassroom_MainUICanvas" },
		{ MainUIPage.BATTLE_RESULT, "UIBattleResult_MainUICanvas" },
		{ MainUIPage.DOWNLOAD_MANAGER_TUTORIAL, "UIDownloadManagerTutorial_MainUICanvas" },
		{ MainUIPage.HUNTING_CHAPTER_SELECTION, "UIHuntingChapterSelection_MainUICanvas" },
		{ MainUIPage.HUNTING_HOME, "UIHuntingHome_MainUICanvas" },
		{ MainUIPage.HUNTING_LOBBY, "UIHuntingLobby_MainUICanvas" },
		{ MainUIPage.HUNTING_INVITE, "UIHuntingInviteFriend_MainUICanvas" },
		{ MainUIPage.HUNTING_REQUEST, "UIHuntingInvitationList_MainUICanvas" },
	};

	class PageHistory
	{
		public MainUIPage page;
		public object[] parameters;
	}

	static MainUIController mainInstance;

	// The layer holding the current page, and the layer over it holding popups.
	public RectTransform mainContentLayer_RT;
	public RectTransform mainContentStagingLayer_RT;
	public MainUITitleBar titleBar;
	public UIPlayerInfo uIPlayerInfo;
	// Page prefabs the scene may hold (found by their MainUICanvas class).
	public List<GameObject> canvasPrefabs = new List<GameObject>();
	public float pageFadeTime = 0.2f;

	// The page shown (or being set up), and its canvas.
	public MainUIPage currentPage = MainUIPage.NONE;
	public MainUICanvas currentCanvas { get; private set; }
	object[] currentParameters = new object[0];
	readonly Stack<PageHistory> history = new Stack<PageHistory>();
	PageHistory pendingPage;
	bool pendingAddToHistory;

	// True while a page change runs (input such as scrolling is ignored then).
	public bool fading;

	// The stage chosen in the stage info popup, for GoBattleScene.
	public int selectedWorldId;
	public int selectedIslandId1;
	public int selectedStageId;
	public bool isHardMode;

	public static MainUIController GetInstance()
	{
		if (mainInstance == null)
			mainInstance = new GameObject("MainUIController").AddComponent<MainUIController>();
		return mainInstance;
	}

	protected override void Awake()
	{
		currentScene = SceneID.MAIN;
		mainInstance = this;
		base.Awake();
	}

	/// <summary>
	/// The first page: the battle result after a match, the download page when the login brought
	/// content to fetch, the home page otherwise.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		if (uIPlayerInfo != null)
		{
			uIPlayerInfo.SetUp();
			uIPlayerInfo.StartCoroutine(uIPlayerInfo.NameSwap());
		}
		if (currentPage != MainUIPage.NONE || currentCanvas != null)
			return;
		GlobalData globalData = GlobalData.GetInstance();
		if (globalData.finishedMatch)
		{
			globalData.finishedMatch = false;
			PageShow(MainUIPage.BATTLE_RESULT);
		}
		else if (globalData.loginDLC != null)
		{
			PageShow(MainUIPage.DOWNLOAD_MANAGER_TUTORIAL, MainUIPage.MAIN);
		}
		else
		{
			PageShow(MainUIPage.MAIN);
		}
	}

	/// <summary>The device's back key.</summary>
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
			onClickBack(true);
	}

	protected override void OnDestroy()
	{
		if (mainInstance == this)
			mainInstance = null;
		MainUIPopUpController.Clear();
		base.OnDestroy();
	}

	#region Pages
	public void PageShow(MainUIPage page, params object[] parameters)
	{
		PageShow(page, false, parameters);
	}

	/// <summary>
	/// Shows page with its parameters (read by the page through GetParameter). addToHistory keeps
	/// the current page so that going back returns to it. A change asked for during another one
	/// runs once that one is done.
	/// </summary>
	public void PageShow(MainUIPage page, bool addToHistory, params object[] parameters)
	{
		if (parameters == null)
			parameters = new object[0];
		if (fading)
		{
			pendingPage = new PageHistory { page = page, parameters = parameters };
			pendingAddToHistory = addToHistory;
			return;
		}

		MainUICanvas previous = currentCanvas;
		if (previous != null && !previous.ShouldDismiss(page, parameters))
			return;

		fading = true;
		if (addToHistory && currentPage != MainUIPage.NONE)
			history.Push(new PageHistory { page = currentPage, parameters = currentParameters });
		if (page == MainUIPage.MAIN)
			history.Clear();

		if (previous != null)
		{
			previous.OnBeforeDismiss();
			if (titleBar != null && previous.titleBar != null)
				titleBar.Dismiss();
			Destroy(previous.gameObject);
			previous.OnAfterDismiss();
		}

		currentPage = page;
		currentParameters = parameters;
		MainUICanvas canvas = CreateCanvas(page);
		currentCanvas = canvas;
		canvas.Init(page, parameters);
		canvas.Setup();
	}

	/// <summary>Back on the page: the last page kept in the history, or the home page.</summary>
	public void PageBack()
	{
		if (history.Count > 0)
		{
			PageHistory last = history.Pop();
			PageShow(last.page, false, last.parameters);
		}
		else if (currentPage != MainUIPage.MAIN)
		{
			PageShow(MainUIPage.MAIN);
		}
	}

	/// <summary>
	/// The back action. From the device's back key (fromDeviceKey) the top popup goes back first;
	/// the title bar's back button goes to the page.
	/// </summary>
	public void onClickBack(bool fromDeviceKey)
	{
		if (fading)
			return;
		if (fromDeviceKey && MainUIPopUpController.currentPopup != null)
		{
			MainUIPopUpController.currentPopup.OnClicked_BackButton();
			return;
		}
		if (EventSystemManager.isHolding)
			return;
		if (titleBar != null && !titleBar.canClickBack)
			return;
		if (currentCanvas != null)
			currentCanvas.OnClickBack();
	}

	MainUICanvas CreateCanvas(MainUIPage page)
	{
		Transform parent = mainContentLayer_RT != null ? (Transform)mainContentLayer_RT : transform;
		string className;
		Type canvasType = null;
		if (canvasClassNames.TryGetValue(page, out className))
			canvasType = Type.GetType(className);

		if (canvasType != null && canvasPrefabs != null)
		{
			GameObject prefab = canvasPrefabs.Find(x => x != null && x.GetComponent(canvasType) != null);
			if (prefab != null)
			{
				GameObject go = (GameObject)Instantiate(prefab, parent, false);
				go.SetActive(true);
				return (MainUICanvas)go.GetComponent(canvasType);
			}
		}

		GameObject pageObject = new GameObject(page.ToString());
		pageObject.transform.SetParent(parent, false);
		return (MainUICanvas)pageObject.AddComponent(canvasType ?? typeof(MainUICanvas));
	}

	/// <summary>
	/// Called by MainUICanvas.Setup when the page's content is ready: the title bar is set up, and
	/// the first time the page is shown.
	/// </summary>
	public void OnCanvasReady(MainUICanvas canvas)
	{
		if (canvas == null || canvas != currentCanvas)
			return;

		MainUITitleBar.Setting setting = canvas.SetupTitleBar();
		if (setting != null && titleBar != null)
		{
			titleBar.Setup(setting);
			canvas.titleBar = titleBar;
			if (!canvas.isShown)
				titleBar.Show();
		}
		else
		{
			canvas.titleBar = null;
		}

		if (canvas.isShown)
			return;
		canvas.isShown = true;
		canvas.OnBeforeShow();
		StartCoroutine(FadeInCanvas(canvas));
	}

	IEnumerator FadeInCanvas(MainUICanvas canvas)
	{
		float time = 0f;
		canvas.alpha = 0f;
		while (time < pageFadeTime && canvas != null)
		{
			canvas.alpha = time / pageFadeTime;
			yield return null;
			time += Time.deltaTime;
		}
		fading = false;
		if (canvas == null || canvas != currentCanvas)
			yield break;
		canvas.alpha = 1f;
		canvas.OnAfterShow();
		RunPendingPage();
	}

	void RunPendingPage()
	{
		if (pendingPage == null || fading)
			return;
		PageHistory next = pendingPage;
		pendingPage = null;
		PageShow(next.page, pendingAddToHistory, next.parameters);
	}

	/// <summary>After the battle result: back to the home page.</summary>
	public void afterBattleResult()
	{
		history.Clear();
		PageShow(MainUIPage.MAIN);
	}
	#endregion

	#region Player info
	public void ShowPlayerInfo(bool withBar, bool withInfo, bool withAnim)
	{
		if (uIPlayerInfo != null)
			uIPlayerInfo.Show(withBar, withInfo, withAnim);
	}

	public void HidePlayerInfo(bool withBar, bool withAnim)
	{
		if (uIPlayerInfo != null)
			uIPlayerInfo.Hide(withBar, withAnim);
	}
	#endregion

	#region Popups
	/// <summary>The hero bag is fuller than its slots: offers to go to the bag; onClosed runs after back.</summary>
	public void ShowHeroSlotFullPopup(Action onClosed)
	{
		ShowSlotFullPopup("HERO_SLOT_FULL", MainUIPage.HERO_BAG, onClosed);
	}

	public void ShowEquipSlotFullPopup(Action onClosed)
	{
		ShowSlotFullPopup("EQUIP_SLOT_FULL", MainUIPage.EQUIPMENT_BAG, onClosed);
	}

	public void ShowBothSlotFullPopup(Action onClosed)
	{
		ShowSlotFullPopup("HERO_EQUIP_SLOT_FULL", MainUIPage.HERO_BAG, onClosed);
	}

	void ShowSlotFullPopup(string messageKey, MainUIPage bagPage, Action onClosed)
	{
		MainUIPopupData data = new MainUIPopupData(Translate.T(messageKey));
		data.SetButton01(new MainUIGeneralPopup_ButtonData(StringDefine.BACK, () =>
		{
			if (onClosed != null)
				onClosed();
		}, true).SetBackAction(true).SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK));
		data.SetButton02(new MainUIGeneralPopup_ButtonData("GO_TO_BAG", () => PageShow(bagPage, true), true));
		MainUIPopUpController.Show(data);
	}

	/// <summary>
	/// Not enough stamina: offers the stamina ticket when the player holds one, else to buy stamina.
	/// onAfterDismiss runs once the popup is gone, whichever button closed it.
	/// </summary>
	public void ShowNotEnoughApPopup(Action onAfterDismiss)
	{
		UserAsset ticket = new UserAsset(UserAsset.Type.AP_TICKET, 1);
		bool haveTicket = ticket.userHoldingCount >= 1;
		MainUIPopupData data = new MainUIPopupData(Translate.T(haveTicket ? "NOT_ENOUGH_AP_USE_TICKET" : "NOT_ENOUGH_AP"));
		data.SetButton01(new MainUIGeneralPopup_ButtonData(StringDefine.BACK, () =>
		{
			if (onAfterDismiss != null)
				onAfterDismiss();
		}, true).SetBackAction(true).SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK));
		data.SetButton02(new MainUIGeneralPopup_ButtonData(haveTicket ? "USE" : "BUY", () =>
		{
			if (haveTicket)
				ServerConnection.GetInstance().UserEnergyTicket();
			else
				ServerConnection.GetInstance().BuyShopItem(7, 7, 0);
			if (onAfterDismiss != null)
				onAfterDismiss();
		}, true));
		MainUIPopUpController.Show(data);
	}
	#endregion

	#region Battle
	/// <summary>
	/// Starts the stage chosen in the stage info popup: stores it in GlobalData, asks the server
	/// for the stage, then goes to its story or to the battle.
	/// </summary>
	public void GoBattleScene()
	{
		GlobalData globalData = GlobalData.GetInstance();
		globalData.currentWorld = selectedWorldId;
		globalData.currentStage = selectedStageId;
		globalData.currentIsHard = isHardMode;
		if (isHardMode)
			globalData.currentHardChapter = selectedIslandId1;
		else
			globalData.currentChapter = selectedIslandId1;

		showLoading();
		EventManager.GetInstance().removeEventListener(ServerEvent.START_GAME, gameObject);
		EventManager.GetInstance().addEventListener(ServerEvent.START_GAME, gameObject, "FinishedLoadStage");
		StageDataLoader.GetInstance().LoadFromServer();
		StageDataLoader.GetInstance().GetTeam();
		if (ServerConnection.GetInstance().GetTeamList().Count == 0)
		{
			// No team: the stage cannot be asked for.
			EventManager.GetInstance().removeEventListener(ServerEvent.START_GAME, gameObject);
			hideLoading();
			MainUIPopUpController.ShowSimple("STAGE_RESTRICTED_MY_TEAM");
			return;
		}
		StageDataLoader.GetInstance().LoadStage(selectedWorldId, selectedStageId,
			globalData.currentTeamId, globalData.partnerUserId, globalData.partnerTeamId);
	}

	void FinishedLoadStage(ServerEvent e)
	{
		EventManager.GetInstance().removeEventListener(ServerEvent.START_GAME, gameObject);
		hideLoading();
		if (e.result != ServerEvent.ServerResultCode.SUCCESS)
		{
			showErrorPopup(e.error);
			return;
		}
		GameData gameData = StageDataLoader.GetInstance().GetGameData();
		StageDataLoader.GetInstance().LoadPrefab(false, string.Empty);
		if (string.IsNullOrEmpty(gameData.stageInfo.story))
		{
			AutoFade.LoadLevelAsync(ScreenId.BATTLE_SCREEN, 0f, 0f, Color.black, true, null, true);
		}
		else
		{
			StorySceneParam storySceneParam = new StorySceneParam();
			storySceneParam.nextScene = ScreenId.BATTLE_SCREEN;
			storySceneParam.autoNextScript = false;
			storySceneParam.scriptId = 0;
			storySceneParam.scriptName = gameData.stageInfo.story;
			AutoFade.LoadLevelAsync(ScreenId.STORY_SCENE, 0f, 0f, Color.black, false, storySceneParam, true);
		}
	}
	#endregion
}
