/*
 * Exercises the game's loading scene, streaming-asset copy, gacha draw, version label, bug-report
 * mail, reward popup, social-login cancel and login reminders by running the game's own code
 * inside a stepped engine loop. Each test starts from TestWorld.Reset with a fresh temp data
 * folder and a random cipher key in the environment. Dispose quits the world, stops any
 * FakeGameServer and deletes that folder. Time moves only when RunUntil calls EngineLoop.Step, and
 * RunUntil fails the test once its deadline passes. The loading tests seed the local DB file and a
 * FakeGameServer whose dl answers come from a per-test serve function, then read server.Calls back
 * to see which files were fetched.
 */
extern alias GameServerStandIn;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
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
	/// The loading scene and downloads, the gacha, small parts, social login and local
	/// notifications, each through the first commit's own code as the game joins it.
	/// </summary>
	public class LoadingGachaAndSmallPartsTests : IDisposable
	{
		/// <summary>
		/// Registered with a builder that creates nothing, so a test can change scenes without
		/// adding objects. The version-label test loads it to show that the Version2 object
		/// outlives a scene load.
		/// </summary>
		const string EMPTY_SCENE = "LoadingGachaTests.Empty";

		/// <summary>
		/// Records every CustomEvent passed to OnEvent. The listener is registered by the method
		/// name as a string, so renaming OnEvent breaks the link without a compile error.
		/// </summary>
		public class EventProbe : MonoBehaviour
		{
			public List<CustomEvent> events = new List<CustomEvent>();

			void OnEvent(CustomEvent e)
			{
				events.Add(e);
			}
		}

		/// <summary>
		/// Only the registered MAIN_SCREEN builder adds this component. Finding it is how the tests
		/// see that the loading scene has switched to the next scene.
		/// </summary>
		public class NextSceneMarker : MonoBehaviour
		{
		}

		/// <summary>
		/// Unique for each test instance. It goes to the game through GAME_CIPHER_KEY and to
		/// FakeGameServer, so both sides use the same key.
		/// </summary>
		readonly string key = "test-" + Guid.NewGuid().ToString("N");
		/// <summary>
		/// A fresh temp folder for each instance, used as the persistent data path. Dispose deletes
		/// it recursively.
		/// </summary>
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "j19-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Only StartLoadingToMain sets this. It stays null in the other tests, hence the null
		/// check in Dispose.
		/// </summary>
		FakeGameServer server;

		/// <summary>
		/// Resets the engine world and points the game at this instance's data folder and key
		/// before any test touches DB or a server.
		/// </summary>
		public LoadingGachaAndSmallPartsTests()
		{
			TestWorld.Reset();
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
			Environment.SetEnvironmentVariable("GAME_CIPHER_KEY", key);
			SceneManager.Register(EMPTY_SCENE, () => { });
		}

		/// <summary>
		/// Quits the world before the folder is deleted. The delete swallows every exception, so a
		/// file still held open cannot fail the test.
		/// </summary>
		public void Dispose()
		{
			TestWorld.Quit();
			if (server != null)
				server.Dispose();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_CIPHER_KEY", null);
			try { Directory.Delete(dataPath, true); } catch (Exception) { }
		}

		/// <summary>
		/// Returns the lowercase hex MD5 of the UTF-8 text, two characters per byte, so the 16-byte
		/// hash becomes a 32-character name. SeedDB names the DB file this way from "db".
		/// </summary>
		static string Md5(string text)
		{
			using (MD5 md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(text)).Select(b => b.ToString("x2")));
		}

		// The local DB as the login sync leaves it (the store file DB reads at start).
		void SeedDB(string tablesJson)
		{
			Directory.CreateDirectory(dataPath);
			// The argument is wrapped in braces, so callers pass comma-joined "table":[...] pairs
			// without the outer object.
			File.WriteAllText(Path.Combine(dataPath, Md5("db")), "{" + tablesJson + "}");
		}

		/// <summary>
		/// Builds one resource row in pack 1, version 1, platform common. Its size is the UTF-8
		/// byte count of the content, e.g. 10 for the tutorial.json text, so a shorter answer no
		/// longer matches the listed size.
		/// </summary>
		static string Resource(int id, string file, string content)
		{
			return "{\"resourceID\":" + id + ",\"packID\":1,\"file\":\"" + file + "\",\"version\":1,\"size\":" + Encoding.UTF8.GetByteCount(content) + ",\"platform\":\"common\"}";
		}

		/// <summary>
		/// Checks done before every frame, so a condition that is already true costs no frame.
		/// Otherwise it steps one frame and sleeps 1 ms, which lets the server's threads make
		/// progress. It fails with what in the message once seconds have passed.
		/// </summary>
		static void RunUntil(Func<bool> done, double seconds, string what)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < seconds, what + " did not happen within " + seconds + " s");
				EngineLoop.Step();
				Thread.Sleep(1);
			}
		}

		// The main screen's texts and the login's resource on the server; the local DB lists them.
		readonly Dictionary<string, string> files = new Dictionary<string, string>
		{
			{ "text.json", "{\"HELLO\":\"Hello\"}" },
			{ "tutorial.json", "[{\"id\":1}]" },
			{ "hero_7_profile.lz4", "PROFILE-BYTES-OF-HERO-7" },
		};

		// Each download takes a while (serve's answer), so the frames in between show its progress.
		UILoadingController StartLoadingToMain(Func<string, string> serve)
		{
			// Lists every entry of files as resources 1 to 3 and adds two group-1 tutorial rows.
			// Their texts, TIP_FLICK and TIP_AIM, are the tips the loading popup may show.
			SeedDB("\"resource\":[" + string.Join(",", files.Select((f, i) => Resource(i + 1, f.Key, f.Value))) + "],"
				+ "\"tutorial\":[{\"id\":5,\"gid\":1,\"title\":\"Flick\",\"texts\":[\"TIP_FLICK\"]},{\"id\":6,\"gid\":1,\"title\":\"Aim\",\"texts\":[\"TIP_AIM\"]}]");
			// Every call waits 100 ms before it is answered. Only dl calls get content, from serve
			// keyed by the file query parameter; every other path gets null.
			server = new FakeGameServer(key, call =>
			{
				Thread.Sleep(100);
				return call.path == "dl" ? serve(call.query["file"]) : null;
			});
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
			// The login listed one resource to fetch before the main screen.
			GlobalData.GetInstance().loginDLC = new ResourceData(new List<ResourceContentData> { DB.GetInstance().getDLContentByFile("hero_7_profile.lz4") });
			// The main screen builder only creates a marker object, so the switch can be seen
			// without loading the real main scene.
			SceneManager.Register(ScreenId.MAIN_SCREEN, () => new GameObject("MainScreen").AddComponent<NextSceneMarker>());

			// Asks AutoFade to load the main screen. The loading scene with its
			// UILoadingController appears first and does the downloads.
			AutoFade.LoadLevelAsync(ScreenId.MAIN_SCREEN, 0f, 0f, Color.black, true, null, true);
			RunUntil(() => UnityEngine.Object.FindObjectOfType<UILoadingController>() != null, 5, "the loading scene");
			return UnityEngine.Object.FindObjectOfType<UILoadingController>();
		}

		List<string> Downloads()
		{
			// Returns the files requested on the dl path in call order, with repeats, so a second
			// fetch of one file shows up twice.
			return server.Calls.Where(c => c.path == "dl").Select(c => c.query["file"]).ToList();
		}

		[Fact]
		public void LoadingScene_DownloadsTheNextScenesAssets_ShowingProgressAndATip_ThenSwitchesToIt()
		{
			// Serves each known file in full and returns null for any other name.
			UILoadingController loading = StartLoadingToMain(file => files.ContainsKey(file) ? files[file] : null);
			List<string> fileCounts = new List<string>();
			List<int> percents = new List<int>();
			HashSet<string> tips = new HashSet<string>();
			RunUntil(() =>
			{
				// Samples only the frames where the download popup is up and already shows a file
				// count.
				if (loading != null && loading.uIDownloading.isShowing && loading.uIDownloading.fileText.text != string.Empty)
				{
					fileCounts.Add(loading.uIDownloading.fileText.text);
					percents.Add(int.Parse(loading.uIDownloading.loadingText.text.TrimEnd('%')));
					// A tap on the tip shows another one, drawn from all of them.
					tips.Add(loading.uIDownloading.pageText.text);
					loading.uIDownloading.onClickButton();
				}
				// The loop ends on the first frame in which the main screen's marker exists.
				return UnityEngine.Object.FindObjectOfType<NextSceneMarker>() != null;
			}, 20, "the switch to the main screen");

			// Three files queued for the main screen (its texts and the login's resource), each fetched once.
			Assert.Equal(new[] { "hero_7_profile.lz4", "text.json", "tutorial.json" }, Downloads().OrderBy(f => f));
			// The popup counted the files through and its percentage only went up.
			Assert.Equal(new[] { "( 1/3)", "( 2/3)", "( 3/3)" }, fileCounts.Distinct());
			// Progress must never drop between samples. With three files the first sample must be
			// below 34 and the last at least 66; e.g. 10, 33, 66, 100 passes.
			Assert.True(percents.Zip(percents.Skip(1), (a, b) => a <= b).All(x => x) && percents[0] < 34 && percents.Last() >= 66, "progress: " + string.Join(",", percents));
			Assert.Equal(new[] { "TIP_AIM", "TIP_FLICK" }, tips.OrderBy(t => t));
			// The downloads are stored and readable by name; the login resource list is used up.
			Assert.Equal(files["text.json"], AssetBundleController.GetInstance().GetJSText("text"));
			// The login resource is read back by its full file name through DLC.Loader, while
			// text.json above is read as "text" without its extension.
			Assert.Equal(files["hero_7_profile.lz4"], Encoding.UTF8.GetString(DLC.Loader.GetBytes("hero_7_profile.lz4")));
			Assert.Null(GlobalData.GetInstance().loginDLC);
			// The loading controller is gone once the switch is done.
			Assert.Null(UnityEngine.Object.FindObjectOfType<UILoadingController>());
		}

		[Fact]
		public void LoadingScene_ACutShortDownloadIsNotKept_AndTheErrorMessagesRetryFetchesItBeforeTheSwitch()
		{
			// Counts the requests for tutorial.json. Interlocked is needed because the server
			// answers on its own thread. The first request gets 3 bytes instead of 10; later
			// requests get the whole file.
			int tutorialTries = 0;
			UILoadingController loading = StartLoadingToMain(file =>
				file == "tutorial.json" && Interlocked.Increment(ref tutorialTries) == 1 ? files[file].Substring(0, 3) : files[file]);
			// Waits for the error popup instead of the switch.
			RunUntil(() => loading.uIAlertPopup != null && loading.uIAlertPopup.isShowing, 20, "the download error message");

			// Before the retry there is no switch, the short tutorial reads as empty text, and the
			// files that arrived whole are already stored.
			Assert.Null(UnityEngine.Object.FindObjectOfType<NextSceneMarker>());
			Assert.Equal(string.Empty, AssetBundleController.GetInstance().GetJSText("tutorial"));
			Assert.Equal(files["text.json"], AssetBundleController.GetInstance().GetJSText("text"));

			// Pressing the popup's button starts the retry.
			loading.uIAlertPopup.onClickButton();
			RunUntil(() => UnityEngine.Object.FindObjectOfType<NextSceneMarker>() != null, 20, "the switch after the retry");
			// Only the failed file was fetched again.
			Assert.Equal(new[] { "hero_7_profile.lz4", "text.json", "tutorial.json", "tutorial.json" }, Downloads().OrderBy(f => f));
			// After the retry the full tutorial text is stored.
			Assert.Equal(files["tutorial.json"], AssetBundleController.GetInstance().GetJSText("tutorial"));
		}

		[Fact]
		public void StreamingAssetCopy_CopiesTheListedBundledFilesOnce_AndIndexesThemForTheLoader()
		{
			// A streaming-assets folder with one bundle under bundles, the dlc.dlc list, and
			// readme.txt, which is not listed and must not be indexed.
			string streaming = Path.Combine(dataPath, "streaming");
			Directory.CreateDirectory(Path.Combine(streaming, "bundles"));
			File.WriteAllText(Path.Combine(streaming, "bundles", "stage_prefab_2048_dxt"), "STAGE-PREFABS");
			File.WriteAllText(Path.Combine(streaming, "dlc.dlc"), "DLC-LIST");
			File.WriteAllText(Path.Combine(streaming, "readme.txt"), "not listed");
			// Points the copy at this folder. The finally block clears it again.
			Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH", streaming);
			GameObject host = new GameObject("host");
			try
			{
				int done = 0;
				// The host component runs the copy, and done counts the completion callbacks.
				PreDownload.CopyStreamingAssets(host.AddComponent<NextSceneMarker>(), () => done++);
				RunUntil(() => done == 1, 5, "the copy");

				Assert.Equal("STAGE-PREFABS", Encoding.UTF8.GetString(DLC.Loader.GetBytes("stage_prefab_2048_dxt")));
				Assert.Equal("DLC-LIST", Encoding.UTF8.GetString(DLC.Loader.GetBytes("dlc.dlc")));
				// The copied bundle is entered in the DB with version 0.
				Assert.Equal(0, DB.GetInstance().GetDLC("stage_prefab_2048_dxt", 0).version);
				Assert.Null(DLC.Loader.GetBytes("readme.txt"));

				// The same client version again: nothing is copied over the stored files.
				File.WriteAllText(Path.Combine(streaming, "dlc.dlc"), "NEWER");
				PreDownload.CopyStreamingAssets(host.GetComponent<NextSceneMarker>(), () => done++);
				// The second call calls back before it returns, because done is already 2 without
				// any frame being stepped.
				Assert.Equal(2, done);
				Assert.Equal("DLC-LIST", Encoding.UTF8.GetString(DLC.Loader.GetBytes("dlc.dlc")));
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_STREAMING_ASSETS_PATH", null);
				UnityEngine.Object.Destroy(host);
			}
		}

		[Fact]
		public void Gacha_ADrawFromThePage_SkipsTheAnimation_AndTheResultPageShowsTheDrawnHeroes()
		{
			// A new player on the game-server stand-in: the data set's ten-draw costs 45 of his 50 diamonds.
			TestWorld.UseServerStandIn();
			// The user is created under the store lock, as is every other use of GS.Store in these
			// tests.
			GS.UserState user;
			lock (GS.Store.Lock)
				user = GS.NewUser.Create("Drawer", "test");
			// The game logs in with the stored UserId and Secret.
			PlayerPrefs.SetInt("UserId", user.userID);
			PlayerPrefs.SetString("Secret", user.secret);
			ServerConnection.GetInstance().MemberLogin();
			// Login counts as finished only after the sync has filled the local DB user.
			RunUntil(() => ServerConnection.GetInstance().PassedLogin() && DB.GetInstance().getUser() != null, 10, "the login");
			SceneManager.LoadScene(ScreenId.MAIN_SCREEN);
			MainUIController main = MainUIController.GetInstance();
			// Waits for the home page and the end of its fade before any page change.
			RunUntil(() => main.currentPage == MainUIController.MainUIPage.MAIN && !main.fading, 5, "the home page");

			main.PageShow(MainUIController.MainUIPage.GACHA);
			RunUntil(() => !main.fading, 5, "the gacha page");
			UIGacha_MainUICanvas page = (UIGacha_MainUICanvas)main.currentCanvas;
			// This controller belongs to the gacha page. A different instance later means the draw
			// animation has started.
			GachaController prefabController = GachaController.getInstance();
			// Bag IDs from before the draw, so the drawn heroes can be told apart afterwards.
			List<int> before = DB.GetInstance().getBag(user.userID, true).Select(x => x.bagID).ToList();
			// Presses the last button in the category list. The cost and draw count checked below
			// are those of the ten-draw.
			page.categoryContainer_RT.GetComponentsInChildren<Button>().Last().onClick.Invoke();
			RunUntil(() => GachaController.getInstance() != prefabController, 15, "the gacha animation");
			lock (GS.Store.Lock)
				Assert.Equal(5, GS.P.Int(user.Row, "diamond"));

			// The skip works once the bean drops (after the first half second of the animation).
			GachaController gacha = GachaController.getInstance();
			for (int i = 0; i < 60; i++)
				EngineLoop.Step();
			gacha.OnClicked_Skip();
			RunUntil(() => main.currentPage == MainUIController.MainUIPage.GACHA_RESULT && !main.fading, 5, "the result page");

			// Unity's overloaded equality makes a destroyed object compare equal to null, so this
			// checks that the animation object was destroyed.
			Assert.True(gacha == null, "the animation is closed");
			UIGachaResult_MainUICanvas result = (UIGachaResult_MainUICanvas)main.currentCanvas;
			SlotIcon[] icons = result.slotIconContainer_RT.GetComponentsInChildren<SlotIcon>();
			// Bag IDs that are new since the draw.
			List<int> drawn = DB.GetInstance().getBag(user.userID, true).Select(x => x.bagID).Except(before).ToList();
			Assert.Equal(10, drawn.Count);
			// Each drawn hero has one icon on the result page; both lists are compared sorted by
			// bag ID.
			Assert.Equal(drawn.OrderBy(x => x), icons.Select(i => i.data.heroData.bagID).OrderBy(x => x));
			// The label is GACHA_RESULT_TEXT formatted with the count 10.
			Assert.Equal(string.Format(StringDefine.GACHA_RESULT_TEXT, 10), result.result_Label.text);
			// Back goes to the gacha page, not home.
			result.OnClicked_OK();
			RunUntil(() => !main.fading, 5, "the way back");
			Assert.Equal(MainUIController.MainUIPage.GACHA, main.currentPage);
		}

		[Fact]
		public void SmallParts_VersionLabelFollowsTheSync_MailLinkIsEscaped_AndNoRewardedVideoIsOffered()
		{
			// The cover page's version label is kept across scene loads.
			SceneManager.LoadScene(ScreenId.COVER_PAGE);
			SceneManager.LoadScene(EMPTY_SCENE);
			// The label object is found after the empty scene has replaced the cover page.
			Version2 version = UnityEngine.Object.FindObjectOfType<Version2>();
			Assert.NotNull(version);
			DB db = DB.GetInstance();
			// Runs syncDB as a coroutine on the DB, with a sync reply that holds only a version
			// and a null second argument.
			db.StartCoroutine(db.syncDB(JsonUtility.FromJson<SyncReturnData>("{\"version\":\"2.3.1\"}"), null));
			// The label is filled on a later frame, not during the call.
			RunUntil(() => version.myText.text != null && version.myText.text != string.Empty, 5, "the version label");
			// The label reads "Version " followed by the synced version.
			Assert.Equal("Version 2.3.1", version.myText.text);

			// The bug-report mail: subject and body escaped with %20 for spaces (not '+').
			GlobalData.GetInstance().playerProfile.userId = 7;
			// OpenURL writes its URL to the console, so the console is captured and restored in
			// finally even if EmailUs throws.
			TextWriter console = Console.Out;
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			try { SendMail.EmailUs("The shop froze", "/tmp/a b.log"); }
			finally { Console.SetOut(console); }
			// Exactly one captured line may hold the OpenURL call.
			string url = log.ToString().Split('\n').Single(l => l.Contains("Application.OpenURL: ")).Trim();
			// Brackets, spaces, colons, slashes and newlines are percent-encoded in lowercase hex,
			// e.g. a space as %20, '[' as %5b and a newline as %0a.
			Assert.StartsWith("Application.OpenURL: mailto:" + SendMail.receiver + "?subject=%5bBug%20Report%5d%20from%207&body=The%20shop%20froze%0a", url);
			Assert.Contains("%0a%0auserID%3a%207%0a", url);
			// The attachment path "/tmp/a b.log" ends the URL with its slashes and its space
			// encoded.
			Assert.EndsWith("&Attachment=%2ftmp%2fa%20b.log", url);
			Assert.DoesNotContain("+", url);

			// No ad SDK: the reward popup hides its video button and offers OK alone.
			MainUIRewardVideoPopup popup = new GameObject("RewardVideo").AddComponent<MainUIRewardVideoPopup>();
			// The video button is turned on first, so that hiding it can be observed.
			popup.watchVideoButton_GO.SetActive(true);
			popup.SetupAndShow(new UserAssetCollection(), null);
			Assert.False(popup.watchVideoButton_GO.activeSelf);
			// Only the first of the popup's two buttons stays active.
			MainUIGeneralPopup_ButtonControl buttons = popup.GetComponentInChildren<MainUIGeneralPopup_ButtonControl>();
			Assert.True(buttons.button01.gameObject.activeSelf);
			Assert.False(buttons.button02.gameObject.activeSelf);
		}

		[Fact]
		public void SocialLoginAndNotifications_FacebookLoginReportsTheCancel_AndLoginRemindersAreReplacedNotStacked()
		{
			GameObject probeObject = new GameObject("probe");
			EventProbe probe = probeObject.AddComponent<EventProbe>();
			// Sends LOGIN events to the probe object's OnEvent.
			EventManager.GetInstance().addEventListener(ServerEvent.LOGIN, probeObject, "OnEvent");

			ServerConnection.GetInstance().WebCallFBLogin();
			// One frame after the call the cancel has been delivered.
			EngineLoop.Step();

			// Exactly one event arrived, and it is a ServerEvent.
			ServerEvent login = (ServerEvent)Assert.Single(probe.events);
			Assert.Equal(ServerEvent.ServerResultCode.ERROR, login.result);
			Assert.Equal((int)ServerErrorCode.CANCEL_LOGIN, login.error.errorCode);
			Assert.Equal(ErrorHandler.ErrorHandle.HANDLE_BY_YOURSELF, login.error.errorHandleCode);
			UnityEngine.Object.Destroy(probeObject);

			// Each login pushes the four absence reminders forward: the old ones are cancelled.
			ServerConnection.GetInstance().ResetLoginNotification();
			int first3Days = PlayerPrefs.GetInt("LOGIN_3_DAYS", 0);
			ServerConnection.GetInstance().ResetLoginNotification();
			IList<UM_LocalNotification> kept = UM_NotificationController.instance.LocalNotifications;
			// After two resets four reminders remain, not eight.
			Assert.Equal(4, kept.Count);
			Assert.DoesNotContain(kept, n => n.Id == first3Days);
			// The current reminder IDs are read back from the PlayerPrefs keys that the reset
			// stores.
			UM_LocalNotification reminder3 = kept.Single(n => n.Id == PlayerPrefs.GetInt("LOGIN_3_DAYS", 0));
			Assert.Equal(StringDefine.NOTICE_3_DAYS_LOGIN_TITLE, reminder3.Title);
			// The fire date is three days ahead, less the time the test has taken. The 2.99 lower
			// bound allows about 14 minutes.
			Assert.InRange((reminder3.FireDate - DateTime.Now).TotalDays, 2.99, 3.0);
			Assert.InRange((kept.Single(n => n.Id == PlayerPrefs.GetInt("LOGIN_30_DAYS", 0)).FireDate - DateTime.Now).TotalDays, 29.99, 30.0);
		}
	}
}
