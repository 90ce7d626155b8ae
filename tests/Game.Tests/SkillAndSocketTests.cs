/*
 * Tests two parts of the hunting mode in one class. The socket tests start a FakeHuntingServer
 * whose reply function maps each received request to an ordered list of (type, data) messages,
 * null meaning none, and point GAME_SOCKET_URL at it. They check that SocketController passes
 * messages to callbacks only while a frame runs, on the test thread, and how a one-shot result
 * callback given to emit shares messages with the callbacks given to setCallback. The super skill
 * tests seed a skill row, build a one-hero stage, run TempSceneController to the player's turn and
 * then drive BattleUIController clicks and mouse input. Dispose loads an empty scene, destroys
 * leftover SocketControllers and steps one frame before it disposes the server.
 */
extern alias GameServerStandIn;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using GS = GameServerStandIn::GameServer;

namespace GameTests
{
	/// <summary>
	/// Hunting lobby and battle, socket side: SocketController against a fake hunting server, driven by the lobby
	/// chain of TempSocket_man (connect, init, getDistrict, getLobby) and by the callbacks the
	/// hunting battle sets. A hero's super skill through SuperSkillsController on a battle scene.
	/// </summary>
	public class SkillAndSocketTests : IDisposable
	{
		/// <summary>
		/// A separate persistent-data directory per test instance, deleted in Dispose.
		/// </summary>
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "j13-" + Guid.NewGuid().ToString("N"));
		FakeHuntingServer hunting;

		public SkillAndSocketTests()
		{
			TestWorld.Reset();
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
		}

		public void Dispose()
		{
			// An empty scene clears what the test made (the battle, its effects and singletons).
			UnityEngine.SceneManagement.SceneManager.Register("j13-empty", () => { });
			UnityEngine.SceneManagement.SceneManager.LoadScene("j13-empty");
			foreach (SocketController s in UnityEngine.Object.FindObjectsOfType<SocketController>())
				UnityEngine.Object.Destroy(s.gameObject);
			// One frame lets the scene change and the destroys take effect before the socket
			// server is disposed.
			EngineLoop.Step();
			if (hunting != null)
				hunting.Dispose();
			Environment.SetEnvironmentVariable("GAME_SOCKET_URL", null);
			try { Directory.Delete(dataPath, true); } catch (Exception) { }
		}

		#region socket

		/// <summary>
		/// A reply of a single message of the given type.
		/// </summary>
		static List<KeyValuePair<string, object>> Answer(string type, object data)
		{
			return new List<KeyValuePair<string, object>> { new KeyValuePair<string, object>(type, data) };
		}

		void StartHunting(Func<FakeHuntingServer.Received, List<KeyValuePair<string, object>>> reply)
		{
			hunting = new FakeHuntingServer(reply);
			Environment.SetEnvironmentVariable("GAME_SOCKET_URL", hunting.Url);
		}

		static void PumpUntil(Func<bool> done, string what)
		{
			Stopwatch clock = Stopwatch.StartNew();
			// PumpUntil steps frames, which is what delivers queued socket messages to callbacks;
			// it fails after 10 s.
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 10, what + " did not happen within 10 s");
				EngineLoop.Step();
				Thread.Sleep(2);
			}
		}

		/// <summary>
		/// WaitWithoutFrames only sleeps, so no callback can run meanwhile; the tests use it to see
		/// socket state before a frame delivers anything.
		/// </summary>
		static void WaitWithoutFrames(Func<bool> done, string what)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(clock.Elapsed.TotalSeconds < 10, what + " did not happen within 10 s");
				Thread.Sleep(5);
			}
		}

		void Connect()
		{
			bool open = false;
			// The open callback runs only inside a frame, so the wait must pump.
			SocketController.instance.connect(data => open = true);
			PumpUntil(() => open, "connect");
		}

		[Fact]
		public void LobbyChain_EachReplyReachesItsCallbackInAFrame_WhichSendsTheNextRequest()
		{
			StartHunting(r =>
			{
				switch (r.request)
				{
					// Init, getDistrict and getLobby each get one reply; getDistrict lists stages
					// 7001 and 7002, and getLobby echoes the stage it was asked for.
					case "init": return Answer("teamInfo", new Dictionary<string, object> { { "team", new List<object>() } });
					case "getDistrict":
						return Answer("districtInfo", new Dictionary<string, object> {
							{ "huntingBoss", new List<object> { new Dictionary<string, object> { { "stageID", 7001 } }, new Dictionary<string, object> { { "stageID", 7002 } } } } });
					case "getLobby": return Answer("lobbyInfo", new Dictionary<string, object> { { "stageID", r.data["stageID"] }, { "rooms", new List<object>() } });
				}
				return null;
			});
			// The real user id is saved and restored; the token is written through reflection into
			// the private mToken field, so init must carry 4242 and tok-4242.
			int userId = GlobalData.GetInstance().playerProfile.userId;
			GlobalData.GetInstance().playerProfile.userId = 4242;
			typeof(ServerConnection).GetField("mToken", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(ServerConnection.GetInstance(), "tok-4242");
			GameObject go = new GameObject("TempSocket_man");
			go.AddComponent<TempSocket_man>().connect();

			// After the first answer the test sleeps without frames: one received message then
			// shows the next request waits for a frame to run the reply's callback.
			PumpUntil(() => hunting.Answered == 1, "init answered");
			// The teamInfo reply waits on the socket side until the engine runs a frame.
			Thread.Sleep(300);
			Assert.Single(hunting.Messages);
			PumpUntil(() => hunting.Messages.Count == 3 && hunting.Answered == 3, "getLobby answered");

			GlobalData.GetInstance().playerProfile.userId = userId;
			List<FakeHuntingServer.Received> got = hunting.Messages;
			Assert.Equal(new[] { "init", "getDistrict", "getLobby" }, got.Select(m => m.request));
			Assert.Equal(4242, Convert.ToInt32(got[0].data["userID"]));
			Assert.Equal("tok-4242", got[0].data["token"]);
			// GetDistrict is sent with empty data, and getLobby with 7001, the first stage in the
			// district reply.
			Assert.Empty(got[1].data);
			Assert.Equal(7001, Convert.ToInt32(got[2].data["stageID"]));
		}

		[Fact]
		public void ResultCallback_TakesTheNextMessageOfItsTypeOnce_LaterPushesGoToTheSetCallback()
		{
			// TempSocket sets roomInfo to UpdateRoomCallback and emits newRoom with newRoomCallback.
			StartHunting(r => r.request == "newRoom"
				? new List<KeyValuePair<string, object>> {
					new KeyValuePair<string, object>("roomInfo", new Dictionary<string, object> { { "roomID", 1 } }),
					new KeyValuePair<string, object>("roomInfo", new Dictionary<string, object> { { "roomID", 2 } }) }
				: null);
			Connect();
			List<string> pushed = new List<string>();
			List<string> replied = new List<string>();
			List<int> threads = new List<int>();
			SocketController.instance.setCallback(SocketResultType.roomInfo, d => { pushed.Add(d); threads.Add(Thread.CurrentThread.ManagedThreadId); });
			SocketController.instance.emit(SocketRequest.newRoom, SocketResultType.roomInfo,
				new Dictionary<string, object> { { "teamID", 3 } }, d => { replied.Add(d); threads.Add(Thread.CurrentThread.ManagedThreadId); });
			PumpUntil(() => pushed.Count == 1, "second roomInfo");

			Assert.Equal(new[] { "{\"roomID\":1}" }, replied);
			Assert.Equal(new[] { "{\"roomID\":2}" }, pushed);
			Assert.Equal(3, Convert.ToInt32(hunting.Messages[0].data["teamID"]));
			// Every callback ran on the thread that called EngineLoop.Step, that is, the test
			// thread.
			Assert.All(threads, t => Assert.Equal(Thread.CurrentThread.ManagedThreadId, t));
		}

		[Fact]
		public void RefusedRequest_DropsItsResultCallback_TheNextPushGoesToTheSetCallback()
		{
			// joinRoom is refused; then another player's join pushes the room.
			StartHunting(r => r.request == "joinRoom"
				? new List<KeyValuePair<string, object>> {
					new KeyValuePair<string, object>("error", new Dictionary<string, object> { { "code", 1 }, { "message", "room is full" } }),
					new KeyValuePair<string, object>("roomInfo", new Dictionary<string, object> { { "roomID", 2 } }) }
				: null);
			Connect();
			string error = null;
			List<string> pushed = new List<string>(), replied = new List<string>();
			SocketController.instance.setCallback(SocketResultType.error, d => error = d);
			SocketController.instance.setCallback(SocketResultType.roomInfo, pushed.Add);
			SocketController.instance.emit(SocketRequest.joinRoom, SocketResultType.roomInfo, new Dictionary<string, object> { { "roomID", 1 } }, replied.Add);
			PumpUntil(() => pushed.Count == 1, "roomInfo push");

			// Replied stays empty even though a roomInfo came after the refusal.
			Assert.Empty(replied);
			Assert.Contains("room is full", error);
		}

		[Fact]
		public void ServerClose_IsReportedToTheDisconnectedCallback_WithItsCode()
		{
			StartHunting(r => null);
			Connect();
			string closed = null;
			// TempSceneController_Hunter.setCallback routes disconnected to onClose.
			SocketController.instance.setCallback(SocketResultType.disconnected, d => closed = d);
			// The server must hold the session before it can close it.
			WaitWithoutFrames(() => hunting.Sessions == 1, "session");
			hunting.CloseSessions(4001, "room gone");
			// The socket reports it is closed without any frame, yet the disconnected callback has
			// not run; it waits for the next frame.
			WaitWithoutFrames(() => !SocketController.instance.isConnected, "close");
			Assert.Null(closed);
			PumpUntil(() => closed != null, "disconnected callback");

			// The callback gets JSON carrying the server's close code and reason.
			Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(closed);
			Assert.Equal(4001, Convert.ToInt32(data["code"]));
			Assert.Equal("room gone", data["reason"]);
		}

		[Fact]
		public void OwnDisconnect_DropsThePendingResult_ReportsNoClose_AndLaterEmitsReportAnError()
		{
			// Every request is answered with an empty lobbyInfo.
			StartHunting(r => Answer("lobbyInfo", new Dictionary<string, object>()));
			Connect();
			string closed = null, error = null;
			int lobbies = 0;
			SocketController.instance.setCallback(SocketResultType.disconnected, d => closed = d);
			SocketController.instance.setCallback(SocketResultType.error, d => error = d);
			SocketController.instance.emit(SocketRequest.getLobby, SocketResultType.lobbyInfo, null, d => lobbies++);
			// Waiting without frames leaves the answer queued but not delivered when disconnect is
			// called.
			WaitWithoutFrames(() => hunting.Answered == 1, "getLobby answered");
			// The hunting battle's onClose disconnects on its own.
			SocketController.instance.disconnect();
			// Twenty frames give any queued message a chance to be delivered; lobbies stays 0 and
			// closed stays null, so the pending result was dropped and the own close not reported.
			for (int i = 0; i < 20; i++)
			{
				EngineLoop.Step();
				Thread.Sleep(5);
			}
			Assert.Equal(0, lobbies);
			Assert.Null(closed);

			// An emit after the disconnect sends nothing: one frame delivers an error JSON naming
			// the request, and the server still holds one message.
			SocketController.instance.emit(SocketRequest.getLobby, SocketResultType.lobbyInfo, null, d => lobbies++);
			EngineLoop.Step();
			Dictionary<string, object> data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(error);
			Assert.Equal("getLobby", data["request"]);
			Assert.Single(hunting.Messages);
			Assert.Equal(0, lobbies);
		}

		#endregion

		#region super skill

		/// <summary>
		/// Set by StartBattle for the super skill tests.
		/// </summary>
		TempSceneController scene;
		BattleUIController ui;
		Heros hero;
		Monster near, far;

		/// <summary>
		/// A one-hero, one-wave stage with two monsters, run by TempSceneController from its Start
		/// until the player's turn (HEROSTART). The hero's super skill (id 9, cooldown 4 in the
		/// local DB) is a middle circle (diameter 3.75) around the hero: fixed damage 700, no
		/// element, on enemies, giving Posion for 3 rounds. One monster stands 1 away, one 6 away.
		/// </summary>
		void StartBattle(string skillParam = "[2,1,1,700,2,0,\"\",\"\",[[1,3,0.1]]]")
		{
			// The skill row (id 9, level 1, cd 4) is synced into the local DB through the DB's
			// coroutine; the next Step lets it run.
			SyncReturnData data = JsonUtility.FromJson<SyncReturnData>(
				"{\"skill\":{\"action\":\"replace\",\"data\":[{\"skillID\":9,\"level\":1,\"cd\":4}]}}");
			DB.GetInstance().StartCoroutine(DB.GetInstance().syncDB(data, DB.GetInstance().gameObject));
			EngineLoop.Step();

			GameData gd = new GameData();
			gd.stageInfo = new StageInfo();
			gd.stageInfo.size = new Vector2(16, 24);
			gd.stageInfo.prefabName = "stage_j13";
			// The stage's bundle is downloaded already.
			AssetBundleController.GetInstance().assetBundleRef["stage_j13"] = new AssetBundle();
			BattleHeroServerData h = new BattleHeroServerData();
			h.cardID = 1; h.level = 1; h.hp = 1000; h.atk = 100; h.def = 10; h.element = Nature.Element.FIRE;
			h.superskill = new SkillServerData();
			h.superskill.skillID = 9;
			h.superskill.param = skillParam;
			h.pos.Add(new HeroPositionServerData(8, 6));
			gd.heroesList.Add(h);
			WaveServerData w = new WaveServerData();
			foreach (float x in new[] { 9f, 14f })
			{
				EnermyServerData e = new EnermyServerData();
				// StageMonsterID follows list order, giving 1 for the monster at x 9 and 2 for the
				// one at x 14.
				e.stageMonsterID = w.enermyList.Count + 1; e.hp = 5000; e.atk = 10; e.maxCD = 3; e.size = 1;
				e.spawnpoint = new SpawnpointServerData(new Vector3(x, 6, 0), default(Stage.SpawnType));
				e.attackRange = new EnermyAttackRangeServerData();
				w.enermyList.Add(e);
			}
			gd.waves.Add(w);
			StageDataLoader.GetInstance().mGameData = gd;
			GameObject go = new GameObject("battle");
			scene = go.AddComponent<TempSceneController>();
			// At most 600 frames; the assertion message shows the battle and round state where it
			// stopped.
			for (int i = 0; i < 600 && scene.roundState != BattleProcess.RoundStates.HEROSTART; i++)
				EngineLoop.Step();
			Assert.True(scene.roundState == BattleProcess.RoundStates.HEROSTART, scene.battleState + " " + scene.roundState);
			ui = BattleUIController.getInstance();
			hero = scene.heroesList[0];
			near = scene.monstersList[0];
			far = scene.monstersList[1];
		}

		void RunUntilHeroStart()
		{
			for (int i = 0; i < 600 && scene.roundState != BattleProcess.RoundStates.HEROSTART; i++)
				EngineLoop.Step();
			Assert.Equal(BattleProcess.RoundStates.HEROSTART, scene.roundState);
		}

		[Fact]
		public void SuperSkill_AimedAndConfirmed_HitsTheMonsterInItsRangeWithItsDamageAndStatus_AndMissesTheOneOutside()
		{
			StartBattle();
			SuperSkills skill = hero.mSuperSkillControl;
			// The skill needs 120 SP; GainSP with maxSP fills it, which onClickHeroIcon requires.
			Assert.Equal(120, skill.maxSP);
			skill.GainSP(skill.maxSP);

			Assert.True(ui.onClickHeroIcon(hero));
			Assert.Equal(BattleProcess.RoundStates.SHOWOUTSKILLRANGE, scene.roundState);
			Assert.True(skill.rotateObject.gameObject.activeSelf);
			// While the range is shown, each monster inside it lists the hero in lockMe.
			Assert.Contains(hero, near.lockMe);
			Assert.DoesNotContain(hero, far.lockMe);

			Assert.True(ui.onClickConfirmSkill());
			Assert.Equal(BattleProcess.RoundStates.HEROSKILLUSE, scene.roundState);
			Assert.False(skill.rotateObject.gameObject.activeSelf);
			RunUntilHeroStart();

			// 5000 - 700 = 4300: the fixed damage is taken in full, and the monster outside loses
			// nothing.
			Assert.Equal(4300f, (float)near.hP);
			CoinsStatus poison = Assert.Single(near.statusList);
			Assert.Equal(CoinsStatus.status.Posion, poison.theStatus);
			Assert.Equal(3, poison.remain);
			Assert.Equal(5000f, (float)far.hP);
			Assert.Empty(far.statusList);
			Assert.Empty(near.lockMe);
			// Firing spends all SP and clears the range marks.
			Assert.Equal(0, skill.currentSP);
		}

		[Fact]
		public void RectangleSkill_OfTheDataSet_TurnedByTheFinger_HitsWhatLiesInIt_AndNotWhatLiesBesideIt()
		{
			GS.DataSet.Load();
			// Skill 8's param row from the GameServer data set replaces the default parameters.
			StartBattle((string)GS.DataSet.Find("skill", "skillID", 8)["param"]);
			SuperSkills skill = hero.mSuperSkillControl;
			// One monster 1 right of the hero, one 4 above it.
			far.setPosition(8f, 10f);
			skill.GainSP(skill.maxSP);
			// The line (3 wide) is first aimed up, over the monster above.
			Assert.True(ui.onClickHeroIcon(hero));
			Assert.Contains(hero, far.lockMe);

			// The finger goes down above the hero and is dragged round to its right: the line points right.
			Camera camera = BattleFieldCamera.getInstance().battleFieldCamera;
			// Screen points from the battlefield camera: press one unit above the hero, drag to
			// one unit right, release; a frame after each step lets the skill read the input.
			Input.mousePosition = camera.WorldToScreenPoint(hero.transform.position + Vector3.up);
			Input.SetMouseButton(0, true);
			EngineLoop.Step();
			Input.mousePosition = camera.WorldToScreenPoint(hero.transform.position + Vector3.right);
			EngineLoop.Step();
			Input.SetMouseButton(0, false);
			EngineLoop.Step();
			Assert.Contains(hero, near.lockMe);
			Assert.DoesNotContain(hero, far.lockMe);

			Assert.True(ui.onClickConfirmSkill());
			RunUntilHeroStart();
			// 5000 - 400 = 4600: the line hits only near.
			Assert.Equal(4600f, (float)near.hP);
			Assert.Equal(5000f, (float)far.hP);
		}

		[Fact]
		public void SummonSkill_OfTheDataSet_IsMovedByTheFinger_AndConfirmedSummonsItsHelperWhereItWasPlaced()
		{
			GS.DataSet.Load();
			StartBattle((string)GS.DataSet.Find("skill", "skillID", 7)["param"]);
			SuperSkills skill = hero.mSuperSkillControl;
			Assert.True(skill.isSummon);
			skill.GainSP(skill.maxSP);

			Assert.True(ui.onClickHeroIcon(hero));
			Assert.Equal(BattleProcess.RoundStates.SHOWOUTSKILLRANGE, scene.roundState);
			// The finger drags the summon's circle (it can move) to the left.
			Camera camera = BattleFieldCamera.getInstance().battleFieldCamera;
			Vector3 at = camera.WorldToScreenPoint(hero.transform.position);
			// The circle's x before the drag; after dragging two units left it must have moved
			// more than one unit.
			float from = skill.rotateObject.position.x;
			Input.mousePosition = at;
			Input.SetMouseButton(0, true);
			EngineLoop.Step();
			Input.mousePosition = camera.WorldToScreenPoint(hero.transform.position + new Vector3(-2f, 0f, 0f));
			EngineLoop.Step();
			Input.SetMouseButton(0, false);
			EngineLoop.Step();
			Assert.True(skill.rotateObject.position.x < from - 1f, "the circle stayed at " + skill.rotateObject.position.x);
			Assert.True(skill.canFire);
			Assert.True(ui.onClickConfirmSkill());
			RunUntilHeroStart();
			Summon summon = Assert.Single(scene.summonsList);
			Assert.True(summon.gameObject.activeSelf);
			// The summon stands at the x where the circle was left.
			Assert.Equal(skill.rotateObject.position.x, summon.transform.position.x);
		}

		[Fact]
		public void SuperSkill_IsRefusedUntilSPIsFull_CancelBeforeConfirmLeavesAllUntouched_AndAConfirmedSkillCannotBeCancelled()
		{
			StartBattle();
			SuperSkills skill = hero.mSuperSkillControl;
			// With 0 SP the hero icon click is refused and the round state is unchanged.
			Assert.Equal(0, skill.currentSP);
			Assert.False(ui.onClickHeroIcon(hero));
			Assert.Equal(BattleProcess.RoundStates.HEROSTART, scene.roundState);
			skill.GainSP(skill.maxSP);

			Assert.True(ui.onClickHeroIcon(hero));
			// Cancel before confirm returns to HEROSTART, hides the range, clears lockMe and keeps
			// the full SP.
			ui.onClickCancelSkill();
			Assert.Equal(BattleProcess.RoundStates.HEROSTART, scene.roundState);
			Assert.False(skill.rotateObject.gameObject.activeSelf);
			Assert.Empty(near.lockMe);
			Assert.Equal(skill.maxSP, skill.currentSP);
			// 200 frames without damage show the cancelled skill never fired.
			for (int i = 0; i < 200; i++)
				EngineLoop.Step();
			Assert.Equal(5000f, (float)near.hP);

			Assert.True(ui.onClickHeroIcon(hero));
			ui.onClickConfirmSkill();
			// Cancel after confirm has no effect: the state stays HEROSKILLUSE and near takes the
			// 700 damage.
			ui.onClickCancelSkill();
			Assert.Equal(BattleProcess.RoundStates.HEROSKILLUSE, scene.roundState);
			RunUntilHeroStart();
			Assert.Equal(4300f, (float)near.hP);
		}

		#endregion
	}
}
