/*
 * Plays the whole start, from the cover page to the main screen, through the game's real scenes
 * against the GameServer library (alias Stub) that TestWorld.UseServerStandIn runs in this
 * process. RunUntil steps frames with a timeout; OpenCoverAndSkip and TypeNameAndOk act on the
 * cover page, and StartToMain chains them into a new user's first start. ServerUser and
 * ServerUserCount read the server's Store under its lock. Each test compares what the client saved
 * (PlayerPrefs, DB, GlobalData) with what the server holds.
 */
extern alias GameServerStandIn;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Stub = GameServerStandIn::GameServer;

namespace GameTests
{
	/// <summary>
	/// The start, from the cover page to the main screen, against the game-server stand-in
	/// running in this process (its addresses given to the game through GAME_SERVER_URL and
	/// GAME_SOCKET_URL). The scenes are registered as host/Program.cs does.
	/// </summary>
	public class StartTests : IDisposable
	{

		/// <summary>
		/// A separate persistent-data directory per test instance, deleted in Dispose.
		/// </summary>
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "j1-" + Guid.NewGuid().ToString("N"));

		public StartTests()
		{
			TestWorld.Reset();
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
			TestWorld.UseServerStandIn();
		}

		public void Dispose()
		{
			// Waits up to 5 s for a running fade, without failing, before the world is quit.
			RunUntil(() => !AutoFade.Fading, 5, false);
			TestWorld.Quit();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_SOCKET_URL", null);
			try { Directory.Delete(dataPath, true); } catch (Exception) { }
		}

		/// <summary>Plays frames (the server answers on its own threads) until done holds.</summary>
		static void RunUntil(Func<bool> done, int seconds = 30, bool mustHold = true, Action eachFrame = null)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				// On timeout, mustHold fails with the frame count and the main page; otherwise it
				// simply returns, so RunUntil(() => false, 1, false) just plays one second of
				// frames.
				if (clock.Elapsed.TotalSeconds > seconds)
				{
					if (mustHold)
					{
						MainUIController main = UnityEngine.Object.FindObjectOfType<MainUIController>();
						Assert.Fail("timed out at frame " + EngineLoop.FrameCount + (main == null ? ", no main screen" : ", main page " + main.currentPage));
					}
					return;
				}
				EngineLoop.Step();
				if (eachFrame != null)
					eachFrame();
				Thread.Sleep(1);
			}
		}

		static bool MainPageShown()
		{
			MainUIController main = UnityEngine.Object.FindObjectOfType<MainUIController>();
			// True only on the MAIN page with its canvas shown and no fade running, in the screen
			// or in AutoFade.
			return main != null && main.currentPage == MainUIController.MainUIPage.MAIN && main.currentCanvas != null
				&& main.currentCanvas.isShown && !main.fading && !AutoFade.Fading;
		}

		static Stub.UserState ServerUser(string name)
		{
			// The server's threads change Users, so it is read under Store.Lock.
			lock (Stub.Store.Lock)
			{
				foreach (Stub.UserState user in Stub.Store.Users.Values)
					if (Stub.P.Str(user.Row, "name") == name)
						return user;
			}
			return null;
		}

		static int ServerUserCount()
		{
			lock (Stub.Store.Lock)
				return Stub.Store.Users.Count;
		}

		/// <summary>Loads the cover page and skips the opening with its skip button; the create-account popup is up then.</summary>
		static CoverPageController OpenCoverAndSkip()
		{
			SceneManager.LoadScene(ScreenId.COVER_PAGE);
			CoverPageController cover = CoverPageController.getInstance();
			// The opening plays at the first start (over the cover picture, hidden meanwhile).
			RunUntil(() => cover.opening.gameObject.activeSelf && !cover.cover.activeSelf, 10);
			Assert.False(cover.uICreateAccount.gameObject.activeSelf);
			cover.onClickSkipOpening();
			Assert.False(cover.opening.gameObject.activeSelf);
			Assert.True(cover.uICreateAccount.gameObject.activeSelf, "no account: the create-account popup opens");
			return cover;
		}

		static void TypeNameAndOk(CoverPageController cover, string name)
		{
			cover.uICreateAccount.nameField.text = name;
			cover.uICreateAccount.onClickOk();
		}

		/// <summary>A new user's first start, up to the main screen's home page.</summary>
		static MainUIController StartToMain()
		{
			// A random 8-character suffix keeps names apart between tests sharing the server's
			// Store.
			TypeNameAndOk(OpenCoverAndSkip(), "J1_" + Guid.NewGuid().ToString("N").Substring(0, 8));
			RunUntil(MainPageShown);
			return UnityEngine.Object.FindObjectOfType<MainUIController>();
		}

		static bool RequestDone()
		{
			// Done when the input is released and no ServerRequest object is left.
			return !EventSystemManager.isHolding && UnityEngine.Object.FindObjectOfType<ServerRequest>() == null;
		}

		[Fact]
		public void FirstStart_CreatesAccountAndReachesMainScreen()
		{
			string name = "J1_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			CoverPageController cover = OpenCoverAndSkip();
			TypeNameAndOk(cover, name);
			Assert.False(cover.uICreateAccount.gameObject.activeSelf);

			// The login announces the data set's download packs: the main screen's first page downloads them, then shows MAIN.
			List<MainUIController.MainUIPage> pages = new List<MainUIController.MainUIPage>();
			RunUntil(MainPageShown, 30, true, () =>
			{
				MainUIController main = UnityEngine.Object.FindObjectOfType<MainUIController>();
				// A page is recorded only when it differs from the last one recorded and is not
				// NONE, so the list holds the order of distinct pages.
				if (main != null && main.currentPage != MainUIController.MainUIPage.NONE && (pages.Count == 0 || pages[pages.Count - 1] != main.currentPage))
					pages.Add(main.currentPage);
			});
			Assert.Equal(new[] { MainUIController.MainUIPage.DOWNLOAD_MANAGER_TUTORIAL, MainUIController.MainUIPage.MAIN }, pages);
			Assert.NotEmpty(Stub.DataSet.Table("resource"));
			// Every resource of the data set must have a DLC record whose file exists under the
			// data path.
			foreach (Dictionary<string, object> resource in Stub.DataSet.Table("resource"))
			{
				string file = Stub.P.Str(resource, "file");
				DlcSyncData saved = DB.GetInstance().GetDLC(file, Stub.P.Int(resource, "resourceID"));
				Assert.True(saved != null && File.Exists(Path.Combine(dataPath, saved.filePath)), file + " downloaded after login");
			}
			// The loading scene reads the downloaded texts into the game's.
			Assert.Equal("First Steps", Translate.T("STAGE_1_NAME"));

			Stub.UserState user = ServerUser(name);
			Assert.NotNull(user);
			// The device keeps the server's user id and secret, the typed name and the skipped
			// opening.
			Assert.Equal(user.userID, PlayerPrefs.GetInt("UserId", 0));
			Assert.Equal(user.secret, PlayerPrefs.GetString("Secret", string.Empty));
			Assert.Equal(name, PlayerPrefs.GetString("UserName", string.Empty));
			Assert.Equal(1, PlayerPrefs.GetInt("OpeningSeen", 0));
			UserSyncData dbUser = DB.GetInstance().getUser();
			Assert.Equal(user.userID, dbUser.userID);
			Assert.Equal(name, dbUser.name);
			Assert.Equal(name, GlobalData.GetInstance().playerProfile.username);
			Assert.Null(UnityEngine.Object.FindObjectOfType<CoverPageController>());
		}

		[Fact]
		public void CreateAccount_NameOver20Utf8BytesIsRefusedWithoutRequest_20BytesAccepted()
		{
			CoverPageController cover = OpenCoverAndSkip();
			int usersBefore = ServerUserCount();

			// 7 Chinese characters: 7 characters but 21 UTF-8 bytes.
			TypeNameAndOk(cover, "中文名字太长了");
			// One second of frames with no end condition gives a request time to show up if one
			// was sent.
			RunUntil(() => false, 1, false);
			Assert.True(cover.uICreateAccount.gameObject.activeSelf);
			UIAlertPopup alert = UIController.getInstance().uIAlertPopup;
			Assert.True(alert != null && alert.isShowing, "the wrong-name alert is shown");
			// The texts shipped with the client are read before the first login.
			Assert.Equal("This name cannot be used. Please choose another.", alert.messageText.text);
			// No ServerRequest, no new server user and no registration: the name was refused on
			// the device.
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<ServerRequest>());
			Assert.Equal(usersBefore, ServerUserCount());
			Assert.False(ServerConnection.GetInstance().isRegister());

			// 6 Chinese characters and 2 letters: exactly 20 bytes, accepted (spaces around are not counted).
			string name = "中文名字太长" + Guid.NewGuid().ToString("N").Substring(0, 2);
			TypeNameAndOk(cover, " " + name + " ");
			RunUntil(() => ServerConnection.GetInstance().isRegister());
			Assert.NotNull(ServerUser(name));
			Assert.False(cover.uICreateAccount.gameObject.activeSelf);
		}

		[Fact]
		public void SecondStart_LogsInWithStoredCredentialsWithoutCreateAccount()
		{
			string name = "J1_" + Guid.NewGuid().ToString("N").Substring(0, 8);
			TypeNameAndOk(OpenCoverAndSkip(), name);
			RunUntil(MainPageShown);
			int usersBefore = ServerUserCount();

			// Quit and start again: only what was saved on the device is read back.
			TestWorld.Quit();
			// PlayerPrefs' private static cache is cleared through reflection so the values are
			// read back from what was saved.
			typeof(PlayerPrefs).GetField("sValues", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			SceneManager.LoadScene(ScreenId.COVER_PAGE);
			CoverPageController cover = CoverPageController.getInstance();
			bool popupSeen = false, openingSeen = false;
			// Each frame notes whether the create-account popup or the opening ever showed.
			RunUntil(MainPageShown, 30, true, () =>
			{
				if (cover != null && cover.uICreateAccount != null)
				{
					popupSeen |= cover.uICreateAccount.gameObject.activeSelf;
					openingSeen |= cover.opening.gameObject.activeSelf && !cover.cover.activeSelf;
				}
			});

			Assert.False(popupSeen, "the create-account popup opened on a device with an account");
			Assert.False(openingSeen, "the opening played again after it was skipped");
			Assert.Equal(usersBefore, ServerUserCount());
			Assert.Equal(name, DB.GetInstance().getUser().name);
			Assert.True(ServerConnection.GetInstance().isLogin());
		}

		[Fact]
		public void AfterTheCoverPage_BackWorksOnTheMainScreensPages()
		{
			MainUIController main = StartToMain();
			Assert.False(EventSystemManager.isHolding, "the cover page's loading indicator still holds the input");
			main.PageShow(MainUIController.MainUIPage.CAMP, true);
			RunUntil(() => main.currentPage == MainUIController.MainUIPage.CAMP && !main.fading);
			main.onClickBack(false);
			RunUntil(MainPageShown, 5);
		}

		[Fact]
		public void ARequestHoldsTheInput_TheEventSystemIsEnabledAgainAfterIt()
		{
			MainUIController main = StartToMain();
			EventSystem eventSystem = main.GetComponent<EventSystem>();
			// The request disables the EventSystem at once; RequestDone then waits for it to end.
			ServerConnection.GetInstance().GetShops();
			Assert.False(eventSystem.enabled);
			RunUntil(RequestDone);
			Assert.True(eventSystem.enabled);
			Assert.Same(eventSystem, EventSystem.current);
		}

		[Fact]
		public void RefusedStaminaPurchase_ShowsTheError_ClosingItLetsTheNextRequestOut()
		{
			UIPlayerInfo playerInfo = StartToMain().uIPlayerInfo;
			// A new user's diamonds pay for ten refills; the eleventh is refused.
			for (int i = 0; i < 10; i++)
			{
				playerInfo.onClickBuy();
				RunUntil(RequestDone);
			}
			Assert.Equal(0, DB.GetInstance().getUser().diamond);
			UIController ui = UIController.getInstance();
			playerInfo.onClickBuy();
			RunUntil(() => ui.uIAlertPopup != null && ui.uIAlertPopup.isShowing);
			Assert.Equal("not enough currency", ui.uIAlertPopup.messageText.text);
			ui.uIAlertPopup.onClickButton();
			// After the alert is closed, the next buy must reach the server and bring the alert
			// again.
			playerInfo.onClickBuy();
			RunUntil(() => ui.uIAlertPopup.isShowing);
		}

		[Fact]
		public void RefusedGoogleLinkage_ReachesItsOwnEvent()
		{
			StartToMain();
			GameObject probeObject = new GameObject("probe");
			ServerSyncTests.EventProbe probe = probeObject.AddComponent<ServerSyncTests.EventProbe>();
			EventManager.GetInstance().addEventListener(ServerEvent.GOOGLE_LINKAGE, probeObject, "OnServerEvent");
			// FB_LINKAGE is registered too, so an event sent under that type would also reach the
			// probe, and the assertions would then see the wrong type.
			EventManager.GetInstance().addEventListener(ServerEvent.FB_LINKAGE, probeObject, "OnServerEvent");
			ServerConnection.GetInstance().GoogleAccountLinkage("google-token");
			RunUntil(() => probe.events.Count > 0);
			Assert.Equal(ServerEvent.GOOGLE_LINKAGE, probe.events[0].type);
			Assert.Equal(ServerEvent.ServerResultCode.ERROR, probe.events[0].result);
		}
	}
}
