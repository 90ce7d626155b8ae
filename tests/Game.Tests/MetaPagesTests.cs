extern alias GameServerStandIn;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using GS = GameServerStandIn::GameServer;

namespace GameTests
{
	/// <summary>
	/// The meta pages: a new player on the game-server stand-in (in-process, free port) logs in
	/// as the cover page does (stored credentials, MemberLogin: the token reply syncs his whole state
	/// into the local DB), the main scene is loaded as the host registers it, and the page is opened
	/// with MainUIController.PageShow (popups with their own show call); buttons are pressed through
	/// the handlers the prefab wires to them.
	/// </summary>
	public class MetaPagesTests : IDisposable
	{
		/// <summary>
		/// Handed to the client through GAME_CIPHER_KEY in the constructor.
		/// </summary>
		const string Key = "meta-pages-key";
		/// <summary>
		/// A GUID-named temp directory per test instance, so no two tests share persisted local
		/// data; Dispose deletes it.
		/// </summary>
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "meta-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Set by LoginToMain or by the developer-screen test; ServerRow reads through it, so it
		/// can only be used after one of them has run.
		/// </summary>
		GS.UserState player;

		public MetaPagesTests()
		{
			TestWorld.Reset();
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
			Environment.SetEnvironmentVariable("GAME_CIPHER_KEY", Key);
			TestWorld.UseServerStandIn();
		}

		public void Dispose()
		{
			TestWorld.Quit();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_CIPHER_KEY", null);
			// A failed delete, for example when the directory was never created, is swallowed so
			// cleanup cannot fail a test that passed.
			try { Directory.Delete(dataPath, true); } catch (Exception) { }
		}

		/// <summary>
		/// The condition is checked before any frame is stepped, so Pump returns at once if it
		/// already holds. Otherwise each pass asserts the 15 s budget, steps one engine frame and
		/// sleeps 2 ms; what becomes the failure message.
		/// </summary>
		static void Pump(Func<bool> done, string what)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 15, what + " did not happen within 15 s");
				EngineLoop.Step();
				Thread.Sleep(2);
			}
		}

		/// <summary>A new player (changed on the server by edit), logged in, on the main scene's home page.</summary>
		MainUIController LoginToMain(Action<GS.UserState> edit = null)
		{
			// Creation and the optional edit both happen under Store.Lock, so the server-side
			// changes are in place before MemberLogin asks for the player's state.
			lock (GS.Store.Lock)
			{
				player = GS.NewUser.Create("Neo", "test");
				if (edit != null)
					edit(player);
			}
			PlayerPrefs.SetInt("UserId", player.userID);
			PlayerPrefs.SetString("Secret", player.secret);
			PlayerPrefs.Save();
			ServerConnection.GetInstance().MemberLogin();
			// Login counts as done only when the connection reports it passed and the synced user
			// row is in the local DB.
			Pump(() => ServerConnection.GetInstance().PassedLogin() && DB.GetInstance().getUser() != null, "login");
			SceneManager.LoadScene(ScreenId.MAIN_SCREEN);
			MainUIController main = MainUIController.GetInstance();
			// The main scene is ready only once the home page is current and its fade has
			// finished.
			Pump(() => main.currentPage == MainUIController.MainUIPage.MAIN && !main.fading, "home page");
			return main;
		}

		/// <summary>
		/// Pump waits for the fade to end and a shown canvas of type T, so the cast cannot fail
		/// once Pump returns.
		/// </summary>
		static T Open<T>(MainUIController main, MainUIController.MainUIPage page) where T : MainUICanvas
		{
			main.PageShow(page);
			Pump(() => !main.fading && main.currentCanvas is T && main.currentCanvas.isShown, page + " page");
			return (T)main.currentCanvas;
		}

		object ServerRow(string table, string key, object value, string field)
		{
			lock (GS.Store.Lock)
				return player.Find(table, key, value)[field];
		}

		#region achievements

		/// <summary>
		/// Inactive list items are dropped and the rest sorted by listViewIndex, so index 0 is the
		/// first visible row.
		/// </summary>
		static List<UIAchievementList_ListViewObject> Rows(MainUICanvas page)
		{
			return page.GetComponentsInChildren<UIAchievementList_ListViewObject>().Where(r => r.gameObject.activeInHierarchy).OrderBy(r => r.listViewIndex).ToList();
		}

		[Fact]
		public void Achievements_OpenOnTheClaimableTab_CollectSendsTheIdAndTheRowTurnsCollected()
		{
			MainUIController main = LoginToMain();
			UIAchievementList_MainUICanvas page = Open<UIAchievementList_MainUICanvas>(main, MainUIController.MainUIPage.ACHIEVEMENT);

			List<UIAchievementList_ListViewObject> rows = Rows(page);
			Assert.NotEmpty(rows);
			// The page opens on the claimable tab, so every visible row is a completed
			// achievement, and the title bar's collect-all button is shown.
			Assert.All(rows, r => Assert.True(r.achievementPopupData.completed));
			Assert.True(main.titleBar.extraButton.gameObject.activeSelf);
			// Achievement 1 (three heroes, done by the starting team) gives 500 coins.
			UIAchievementList_ListViewObject first = rows.Single(r => r.achievementPopupData.achievementID == 1);
			Assert.True(first.claimButtonContainer_T.gameObject.activeSelf);
			Assert.True(first.amountPanel_GO.activeSelf);
			Assert.Equal(UIResource.getAchievementTypeString(first.achievementPopupData.group), first.type_Label.text);
			long coins = GlobalData.GetInstance().playerProfile.coin;

			// The reward popup only appears once the server reply is handled, so waiting for it
			// also waits for the round trip.
			first.OnClickGet();
			Pump(() => UnityEngine.Object.FindObjectOfType<MainUIRewardPopup>() != null, "collect");

			Assert.True((bool)ServerRow("achievement", "achievementID", 1, "collected"));
			Assert.True(DB.GetInstance().getAchievement(true).Single(a => a.achievementID == 1).collected);
			UIAchievementList_ListViewObject row = Rows(page).Single(r => r.achievementPopupData.achievementID == 1);
			Assert.False(row.claimButtonContainer_T.gameObject.activeSelf);
			Assert.Equal(StringDefine.ACHIEVEMENT_COLLECTED, row.subPanel_R_Label.text);
			SlotIcon reward = Assert.Single(UnityEngine.Object.FindObjectOfType<MainUIRewardPopup>().slotIconContainer_RT.GetComponentsInChildren<SlotIcon>());
			Assert.Equal(UserAsset.Type.COIN, reward.data.userAsset.type);
			Assert.Equal(500, reward.data.userAsset.quantity);
			// The coin label uses "#,#" grouping: with 1,000 coins before, the label must read
			// "1,500".
			Assert.Equal((coins + 500).ToString("#,#", System.Globalization.CultureInfo.InvariantCulture), main.uIPlayerInfo.coinLabel.text);
		}

		[Fact]
		public void Achievements_CollectWithTheHeroBagFull_ShowsTheSlotFullPopupAndSendsNothing()
		{
			// Setting heroSlot to the bag's count leaves no free hero slot.
			MainUIController main = LoginToMain(u => u.Row["heroSlot"] = u.Table("bag").Count);
			UIAchievementList_MainUICanvas page = Open<UIAchievementList_MainUICanvas>(main, MainUIController.MainUIPage.ACHIEVEMENT);

			// Both the single collect and collect-all are tried while the bag is full.
			Rows(page)[0].OnClickGet();
			main.titleBar.OnExtraButtonClicked();

			// The absence of any API.ServerEventListener is taken as proof that no request went
			// out.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<API.ServerEventListener>());
			Assert.Equal(Translate.T("HERO_EQUIP_SLOT_FULL"), ((MainUIGeneralPopup)MainUIPopUpController.currentPopup).message_Label.text);
			Assert.All(DB.GetInstance().getAchievement(true), a => Assert.False(a.collected));
		}

		[Fact]
		public void Achievements_CollectAllFromTheTitleBar_CollectsEveryCompletedOne_AndHidesTheButton()
		{
			MainUIController main = LoginToMain();
			Open<UIAchievementList_MainUICanvas>(main, MainUIController.MainUIPage.ACHIEVEMENT);
			// The ids from getAchievement(true) are the ones expected to be collected, and the
			// false list is asserted to hold no completed entry, so collect-all has exactly these
			// to send.
			List<int> completed = DB.GetInstance().getAchievement(true).Select(a => a.achievementID).ToList();
			Assert.True(completed.Count >= 2);
			Assert.All(DB.GetInstance().getAchievement(false), a => Assert.False(a.completed));

			main.titleBar.OnExtraButtonClicked();
			Pump(() => UnityEngine.Object.FindObjectOfType<MainUIRewardPopup>() != null, "collect all");

			Assert.All(completed, id => Assert.True((bool)ServerRow("achievement", "achievementID", id, "collected")));
			Assert.All(DB.GetInstance().getAchievement(true), a => Assert.True(a.collected));
			Assert.False(main.titleBar.extraButton.gameObject.activeSelf);
		}

		#endregion

		#region camp

		[Fact]
		public void Camp_DailyGiftReady_PlantCollectsIt_ThenTheTimerCountsToTheNextAndASecondPressSendsNothing()
		{
			MainUIController main = LoginToMain();
			UICamp_MainUICanvas camp = Open<UICamp_MainUICanvas>(main, MainUIController.MainUIPage.CAMP);
			Assert.Equal(Translate.T("HOME_TITLE_CAMP"), main.titleBar.mainTitle01_Text.text);
			Assert.Equal(Translate.T("TITLE_PLANT"), camp.plantButton.title_Label.text);
			Assert.True(camp.dialyGiftControl.ready_GO.activeSelf);

			camp.plantButton.button.onClick.Invoke();
			Pump(() => UnityEngine.Object.FindObjectOfType<MainUIRewardPopup>() != null, "daily gift");

			// After the daily gift is collected, the server's dailyGiftDate is no longer empty.
			Assert.NotEqual(string.Empty, (string)ServerRow("user", "userID", player.userID, "dailyGiftDate"));
			// The next gift time is now in the future, and the camp control shows that same time.
			Assert.False(Game.runtimeData.dailyGiftTime.IsPast());
			Assert.Equal(Game.runtimeData.dailyGiftTime, camp.dialyGiftControl.giftTime);
			// One frame lets the gift control switch from the ready mark to the countdown.
			EngineLoop.Step();
			Assert.True(camp.dialyGiftControl.timer_GO.activeSelf);
			Assert.False(camp.dialyGiftControl.ready_GO.activeSelf);
			Assert.Matches(@"^\d\d:\d\d:\d\d$", camp.dialyGiftControl.timer_Label.text);

			// While the gift is not ready, a second press must not send anything.
			camp.plantButton.button.onClick.Invoke();
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<API.ServerEventListener>());
		}

		[Fact]
		public void Camp_ButtonsGoToTheirPagesWithParameters_AndBackReturnsToTheCamp()
		{
			MainUIController main = LoginToMain();
			UICamp_MainUICanvas camp = Open<UICamp_MainUICanvas>(main, MainUIController.MainUIPage.CAMP);

			camp.foxShopButton.button.onClick.Invoke();
			Pump(() => !main.fading && main.currentPage == MainUIController.MainUIPage.SHOP_GENERAL, "shop page");
			// The fox-shop button opens the general shop page with SPECIAL as its parameter.
			Assert.Equal(ShopData.ShopType.SPECIAL, main.currentCanvas.GetParameter<ShopData.ShopType>());

			// onClickBack(false) has to return to the camp, not to the home page.
			main.onClickBack(false);
			Pump(() => !main.fading && main.currentPage == MainUIController.MainUIPage.CAMP, "back to camp");

			((UICamp_MainUICanvas)main.currentCanvas).teamButton.button.onClick.Invoke();
			Pump(() => !main.fading && main.currentPage == MainUIController.MainUIPage.TEAM_OVERVIEW, "team page");
			main.onClickBack(false);
			Pump(() => !main.fading && main.currentPage == MainUIController.MainUIPage.CAMP, "back to camp");
		}

		#endregion

		#region classroom

		[Fact]
		public void Classroom_LessonsGroupedByAreaThenCategory_ALessonOpensItsPagesAndClosesAfterTheLast()
		{
			// The data set's lessons: two of the battle area (flicking, super skills), one of the heroes area.
			MainUIController main = LoginToMain();
			UIClassroom_MainUICanvas page = Open<UIClassroom_MainUICanvas>(main, MainUIController.MainUIPage.CLASSROOM);

			// true includes inactive children; the categories start collapsed and hidden, as the
			// assertions before the expand check.
			List<UIClassroom_Section> sections = page.GetComponentsInChildren<UIClassroom_Section>(true).ToList();
			Assert.Equal(new[] { "Battle", "Heroes" }, sections.Select(x => x.sectionTitle_Label.text).OrderBy(x => x));
			UIClassroom_Section battle = sections.Single(x => x.sectionTitle_Label.text == "Battle");
			List<UIClassroom_Category> categories = battle.GetComponentsInChildren<UIClassroom_Category>(true).ToList();
			Assert.Equal(new[] { "Flicking", "Super skills" }, categories.Select(x => x.catrgoryTitle_Label.text).OrderBy(x => x));
			Assert.Equal(new[] { "Using a super skill" }, categories.Single(x => x.catrgoryTitle_Label.text == "Super skills")
				.GetComponentsInChildren<UIClassroom_Content>(true).Select(x => x.title_Label.text));
			Assert.All(categories, x => Assert.False(x.gameObject.activeSelf));
			// Expanding a section activates every category under it.
			battle.OnClickedExpand();
			Assert.All(categories, x => Assert.True(x.gameObject.activeSelf));

			UIClassroom_Content flick = categories.Single(x => x.catrgoryTitle_Label.text == "Flicking").GetComponentInChildren<UIClassroom_Content>(true);
			Assert.Equal("How to flick", flick.title_Label.text);
			flick.OnClicked();
			UILivClassroomPopup popup = UnityEngine.Object.FindObjectOfType<UILivClassroomPopup>();
			Assert.Equal(Translate.T("TUTORIAL_FLICK_1"), popup.pageText.text);
			popup.next_Button.onClick.Invoke();
			Assert.Equal(Translate.T("TUTORIAL_FLICK_2"), popup.pageText.text);
			// Pressing next on the last page closes the popup. Unity destroys objects at the end
			// of a frame, so one step is needed before the popup is gone from FindObjectOfType.
			popup.next_Button.onClick.Invoke();
			EngineLoop.Step();
			Assert.Null(UnityEngine.Object.FindObjectOfType<UILivClassroomPopup>());
		}

		#endregion

		#region player info and title bar

		static void SetStamina(GS.UserState u, int ap, DateTime updateDate)
		{
			u.Row["ap"] = ap;
			// The time is converted with Reply.Time so that it is stored in the server's own
			// format.
			u.Row["updateDate"] = GS.Reply.Time(updateDate);
		}

		static UM_LocalNotification Reminder(string title)
		{
			// SingleOrDefault gives null when no reminder has that title, which is how a cancelled
			// reminder is detected; two reminders with the same title would throw.
			return UM_NotificationController.instance.LocalNotifications.SingleOrDefault(n => n.Title == title);
		}

		[Fact]
		public void PlayerInfo_ShowsTheUserRow_AndBuyStaminaRefillsItForDiamonds_TheRemindersFollow()
		{
			DateTime updated = DateTime.Now.AddSeconds(-100);
			MainUIController main = LoginToMain(u =>
			{
				u.Row["coin"] = 12345;
				u.Row["diamond"] = 20;
				SetStamina(u, 5, updated);
			});
			// The login's reminders: the data set's coming period stage starts; the running one (801) ends at its end date;
			// stamina is full 16 periods after its last count.
			Assert.NotNull(Reminder(StringDefine.NOTICE_SPECIAL_EVENT_START_TITLE));
			UM_LocalNotification end801 = UM_NotificationController.instance.LocalNotifications.Single(n => n.Id == PlayerPrefs.GetInt("STAGE_801_END"));
			Assert.InRange((end801.FireDate - UIStageData.Get(801).stageServerData.endDateTime).TotalSeconds, -2, 2);
			// With 5 of 21 stamina, 16 points are missing; at 300 s each, the full-stamina
			// reminder fires 4,800 s after the last update.
			Assert.InRange((Reminder(StringDefine.NOTICE_AP_FULL_TITLE).FireDate - updated.AddSeconds(16 * 300)).TotalSeconds, -2, 2);
			UIPlayerInfo info = main.uIPlayerInfo;
			Assert.Equal("1", info.levelLabel.text);
			Assert.Equal("12,345", info.coinLabel.text);
			Assert.Equal("20", info.diamondLabel.text);
			Assert.Equal("5/21", info.apLabel.text);
			EngineLoop.Step();
			// The update was 100 s ago, so 200 s remain until the next point and the timer reads
			// about 03:20.
			Assert.Matches("^0[34]:[0-5][0-9]$", info.apTimeLabel.text);

			info.onClickBuy();
			Pump(() => info.apLabel.text == "21/21", "stamina refill");

			Assert.Equal(21, (int)ServerRow("user", "userID", player.userID, "ap"));
			Assert.Equal(21, DB.GetInstance().getUser().ap);
			// The refill costs 5 diamonds: 20 becomes 15, and stamina goes to its max of 21.
			Assert.Equal("15", info.diamondLabel.text);
			Assert.Equal("max", info.apTimeLabel.text);
			// Once stamina is full, the full-stamina reminder is cancelled.
			Assert.Null(Reminder(StringDefine.NOTICE_AP_FULL_TITLE));
		}

		[Fact]
		public void PlayerInfo_StaminaTimer_RecoversOnePointPerPeriodFromTheLastUpdate_UpToTheMax()
		{
			DateTime updated = DateTime.Now.AddSeconds(-100);
			MainUIController main = LoginToMain(u => SetStamina(u, 18, updated));
			UIPlayerInfo info = main.uIPlayerInfo;
			Assert.Equal("18/21", info.apLabel.text);

			// The game clock moves on to 2.5 periods after the last update: two points.
			TimerController.getInstance().updateCurrentTime(Unix(updated.AddSeconds(750)));
			// Several frames give the player-info view time to pick up the moved game clock.
			for (int i = 0; i < 5; i++)
				EngineLoop.Step();
			Assert.Equal("20/21", info.apLabel.text);
			Assert.Equal(20, GlobalData.GetInstance().playerProfile.currentStamina);
			Assert.Matches("^02:(2[0-9]|30)$", info.apTimeLabel.text);

			// A day later: up to the max and no further.
			TimerController.getInstance().updateCurrentTime(Unix(updated.AddDays(1)));
			for (int i = 0; i < 5; i++)
				EngineLoop.Step();
			Assert.Equal("21/21", info.apLabel.text);
			Assert.Equal("MAX", info.apTimeLabel.text);
			Assert.Equal(1f, info.apProgressImage.fillAmount);
		}

		/// <summary>
		/// Converts local time to seconds since the Unix epoch in UTC, the unit updateCurrentTime
		/// takes.
		/// </summary>
		static double Unix(DateTime local)
		{
			return (local.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}

		#endregion

		#region hero profile popup

		[Fact]
		public void HeroProfile_ShowsTheBagHero_AndBackLeavesZoomThenStoryThenTheSkillThenThePopup()
		{
			// Card 3 of the starting team: a mage (its element icon is of the mage block) with one passive skill.
			LoginToMain();
			// The bag row is read from the local DB, and UIHeroData is built from its bagID just
			// as the pages build it.
			BagHeroes bag = DB.GetInstance().getBag(player.userID, true).Single(x => x.cardID == 3);
			UIHeroData hero = UIHeroData.GetFromBag(bag.bagID);

			UIHeroProfilePopup popup = UIHeroProfilePopup.Get();
			popup.SetupAndShow(hero);
			Pump(() => MainUIPopUpController.currentPopup == popup && popup.mainButton.interactable, "profile popup");

			UIHeroProfilePopup_Attribute attribute = popup.attribute;
			Assert.Equal(hero.name, attribute.nameLabel.text);
			Assert.Equal(bag.level.ToString(), attribute.levelLabel.text);
			Assert.Equal(hero.modHp.ToString(), attribute.hpLabel.text);
			Assert.Equal(hero.modAtk.ToString(), attribute.atkLabel.text);
			Assert.Equal(hero.rarity, attribute.starImages.Count(x => x.gameObject.activeSelf));
			Assert.Equal("1.5", attribute.atkRangeLabel.text);
			Assert.Same(UIResource.GetInstance().heroesElementIcon[2 + 2 * 5], attribute.elementIconImage.sprite);
			Assert.False(attribute.equipmentSection_RTs.gameObject.activeSelf);

			Assert.StartsWith(hero.superSkill.skillName + " / Lv ", attribute.superSkillNameLabel.text);
			Assert.Equal(hero.leaderSkill.skillName, attribute.leaderSkillNameLabel.text);
			SkillIcon[] skillIcons = attribute.skillIconContainer_RTs.Select(rt => rt.GetComponentInChildren<SkillIcon>()).ToArray();
			// The first skill icon holds skill 6, the hero's one passive; the other icons have no
			// skill data.
			Assert.Equal(6, skillIcons[0].skillData.skillServerData.skillID);
			Assert.All(skillIcons.Skip(1), x => Assert.Null(x.skillData));

			skillIcons[0].OnPointerClick(null);
			UIHeroProfilePopup_Skill skill = popup.GetComponentInChildren<UIHeroProfilePopup_Skill>();
			Assert.Equal(hero.GetPassiveSkill(0).skillName, skill.name_Label.text);
			int shown = EngineLoop.FrameCount;
			// Before the next press, two more frames must pass and EventSystemManager must no
			// longer hold input.
			Pump(() => EngineLoop.FrameCount > shown + 2 && !EventSystemManager.isHolding, "skill shown");
			popup.OnClicked_Story();
			Pump(() => popup.moreInfoController.isShow, "more info");
			// Card 3's favourite equipment (the shield, two of them in the starting bag) fills the first slot.
			Assert.Equal(new[] { "2", "--", "--", "--" }, popup.GetComponentInChildren<UIHeroProfilePopup_MoreInfo>().owned_Labels.Select(x => x.text));
			popup.OnClicked_Zoom();
			Pump(() => !popup.zoomController.detailPanel_CG.gameObject.activeSelf, "zoom in");

			// Back unwinds the layers in reverse order of opening: zoom, then more info, then the
			// skill panel, and finally the popup itself.
			popup.OnClicked_BackButton();
			Assert.False(popup.zoomController.isZoomed);
			Assert.True(popup.zoomController.detailPanel_CG.gameObject.activeSelf);
			Pump(() => !EventSystemManager.isHolding, "zoom out");
			popup.OnClicked_BackButton();
			Pump(() => !popup.moreInfoController.isShow, "more info closed");
			popup.OnClicked_BackButton();
			// skill == null relies on Unity's overloaded equality, which is true once the object
			// has been destroyed.
			Pump(() => skill == null, "skill closed");
			Assert.Equal(popup, MainUIPopUpController.currentPopup);
			popup.OnClicked_BackButton();
			Pump(() => popup == null, "popup closed");
		}

		#endregion

		#region developer test screen

		[Fact]
		public void DeveloperScreen_EquipmentProgression_SendsTheFirstTwoFreePieces_AndTheReplyFreesTheButtons()
		{
			lock (GS.Store.Lock)
				player = GS.NewUser.Create("Dev", "test");
			PlayerPrefs.SetInt("UserId", player.userID);
			PlayerPrefs.SetString("Secret", player.secret);
			PlayerPrefs.Save();
			// The developer screen is logged in by its own Login button rather than by
			// MemberLogin; one frame is stepped first, before Login is called.
			SceneManager.LoadScene(Scenes.DB_TEST);
			DB_Test_Controller screen = UnityEngine.Object.FindObjectOfType<DB_Test_Controller>();
			EngineLoop.Step();
			screen.Login();
			Pump(() => screen.comment.text.Contains("Success"), "login");

			// The starting bag holds two of equipment 1, then two of equipment 2: the first takes the second.
			List<EquipBagSyncData> bag = ServerConnection.GetInstance().GetEquipmentList();
			// The button is disabled while the request is pending and enabled again when the reply
			// arrives, so Pump waits on it.
			screen.EquipmentProgression();
			Assert.False(screen.equipProgressionBtn.interactable);
			Pump(() => screen.equipProgressionBtn.interactable, "the upgrade reply");
			// The upgrade raises the first equipment piece to level 2 and removes the second,
			// consumed piece from the server's equipBag table.
			Assert.Equal(2, Convert.ToInt32(ServerRow("equipBag", "equipBagID", bag[0].equipBagID, "level")));
			lock (GS.Store.Lock)
				Assert.Null(player.Find("equipBag", "equipBagID", bag[1].equipBagID));
		}

		#endregion
	}
}
