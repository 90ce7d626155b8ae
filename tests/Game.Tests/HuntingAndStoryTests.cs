extern alias GameServerStandIn;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SmartCity.Socket.Data;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using GS = GameServerStandIn::GameServer;

namespace GameTests
{
	/// <summary>
	/// The hunting lobby of two players against the server stand-in's hunting socket, driven
	/// through UIHuntingController, TempSocket and HuntingAPI as the hunting pages call them.
	/// The shared random seeds, reserve heroes, the team's and the boss's fall and give up of TempSceneController_Hunter, its HUD's slots and chat, its damage and hurt. A story script played by
	/// StoryDialogueHandler on the registered story scene.
	/// </summary>
	public class HuntingAndStoryTests : IDisposable
	{
		const int BOSS_STAGE = 901;
		const string LOADING_MARK = "HuntingAndStoryLoading";

		readonly string dataPath = Path.Combine(Path.GetTempPath(), "j16-" + Guid.NewGuid().ToString("N"));
		readonly List<Device> devices = new List<Device>();
		Device current;
		int loadingScenes;

		public HuntingAndStoryTests()
		{
			TestWorld.Reset();
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
			Directory.CreateDirectory(dataPath);
			// The loading scene only records that it was reached (the scene after it is another job).
			SceneManager.Register(ScreenId.LOADING_SCREEN, () => { loadingScenes++; new GameObject(LOADING_MARK); });
			SceneManager.Register("HuntingAndStoryEmpty", () => { });
		}

		public void Dispose()
		{
			Use(null);
			SceneManager.LoadScene("HuntingAndStoryEmpty");
			runtimeField.SetValue(null, new UIHuntingController.Runtime());
			foreach (SocketController socket in UnityEngine.Object.FindObjectsOfType<SocketController>())
				socket.disconnect();
			List<MonoBehaviour> singletons = new List<MonoBehaviour>();
			foreach (Device d in devices)
				singletons.AddRange(new MonoBehaviour[] { d.socket, d.temp, d.controller }.Where(m => m != null));
			foreach (Device d in devices)
				if (d.socket != null)
					d.socket.disconnect();
			singletons.AddRange(UnityEngine.Object.FindObjectsOfType<SocketController>());
			singletons.AddRange(UnityEngine.Object.FindObjectsOfType<TempSocket>());
			singletons.AddRange(UnityEngine.Object.FindObjectsOfType<UIHuntingController>());
			singletons.AddRange(UnityEngine.Object.FindObjectsOfType<ServerConnection>());
			singletons.AddRange(UnityEngine.Object.FindObjectsOfType<DB>());
			singletons.AddRange(UnityEngine.Object.FindObjectsOfType<RuntimeDBListener>());
			singletons.AddRange(UnityEngine.Object.FindObjectsOfType<ServerRequest>());
			singletons.AddRange(UnityEngine.Object.FindObjectsOfType<TimerController>());
			foreach (MonoBehaviour m in singletons)
				UnityEngine.Object.Destroy(m.gameObject);
			EngineLoop.Step();
			RuntimeData.Reset();
			PlayerPrefs.DeleteAll();
			GlobalData.GetInstance().paramToNextScene = null;
			Environment.SetEnvironmentVariable("GAME_SOCKET_URL", null);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			try { Directory.Delete(dataPath, true); } catch (Exception) { }
		}

		static void Pump(Func<bool> done, string what)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 10, what + " did not happen within 10 s");
				EngineLoop.Step();
				Thread.Sleep(2);
			}
		}

		#region hunting lobby

		/// <summary>
		/// One player's device. The hunting client is singletons (SocketController, TempSocket,
		/// UIHuntingController and its runtime, the signed-in user and token); two devices in one
		/// process take turns: Use swaps those in, and the other device's socket is disabled so its
		/// messages wait (in order) until it runs again. Its objects survive the other's scene loads.
		/// </summary>
		class Device
		{
			public int userId;
			public string token;
			public int teamId;
			public SocketController socket;
			public TempSocket temp;
			public UIHuntingController controller;
			public UIHuntingController.Runtime runtime = new UIHuntingController.Runtime();
		}

		static readonly FieldInfo socketInstance = typeof(SocketController).GetField("mInstance", BindingFlags.Static | BindingFlags.NonPublic);
		static readonly FieldInfo tempInstance = typeof(TempSocket).GetField("__instance", BindingFlags.Static | BindingFlags.NonPublic);
		static readonly FieldInfo controllerInstance = typeof(UIHuntingController).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic);
		static readonly FieldInfo runtimeField = typeof(UIHuntingController).GetField("runtime", BindingFlags.Static | BindingFlags.NonPublic);
		static readonly FieldInfo tokenField = typeof(ServerConnection).GetField("mToken", BindingFlags.Instance | BindingFlags.NonPublic);

		void Use(Device next)
		{
			if (current != null)
			{
				current.socket = (SocketController)socketInstance.GetValue(null);
				current.temp = (TempSocket)tempInstance.GetValue(null);
				current.controller = (UIHuntingController)controllerInstance.GetValue(null);
				current.runtime = UIHuntingController.GetRuntime();
				foreach (Component c in new Component[] { current.temp, current.controller })
					if (c != null)
						UnityEngine.Object.DontDestroyOnLoad(c.gameObject);
				if (current.socket != null)
					current.socket.enabled = false;
			}
			current = next;
			if (next == null)
				return;
			socketInstance.SetValue(null, next.socket);
			tempInstance.SetValue(null, next.temp);
			controllerInstance.SetValue(null, next.controller);
			runtimeField.SetValue(null, next.runtime);
			GlobalData.GetInstance().playerProfile.userId = next.userId;
			tokenField.SetValue(ServerConnection.GetInstance(), next.token);
			if (next.socket != null)
				next.socket.enabled = true;
		}

		/// <summary>
		/// A new player on the stand-in server (its HTTP API and hunting socket start once per run).
		/// The first player logs in on this device (the login's sync fills the local data the battle
		/// start reads); the others get a session token as their own devices' logins would.
		/// </summary>
		Device NewPlayer(string name)
		{
			TestWorld.UseServerStandIn();
			Device d = new Device();
			GS.UserState user;
			lock (GS.Store.Lock)
			{
				user = GS.NewUser.Create(name, "test");
				d.userId = user.userID;
				d.teamId = GS.HuntingData.FirstTeam(user);
			}
			if (devices.Count == 0)
			{
				PlayerPrefs.SetInt("UserId", user.userID);
				PlayerPrefs.SetString("Secret", user.secret);
				PlayerPrefs.Save();
				ServerConnection.GetInstance().MemberLogin();
				Pump(() => ServerConnection.GetInstance().PassedLogin() && DB.GetInstance().getUser() != null, "login");
				d.token = ServerConnection.GetInstance().token;
			}
			else
			{
				DateTime expire;
				lock (GS.Store.Lock)
					d.token = GS.Sessions.NewToken(user.userID, out expire);
			}
			devices.Add(d);
			return d;
		}

		/// <summary>Signs the current device in (as the hunting pages open) and opens the boss's lobby.</summary>
		LobbyInfo SignInAndOpenLobby(int stage = BOSS_STAGE)
		{
			bool ready = false;
			UIHuntingController.GetInstance().Connect(() => ready = true);
			Pump(() => ready, "sign in and district");
			// The boss chosen on the chapter page, the lobby the home page asks for, the team picked there.
			UIHuntingController.Runtime runtime = UIHuntingController.GetRuntime();
			runtime.currentHuntingData = runtime.huntingDatas.Single(x => x.stageId == stage);
			LobbyInfo lobby = null;
			new HuntingAPI.GetLobby(runtime.currentHuntingData.stageData, info => lobby = info);
			Pump(() => lobby != null, "lobby info");
			runtime.currentLobbyInfo = lobby;
			runtime.currentTeamID = current.teamId;
			return lobby;
		}

		static RoomUser Member(int userId)
		{
			RoomInfo info = UIHuntingController.GetRuntime().currentRoomInfo;
			return info == null || info.room == null ? null : info.room.users.FirstOrDefault(u => u != null && u.userID == userId);
		}

		[Fact]
		public void Lobby_ACreatesAndInvites_BJoinsFromTheInvitation_BothReady_AStarts_BothGetTheBattleWithOneSeed()
		{
			Device a = NewPlayer("Ann");
			Device b = NewPlayer("Bob");
			Use(b);
			LobbyInfo lobbyB = SignInAndOpenLobby();
			Assert.Equal(0, lobbyB.districtInfo.inviteCount);

			Use(a);
			LobbyInfo lobbyA = SignInAndOpenLobby();
			Assert.Equal(BOSS_STAGE, lobbyA.stageID);
			Assert.Equal(3, lobbyA.districtInfo.remainTimes);
			RoomInfo created = null;
			new HuntingAPI.CreateRoom(false, true, false, a.teamId, roomInfo => { UIHuntingController.GetRuntime().SetupRoomInfo(roomInfo); created = roomInfo; });
			Pump(() => created != null, "room created");
			string roomID = created.room.roomID;
			Assert.True(UIHuntingController.GetRuntime().isInRoom);
			Assert.Equal(a.userId, created.room.leader);
			RoomUser invited = null;
			new HuntingAPI.InviteFriend(new UIFriendData(new FriendData { userID = b.userId, card = new BagHeroes() }), user =>
			{
				UIHuntingController.GetRuntime().InvitedFriend(user.userID);
				invited = user;
			});
			Pump(() => invited != null, "friend invited");
			Assert.Equal(new[] { b.userId }, UIHuntingController.GetRuntime().GetInvitedFriendIDs());

			// B, still on the lobby's page, counts the pushed invitation at once.
			Use(b);
			Pump(() => lobbyB.districtInfo.inviteCount == 1, "the invitation counted");
			List<UIHuntingFriendInvitationData> invitations = null;
			new HuntingAPI.GetInvitation(list => invitations = list);
			Pump(() => invitations != null, "invitations");
			UIHuntingFriendInvitationData invitation = Assert.Single(invitations);
			Assert.Equal(roomID, invitation.invitationRoomID);
			Assert.Equal(a.userId, invitation.friendUserID);
			RoomInfo joined = null;
			new HuntingAPI.JoinRoom(b.teamId, invitation.invitationRoomID, roomInfo => { UIHuntingController.GetRuntime().SetupRoomInfo(roomInfo); joined = roomInfo; });
			Pump(() => joined != null, "room joined");
			Assert.False(Member(b.userId).ready);
			UIHuntingController.GetInstance().Ready();
			Pump(() => Member(b.userId).ready, "B ready in B's room info");

			Use(a);
			// A's room info follows the pushes: B came in, then B got ready.
			Pump(() => Member(b.userId) != null && Member(b.userId).ready, "B ready in A's room info");
			UIHuntingController.GetInstance().StartBattle();
			Pump(() => loadingScenes == 1 && !AutoFade.Fading, "A's battle start");
			HunterGameData battleA = StageDataLoader.GetInstance().GetGameData() as HunterGameData;
			Assert.Equal(ScreenId.HUNTER, ((SwitchSceneParam)GlobalData.GetInstance().paramToNextScene).nextScene);

			Use(b);
			Pump(() => loadingScenes == 2 && !AutoFade.Fading, "B's battle start");
			HunterGameData battleB = StageDataLoader.GetInstance().GetGameData() as HunterGameData;
			Assert.Equal(ScreenId.HUNTER, ((SwitchSceneParam)GlobalData.GetInstance().paramToNextScene).nextScene);

			Assert.NotSame(battleA, battleB);
			foreach (HunterGameData battle in new[] { battleA, battleB })
			{
				Assert.Equal(new[] { a.userId, b.userId }, battle.users.Where(u => u != null).Select(u => u.userID));
				Assert.Equal(0, battle.userMove);
				Assert.Equal(100, battle.seed.Count);
				// No two heroes of the battle share an id: a turn's sync restores each seat's heroes by id.
				List<int> heroIds = battle.users.Where(u => u != null).SelectMany(u => u.stageHero).Select(h => h.stageHeroID).ToList();
				Assert.Equal(heroIds.Count, heroIds.Distinct().Count());
			}
			Assert.Equal(battleA.seed, battleB.seed);
		}

		/// <summary>A new room of the current device's player (joinable after the start when midJoin).</summary>
		RoomInfo CreateRoom(Device d, bool midJoin)
		{
			RoomInfo created = null;
			new HuntingAPI.CreateRoom(false, true, midJoin, d.teamId, roomInfo => { UIHuntingController.GetRuntime().SetupRoomInfo(roomInfo); created = roomInfo; });
			Pump(() => created != null, "room created");
			return created;
		}

		[Fact]
		public void Lobby_ALeaderAlone_SeesTheStartButton_AndStartsTheBattle()
		{
			Device a = NewPlayer("Solo");
			Use(a);
			SignInAndOpenLobby();
			CreateRoom(a, false);
			// The lobby page of the main scene (after the login's downloads).
			SceneManager.LoadScene(ScreenId.MAIN_SCREEN);
			MainUIController main = MainUIController.GetInstance();
			Pump(() => main.currentPage == MainUIController.MainUIPage.MAIN && !main.fading, "home page");
			main.PageShow(MainUIController.MainUIPage.HUNTING_LOBBY, true);
			Pump(() => main.currentCanvas is UIHuntingLobby_MainUICanvas && main.currentCanvas.isShown && !main.fading, "lobby page");
			UIHuntingLobby_MainUICanvas lobby = (UIHuntingLobby_MainUICanvas)main.currentCanvas;

			Assert.True(lobby.startButton_GO.activeSelf);
			Assert.False(lobby.readyButton_GO.activeSelf);
			lobby.OnClicked_Start();
			Pump(() => loadingScenes == 1 && !AutoFade.Fading, "the battle start");
			Assert.Equal(ScreenId.HUNTER, ((SwitchSceneParam)GlobalData.GetInstance().paramToNextScene).nextScene);
		}

		[Fact]
		public void HomePage_ATeamBehindOneWithoutLeader_LightsItsOwnPlaceAmongTheShownTeams()
		{
			Device a = NewPlayer("Dots");
			Use(a);
			// Team 1 keeps its leader, team 2 stays empty, team 3 gets the other starting heroes.
			List<Team> teams = ServerConnection.GetInstance().GetTeamList();
			List<BagHeroes> starting = teams[0].heroes;
			teams[0].heroes = starting.Take(1).ToList();
			teams[2].heroes = starting.Skip(1).ToList();
			ServerConnection.GetInstance().SetTeam(teams);
			Pump(() => ServerConnection.GetInstance().GetTeamList()[2].heroes.Count > 0, "the teams set");
			SceneManager.LoadScene(ScreenId.MAIN_SCREEN);
			MainUIController main = MainUIController.GetInstance();
			Pump(() => main.currentPage == MainUIController.MainUIPage.MAIN && !main.fading, "home page");
			main.PageShow(MainUIController.MainUIPage.HUNTING_CHAPTER_SELECTION, true);
			Pump(() => main.currentCanvas is UIHuntingChapterSelection_MainUICanvas && main.currentCanvas.isShown && !main.fading, "hunting chapters");
			UnityEngine.Object.FindObjectsOfType<UIHuntingBanner>().First(b => b.gameObject.activeInHierarchy).GetComponent<Button>().onClick.Invoke();
			Pump(() => main.currentCanvas is UIHuntingHome_MainUICanvas && main.currentCanvas.isShown && !main.fading, "hunting home");

			// Two teams are shown: two dots on each card, the card's own one lit.
			Color lit = Common.Hex2Color("#94672c");
			UIHuntingHome_MyTeam_SnapViewObject[] cards = main.currentCanvas.GetComponentsInChildren<UIHuntingHome_MyTeam_SnapViewObject>();
			Assert.Contains(cards, c => c.snapViewIndex == 1);
			foreach (UIHuntingHome_MyTeam_SnapViewObject card in cards)
			{
				Image[] dots = card.dotContainer_RT.GetComponentsInChildren<Image>().Where(x => x.transform.parent == card.dotContainer_RT).ToArray();
				Assert.Equal(new[] { card.snapViewIndex == 0, card.snapViewIndex == 1 }, dots.Select(x => x.color == lit));
			}
		}

		/// <summary>The battle's turn messages of a type that the current device's socket gets.</summary>
		static List<Dictionary<string, object>> Listen(string type)
		{
			List<Dictionary<string, object>> got = new List<Dictionary<string, object>>();
			SocketController.instance.setCallback(type, data => got.Add((Dictionary<string, object>)((Dictionary<string, object>)MiniJSON.Json.Deserialize(data))["room"]));
			return got;
		}

		/// <summary>Frames for half a second: what was sent has been answered.</summary>
		static void Settle()
		{
			for (Stopwatch clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 0.5; Thread.Sleep(2))
				EngineLoop.Step();
		}

		/// <summary>The current device's ready for its battle's last turn message, as the hunting scene sends it.</summary>
		static void Ready(Dictionary<string, object> room)
		{
			SocketController.instance.emit(SocketRequest.ready, new Dictionary<string, object> { { "messageID", room["messageID"] } });
		}

		[Fact]
		public void MidBattleJoiner_ReadyDuringATurn_IsWaitedForAndMovesNext()
		{
			Device a = NewPlayer("Ann");
			Device b = NewPlayer("Bob");
			Use(a);
			SignInAndOpenLobby();
			string roomID = CreateRoom(a, true).room.roomID;
			UIHuntingController.GetInstance().StartBattle();
			Pump(() => loadingScenes == 1 && !AutoFade.Fading, "A's battle start");
			List<Dictionary<string, object>> turnsA = Listen(SocketResultType.readyOK);
			List<Dictionary<string, object>> nextA = Listen(SocketResultType.nextUserTurn);
			SocketController.instance.emit(SocketRequest.ready, new Dictionary<string, object> { { "messageID", ((HunterGameData)StageDataLoader.GetInstance().GetGameData()).messageID } });
			Pump(() => turnsA.Count == 1, "A's turn");

			// B joins the running battle and readies while A acts.
			Use(b);
			SignInAndOpenLobby();
			RoomInfo joined = null;
			new HuntingAPI.JoinRoom(b.teamId, roomID, roomInfo => { UIHuntingController.GetRuntime().SetupRoomInfo(roomInfo); joined = roomInfo; });
			Pump(() => joined != null, "room joined");
			UIHuntingController.GetInstance().StartBattle();
			Pump(() => loadingScenes == 2 && !AutoFade.Fading, "B's battle start");
			List<Dictionary<string, object>> turnsB = Listen(SocketResultType.readyOK);
			List<Dictionary<string, object>> nextB = Listen(SocketResultType.nextUserTurn);
			SocketController.instance.emit(SocketRequest.ready, new Dictionary<string, object> { { "messageID", ((HunterGameData)StageDataLoader.GetInstance().GetGameData()).messageID } });
			Settle();

			// A passes; A's ready does not start the next turn without B's, which then is B's.
			Use(a);
			SocketController.instance.emit(SocketRequest.pass);
			Pump(() => nextA.Count == 1, "A's turn ended");
			Ready(nextA[0]);
			Settle();
			Assert.Single(turnsA);
			Use(b);
			Pump(() => nextB.Count == 1, "B told of the turn's end");
			Ready(nextB[0]);
			Pump(() => turnsB.Count == 1, "the next turn");
			Assert.Equal(1, Convert.ToInt32(turnsB[0]["userMove"]));
		}

		/// <summary>A player alone in a new room starts its hunt (through the real loading scene) and gets the first turn.</summary>
		TempSceneController_Hunter StartHunt(int stage = BOSS_STAGE)
		{
			Device a = NewPlayer("Hunter");
			Use(a);
			SignInAndOpenLobby(stage);
			CreateRoom(a, false);
			Scenes.Register(); // the host's loading scene again, in place of the marker
			UIHuntingController.GetInstance().StartBattle();
			TempSceneController_Hunter scene = null;
			Pump(() => (scene = UnityEngine.Object.FindObjectOfType<TempSceneController_Hunter>()) != null
				&& scene.roundState == BattleProcess.RoundStates.HEROSTART, "the hunting battle's first turn");
			return scene;
		}

		/// <summary>
		/// The data set's hunting boss: in the battle (after the real loading scene) the boss is a CommonBoss, as
		/// its prefab carries, and the breakable part sits on it, shown when the boss leaves its pool; the boss's
		/// death (what the scene does at 0 HP) takes the part with it and leaves the boss broken.
		/// </summary>
		[Fact]
		public void HuntingBoss_ThePartSitsOnTheDataSetsCommonBoss_ShowsWhenItLeavesItsPool_AndBreaksWithIt()
		{
			TempSceneController_Hunter scene = StartHunt();
			CommonBoss boss = Assert.IsType<CommonBoss>(scene.monstersList[0]);
			HunterBossPart part = Assert.IsType<HunterBossPart>(scene.monstersList[1]);
			Assert.Same(part, boss.getHunterBossPart());
			Assert.Same(boss.transform, part.transform.parent);
			Assert.False(part.gameObject.activeSelf);

			// The heroes' flicks end (the physics engine stops them); in the monsters' turn the boss, a pool
			// master, jumps out of its pool (to a pool point of the stage): the part shows.
			Pump(() =>
			{
				foreach (BattleObject o in scene.getAllActiveCoins())
					o.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				if (scene.roundState == BattleProcess.RoundStates.HEROSTART && scene.canAction())
					scene.GetFlick(new Vector2(0f, 1f), 1f, 0.2f, false);
				return part.gameObject.activeSelf;
			}, "the part shown");

			boss.Killed();
			Assert.False(part.surival);
			Assert.True(boss.isBroke);
		}

		/// <summary>
		/// The player's heroes in the hunt: the first acts, the others wait off the field. When the
		/// acting one falls, the next comes onto the field and acts; when all have fallen, the
		/// player's turn ends. Scores and popups go to the scene's hunting battle UI.
		/// </summary>
		[Fact]
		public void HuntingHeroes_TheNextReserveComesOnWhenTheActingOneFalls_AndAFallenTeamEndsItsTurn()
		{
			TempSceneController_Hunter scene = StartHunt();
			Assert.Same(BattleUIController_Hunter.instance, scene.battleUIController);
			List<Heros> team = scene.hunterHeroList[0];
			Assert.False(team[1].gameObject.activeSelf);

			team[0].mHP = 0f;
			team[0].Killed();
			scene.UpdateRoundStates(BattleProcess.RoundStates.HEROSTART);
			Assert.Same(team[1], scene.heroesList[0]);
			Assert.True(team[1].gameObject.activeSelf);
			Pump(() => team[1].spawned, "the hero on the field");
			Assert.Equal(Vector3.one, team[1].transform.localScale);

			foreach (Heros hero in team.Where(h => h.surival))
			{
				hero.mHP = 0f;
				hero.Killed();
			}
			scene.UpdateRoundStates(BattleProcess.RoundStates.HEROSTART);
			Assert.NotEqual(BattleProcess.RoundStates.HEROSTART, scene.roundState);
		}

		/// <summary>The battle menu's give up in a hunt ends the player's hunt over the socket: the hunting result comes.</summary>
		[Fact]
		public void HuntingGiveUp_FromTheBattleMenu_EndsTheHuntOverTheSocket_WithTheHuntingResult()
		{
			StartHunt();
			BattleUIController.getInstance().onClickMenu();
			UnityEngine.Object.FindObjectOfType<UIStageInfo_InGame_PopUp>().OnClicked_GiveUp();
			Pump(() => GlobalData.GetInstance().hunterMatchResultData != null, "the hunting result");
			Assert.NotNull(GlobalData.GetInstance().hunterMatchResultData.huntingPoint);
			Pump(() => UnityEngine.Object.FindObjectOfType<TempSceneController_Hunter>() == null, "the way back to the main screen");
		}

		/// <summary>The player's whole team falls in his turn: the turn ends, and the continue popup comes (he leads).</summary>
		static void TeamFalls(TempSceneController_Hunter scene)
		{
			Pump(() => scene.isSelfRound && scene.roundState == BattleProcess.RoundStates.HEROSTART, "the player's turn");
			foreach (Heros hero in scene.hunterHeroList[0])
			{
				hero.mHP = 0f;
				hero.Killed();
			}
			scene.UpdateRoundStates(BattleProcess.RoundStates.HEROSTART);
			Pump(() => scene.battleUIController.continuePopup.activeSelf, "the continue popup");
		}

		/// <summary>The hunting result came, with the points the hunting HUD shows.</summary>
		static void HuntingResultAsTheHud()
		{
			BattleUIHud hud = BattleUIController_Hunter.instance.hud;
			Pump(() => GlobalData.GetInstance().hunterMatchResultData != null, "the hunting result");
			ServerReturnResultData.HuntingPoint points = GlobalData.GetInstance().hunterMatchResultData.huntingPoint;
			Assert.Equal(hud.personalPointText.text + "/" + hud.teamPointText.text, points.point + "/" + points.totalPoint);
		}

		/// <summary>The team falls: the leader's continue popup; giving up the continue ends the hunt with the hunting result.</summary>
		[Fact]
		public void HuntingTeamFall_TheLeadersContinuePopup_GivingItUpEndsTheHunt()
		{
			TempSceneController_Hunter scene = StartHunt();
			TeamFalls(scene);
			scene.battleUIController.onClickGiveUpContinue();
			HuntingResultAsTheHud();
		}

		/// <summary>A continue the leader buys (in diamonds, through the socket) brings the fallen team back.</summary>
		[Fact]
		public void HuntingTeamFall_AContinueBoughtBringsTheTeamBack()
		{
			TempSceneController_Hunter scene = StartHunt();
			int diamonds = DB.GetInstance().getUser().diamond;
			TeamFalls(scene);
			scene.battleUIController.onClickContinue();
			Pump(() => scene.hunterHeroList[0].All(h => h.surival) && DB.GetInstance().getUser().diamond < diamonds
				&& scene.battleState == BattleProcess.BattleStates.ROUNDLOOP && scene.roundState == BattleProcess.RoundStates.HEROSTART, "the team's next turn, paid");
		}

		/// <summary>The boss falls in a turn (here one that times out): after the turn the hunt ends with the hunting result.</summary>
		[Fact]
		public void HuntingBossFall_EndsTheHuntAfterTheTurn()
		{
			TempSceneController_Hunter scene = StartHunt();
			scene.monstersList[0].mHP = 0f;
			scene.monstersList[0].Killed();
			scene.GetFlick(Vector2.zero, 0f, 5f, false);
			HuntingResultAsTheHud();
		}

		/// <summary>
		/// The data set's second hunting boss has no guard: a new player's flicks into it (the physics engine
		/// slides the hero up to it and stops it) bring it down in a few turns; the hunt ends with the result.
		/// </summary>
		[Fact]
		public void SecondHuntingBoss_FallsToANewPlayersFlicks_AndTheHuntEnds()
		{
			TempSceneController_Hunter scene = StartHunt(902);
			Monster boss = Assert.IsType<CommonBoss>(scene.monstersList[0]);
			for (int flicks = 0; ; flicks++)
			{
				Pump(() =>
				{
					foreach (BattleObject o in scene.getAllActiveCoins())
						o.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
					return !boss.surival || (scene.isSelfRound && scene.roundState == BattleProcess.RoundStates.HEROSTART && scene.canAction());
				}, "the player's turn");
				if (!boss.surival)
					break;
				Assert.True(flicks < 6, "the boss still stands after 6 flicks");
				Heros hero = scene.heroesList[(int)scene.currentHeroID];
				scene.GetFlick((Vector2)(boss.transform.position - hero.transform.position).normalized, 1f, 0.2f, false);
				EngineLoop.Step();
				// The physics engine: the hero slides up to the boss and stops touching it; both are told.
				float touch = ((CircleCollider2D)boss.GetComponent<Collider2D>()).radius + ((CircleCollider2D)hero.GetComponent<Collider2D>()).radius;
				hero.setPosition(boss.transform.position.x, boss.transform.position.y - touch);
				hero.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				hero.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(boss.GetComponent<Collider2D>(), hero.GetComponent<Collider2D>(), Vector2.zero));
				boss.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(hero.GetComponent<Collider2D>(), boss.GetComponent<Collider2D>(), Vector2.zero));
				Pump(() => scene.roundState != BattleProcess.RoundStates.HEROINACTION, "the flick's end");
			}
			HuntingResultAsTheHud();
			// The hit that felled the boss (rarity 3) is the player's kill.
			Assert.Equal(1, GlobalData.GetInstance().hunterMatchResultData.huntingPoint.kill);
		}

		/// <summary>
		/// The hunting HUD's four slots (1P to 4P) show the seats: the player's own, highlighted in his
		/// turn, the free seats empty. A tap on a slot opens the chat panel; a line sent comes back over
		/// the socket into the sender's slot.
		/// </summary>
		[Fact]
		public void HuntingHud_TheSlotsShowTheSeats_ATapOpensTheChat_ALineShowsInTheSendersSlot()
		{
			StartHunt();
			BattleUIController_Hunter ui = BattleUIController_Hunter.instance;
			UIBattle_HuntingSlotIcon[] slots = ui.huntingSlotIcons;
			Assert.Equal(new[] { "1P", "2P", "3P", "4P" }, slots.Select((s, i) => i == 0 ? s.playerNumberLabel.text : s.emptyNumberLabel.text));
			Assert.Equal(new[] { true, false, false, false }, slots.Select(s => s.mainGO.activeSelf));
			Assert.Same(slots[0].playerNumberPanelSprites[0], slots[0].playerNumberPanelImage.sprite);
			Assert.True(slots[0].animator.GetBool("isActivate"));

			slots[1].OnClicked();
			Assert.True(ui.chatPanelGO.activeSelf);
			ui.chatInput.text = "Hello";
			ui.onClickSendMessage();
			Pump(() => slots[0].chatBubbleContainerRT.GetComponentInChildren<UIBattle_ChatBubble_Message>() != null, "the line in the slot");
			Assert.Equal("Hello", slots[0].chatBubbleContainerRT.GetComponentInChildren<UIBattle_ChatBubble_Message>().messageLabel.text);
		}

		/// <summary>The slots' SP gauges follow their heroes' SP: empty for a new team, moving as the hero gains SP.</summary>
		[Fact]
		public void HuntingHud_ASlotsGaugeFollowsItsHerosSP()
		{
			TempSceneController_Hunter scene = StartHunt();
			Heros hero = scene.heroesList[0];
			RectTransform gauge = BattleUIController_Hunter.instance.huntingSlotIcons[0].spImage.rectTransform;
			Assert.Equal(180f, gauge.localEulerAngles.z);
			hero.GainSP((int)hero.mSuperSkillControl.maxSP / 2);
			Pump(() => gauge.localEulerAngles.z == 90f, "the gauge half full");
		}

		/// <summary>
		/// A hero's hit on the boss (as a flick's attack deals it) is its player's damage, the boss's hit
		/// on a hero his hurt: the hunting result carries their sums.
		/// </summary>
		[Fact]
		public void HuntingScore_AHerosHitIsItsPlayersDamage_AMonstersHitOnAHeroHisHurt_InTheResult()
		{
			TempSceneController_Hunter scene = StartHunt();
			Heros hero = scene.hunterHeroList[0][0];
			Monster boss = scene.monstersList[0];
			int damage = hero.ReportDoDamageOn(boss, hero, 1, true) + hero.ReportDoDamageOn(boss, hero, 1, false);
			int hurt = boss.ReportDoDamageOn(hero, boss, 1, true);
			Assert.True(damage > 0 && hurt > 0);
			TeamFalls(scene);
			scene.battleUIController.onClickGiveUpContinue();
			HuntingResultAsTheHud();
			ServerReturnResultData.HuntingPoint points = GlobalData.GetInstance().hunterMatchResultData.huntingPoint;
			Assert.Equal(new[] { damage, hurt }, new[] { points.damage, points.hurt });
		}

		#endregion

		#region hunting battle seeds

		/// <summary>The server's battle state of a turn as a battle message brings it (through JSON, as the socket does).</summary>
		static Dictionary<string, object> TurnState(GS.HuntingRoom room)
		{
			room.NewSeed();
			string json;
			lock (GS.Store.Lock)
				json = MiniJSON.Json.Serialize(room.BattleRoom(false));
			return (Dictionary<string, object>)MiniJSON.Json.Deserialize(json);
		}

		static readonly MethodInfo updateSeed = typeof(TempSceneController_Hunter).GetMethod("updateSeed", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>What a device does with a turn's readyOK: takes the room's state, then starts reading its new seeds.</summary>
		static void NewTurn(TempSceneController_Hunter hunter, Dictionary<string, object> room)
		{
			hunter.updateHunterGameData(room);
			updateSeed.Invoke(hunter, null);
		}

		[Fact]
		public void HunterSeeds_EveryDeviceDrawsTheSameRollsFromTheTurnsSeeds_AndTheNextTurnRestartsTheDrawOnItsNewSeeds()
		{
			GS.HuntingRoom room = new GS.HuntingRoom("seeds", BOSS_STAGE);
			Dictionary<string, object> turn1 = TurnState(room);
			List<int> seeds1 = ((List<object>)turn1["newSeed"]).Select(Convert.ToInt32).ToList();
			TempSceneController_Hunter[] devices = { new GameObject("HunterA").AddComponent<TempSceneController_Hunter>(), new GameObject("HunterB").AddComponent<TempSceneController_Hunter>() };
			foreach (TempSceneController_Hunter hunter in devices)
			{
				hunter.hunterGameData = new HunterGameData();
				NewTurn(hunter, turn1);
			}

			// The same calls on both devices give the same rolls: seed / 100, and ranges scaled from it.
			float[] rollsA = { devices[0].getRandomValue(), devices[0].getRandomRange(2, 6), devices[0].getRandomValue() };
			float[] rollsB = { devices[1].getRandomValue(), devices[1].getRandomRange(2, 6), devices[1].getRandomValue() };
			Assert.Equal(rollsA, rollsB);
			Assert.Equal(new float[] { seeds1[0] / 100f, (int)(4 * (seeds1[1] / 100f) + 2), seeds1[2] / 100f }, rollsA);
			// The list wraps: after the last seed the first comes again.
			for (int i = 3; i < seeds1.Count; i++)
				devices[0].getRandomValue();
			Assert.Equal(seeds1[0] / 100f, devices[0].getRandomValue());

			// A new turn: both devices read its new seeds from the first, however many rolls each made before.
			Dictionary<string, object> turn2 = TurnState(room);
			List<int> seeds2 = ((List<object>)turn2["newSeed"]).Select(Convert.ToInt32).ToList();
			Assert.NotEqual(seeds1, seeds2);
			foreach (TempSceneController_Hunter hunter in devices)
				NewTurn(hunter, turn2);
			Assert.Equal(seeds2, devices[0].hunterGameData.seed);
			Assert.Equal(seeds2[0] / 100f, devices[0].getRandomValue());
			Assert.Equal(seeds2[0] / 100f, devices[1].getRandomValue());
		}

		[Fact]
		public void HunterSync_TheActingDevicesBombPositionsReachTheWatchingDevice()
		{
			TempSceneController_Hunter acting = new GameObject("HunterA").AddComponent<TempSceneController_Hunter>();
			TempSceneController_Hunter watching = new GameObject("HunterB").AddComponent<TempSceneController_Hunter>();
			acting.isSelfRound = true;
			// The battle's unit prefabs, as its setup loads them.
			Assert.NotNull(BattleResources.instance.bomb);
			acting.genBomb(100, 3).transform.position = new Vector3(1.5f, -2f, -9f);
			Bomb bomb = watching.genBomb(100, 3);

			// The acting device records the turn's snapshot; the server relays it as the room's lastAction.
			acting._syncData("afterHeroMove");
			watching.lastSyncData = (Dictionary<string, object>)MiniJSON.Json.Deserialize(MiniJSON.Json.Serialize(acting.syncData));
			watching._syncData("afterHeroMove");
			Assert.Equal(1.5f, bomb.transform.position.x);
			Assert.Equal(-2f, bomb.transform.position.y);
		}

		#endregion

		#region story

		/// <summary>
		/// The story of stage 2 as the data set ships it: a first show of three lines (narration, Aria in two
		/// rows, Bram) and a second of one (Aria). A logged-in player's device goes to the story scene through
		/// the loading scene, which downloads the script and the characters from the game-server stand-in.
		/// </summary>
		StoryDialogueHandler PlayStory(bool autoNextScript)
		{
			if (devices.Count == 0)
				NewPlayer("Reader");
			Scenes.Register(); // the host's loading scene again, in place of the marker
			AutoFade.LoadLevelAsync(ScreenId.STORY_SCENE, 0f, 0f, Color.black, false,
				new StorySceneParam { scriptName = "story_0002", scriptId = 0, autoNextScript = autoNextScript, nextScene = "j18-next" }, true);
			Pump(() => UnityEngine.Object.FindObjectOfType<StoryDialogueHandler>() != null && !AutoFade.Fading, "the story scene");
			SceneManager.Register(ScreenId.LOADING_SCREEN, () => { loadingScenes++; new GameObject(LOADING_MARK); });
			StoryDialogueHandler story = UnityEngine.Object.FindObjectOfType<StoryDialogueHandler>();
			Pump(() => story.dialogueUIScript.isPlayedLine || story.dialogueUIScript.dialogueText.text.Length > 0, "the first line");
			return story;
		}

		static List<string> History(StoryDialogueHandler story)
		{
			List<string> lines = new List<string>();
			foreach (Transform child in story.historyReview.t_content)
			{
				Text text = child.GetComponent<Text>();
				if (text != null && text.text != string.Empty)
					lines.Add(text.text);
			}
			return lines;
		}

		/// <summary>Keeps the history as it was on the story's last frame (the next scene's load ends the story).</summary>
		public class HistoryProbe : MonoBehaviour
		{
			// Not a saved field (the stand-in would give a saved one a blank handler of its own).
			StoryDialogueHandler story;
			public List<string> lines = new List<string>();

			public void Watch(StoryDialogueHandler story)
			{
				this.story = story;
			}

			void LateUpdate()
			{
				if (story != null)
					lines = History(story);
			}
		}

		List<string> PumpToNextScene(StoryDialogueHandler story)
		{
			GameObject go = new GameObject("HistoryProbe");
			UnityEngine.Object.DontDestroyOnLoad(go);
			HistoryProbe probe = go.AddComponent<HistoryProbe>();
			probe.Watch(story);
			Pump(() => loadingScenes == 1 && !AutoFade.Fading, "the scene after the story");
			UnityEngine.Object.Destroy(go);
			Assert.Equal("j18-next", ((SwitchSceneParam)GlobalData.GetInstance().paramToNextScene).nextScene);
			return probe.lines;
		}

		[Fact]
		public void Story_TapsWriteAndMoveOnLineByLine_FastForwardRunsToTheEnd_HistoryListsTheLinesShown_ThenTheNextScene()
		{
			StoryDialogueHandler story = PlayStory(true);
			DialogueUI ui = story.dialogueUIScript;
			Assert.Equal(new[] { "Smoke rises over the meadow." }, History(story));
			// A tap while the line is written completes it; the next tap moves to the next line.
			ui.nextButtonComponent.onClick.Invoke();
			Assert.True(ui.isPlayedLine);
			Assert.Equal("Smoke rises over the meadow.", ui.dialogueText.text);
			ui.nextButtonComponent.onClick.Invoke();
			Pump(() => ui.characterNameText.text == "Aria", "Aria's line");
			Pump(() => ui.isPlayedLine, "Aria's line written");
			Assert.Equal("Monsters ahead. Stay close!", ui.dialogueText.text);
			Assert.Equal(new[] { "Smoke rises over the meadow.", "Aria", "Monsters ahead. Stay close!" }, History(story));
			Assert.Equal(0, loadingScenes);

			story.fastForwardStart();
			Assert.Equal(new[] { "Smoke rises over the meadow.", "Aria", "Monsters ahead. Stay close!", "Bram", "Right behind you.", "Aria", "The way is clear." }, PumpToNextScene(story));
		}

		[Fact]
		public void Story_SkipEndsTheShow_WithAutoNextTheNextShowPlays_WithoutItTheNextSceneComes()
		{
			StoryDialogueHandler story = PlayStory(true);
			story.SkipDialogue();
			Pump(() => story.currentShow == 1 && story.dialogueUIScript.dialogueText.text.Length > 0, "the second show");
			// The skipped lines never show and are not in the history.
			Assert.Equal(new[] { "Smoke rises over the meadow.", "Aria", "The way is clear." }, History(story));
			story.SkipDialogue();
			Assert.Equal(new[] { "Smoke rises over the meadow.", "Aria", "The way is clear." }, PumpToNextScene(story));

			SceneManager.LoadScene("HuntingAndStoryEmpty");
			loadingScenes = 0;
			story = PlayStory(false);
			story.SkipDialogue();
			Assert.Equal(new[] { "Smoke rises over the meadow." }, PumpToNextScene(story));
		}

		#endregion
	}
}
