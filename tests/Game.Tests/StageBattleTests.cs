extern alias GameServerStandIn;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using GS = GameServerStandIn::GameServer;

// Stage battle, scene side: a small stage parsed by StageDataLoader as the server reply would be, the battle
// scene (TempSceneController) run through its states by the frame loop, a hero flick turn, the
// monsters' turn, win, lose, save and resume.
public class StageBattleTests : IDisposable
{
	const string EMPTY_SCENE = "StageBattleTests.Empty";
	readonly string dataPath;

	public StageBattleTests()
	{
		TestWorld.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "stagebattle_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
		TestWorld.UseServerStandIn();
		SceneManager.Register(EMPTY_SCENE, () => { });
		GlobalData.GetInstance().matchResultServerData = null;
		GlobalData.GetInstance().finishedMatch = false;
	}

	public void Dispose()
	{
		SceneManager.LoadScene(EMPTY_SCENE);
		StageDataLoader.DestroyMe();
		UnityEngine.Object.Destroy(DB.GetInstance().gameObject);
		UnityEngine.Object.Destroy(ServerConnection.GetInstance().gameObject);
		UnityEngine.Object.Destroy(AssetBundleController.GetInstance().gameObject);
		GlobalData.GetInstance().matchResultServerData = null;
		GlobalData.GetInstance().finishedMatch = false;
		EngineLoop.Step();
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}

	// The player's login (a new player on the game-server stand-in, his state changed as by play) brings
	// the data set's world and download rows; the battle scene then downloads the stage's map (stage_0001).
	static void PrepareDevice(Action<GS.UserState> change = null)
	{
		GS.UserState user;
		lock (GS.Store.Lock)
		{
			user = GS.NewUser.Create("Fighter", "test");
			if (change != null)
				change(user);
		}
		PlayerPrefs.SetInt("UserId", user.userID);
		PlayerPrefs.SetString("Secret", user.secret);
		ServerConnection.GetInstance().MemberLogin();
		Wait(() => ServerConnection.GetInstance().PassedLogin() && DB.GetInstance().getUser() != null);
		Assert.NotNull(DB.GetInstance().getDLContentByFile("stage_0001"));
	}

	/// <summary>Frames until a server reply has done what it does.</summary>
	static void Wait(Func<bool> done)
	{
		for (int i = 0; i < 5000 && !done(); i++)
		{
			EngineLoop.Step();
			Thread.Sleep(1);
		}
		Assert.True(done(), "the server's reply did not come");
	}

	static string Hero(int id, int hp, float x, float y)
	{
		return "{\"stageHeroID\":" + id + ",\"cardID\":" + (10 + id) + ",\"level\":1,\"hp\":" + hp + ",\"atk\":200,\"def\":10,\"rcv\":10," +
			"\"aoeType\":0,\"aoeRange\":1.5,\"element\":1,\"size\":1,\"pos\":[{\"x\":" + x + ",\"y\":" + y + "}]}";
	}

	static string Monster(int id, int wave, int hp, int atk, float x, float y, int coins = 0)
	{
		return "{\"waveNo\":" + wave + ",\"stageMonsterID\":" + id + ",\"monsterID\":5,\"monsterNo\":5,\"maxCD\":1,\"hp\":" + hp +
			",\"atk\":" + atk + ",\"def\":0,\"rcv\":0,\"aoeType\":0,\"prefab\":\"slime\",\"element\":2,\"x\":" + x + ",\"y\":" + y +
			",\"size\":1,\"monsterParam\":\"{\\\"aoeRange\\\":1.5}\",\"reward\":[{\"type\":1,\"value\":" + coins + "}]}";
	}

	// The stage as the server's stage-start reply carries it ("result"), parsed as LoadStageHandler does.
	static GameData LoadStage(int waves, string heroes, string monsters, string props = "")
	{
		string json = "{\"stage\":{\"stageID\":101,\"worldID\":1,\"worldType\":1,\"stageNo\":1,\"stageName\":\"t\",\"prefab\":\"stage_0001\"," +
			"\"sizeX\":16,\"sizeY\":24,\"wave\":" + waves + ",\"money\":10,\"exp\":5}," +
			"\"stageHero\":[" + heroes + "],\"stageMonster\":[" + monsters + "],\"stageProps\":[" + props + "]}";
		Dictionary<string, object> reply = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		return StageDataLoader.GetInstance().Parse(reply);
	}

	static TempSceneController StartBattle()
	{
		SceneManager.LoadScene(ScreenId.BATTLE_SCREEN);
		TempSceneController scene = TempSceneController.GetInstance();
		Assert.NotNull(scene);
		RunUntil(() => scene.battleState == BattleProcess.BattleStates.ROUNDLOOP && scene.roundState == BattleProcess.RoundStates.HEROSTART, 3000);
		return scene;
	}

	static void RunUntil(Func<bool> done, int maxFrames)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			EngineLoop.Step();
			StopAllBodies();
			// The map comes from the server on its own threads.
			if (TempSceneController.GetInstance() != null && TempSceneController.GetInstance().battleState == BattleProcess.BattleStates.SETUPSCENE)
				Thread.Sleep(1);
		}
		TempSceneController scene = TempSceneController.GetInstance();
		Assert.True(done(), "state not reached: " + (scene == null ? "no scene" : scene.battleState + "/" + scene.roundState));
	}

	// The physics engine's friction, short: whatever was set moving has stopped by the next frame.
	static void StopAllBodies()
	{
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene == null)
			return;
		foreach (BattleObject o in scene.getAllActiveCoins())
		{
			Rigidbody2D rb = o.GetComponent<Rigidbody2D>();
			if (rb != null)
				rb.velocity = Vector2.zero;
		}
	}

	static void Collide(Component a, Component b, string message)
	{
		Collision2D coll = new Collision2D(b.GetComponent<Collider2D>(), a.GetComponent<Collider2D>(), Vector2.zero);
		a.SendMessage(message, coll);
	}

	// The player's flick of the acting hero (what the finger gesture calls), then the physics
	// engine's part: the hero slides to stopAt, touches the target on the way, friction stops it.
	static void Flick(TempSceneController scene, Monster target, Vector2 stopAt)
	{
		Heros hero = scene.heroesList[(int)scene.currentHeroID];
		scene.GetFlick((ObscuredVector2)(stopAt - (Vector2)hero.transform.position).normalized, (ObscuredFloat)1f, (ObscuredFloat)0.2f, (ObscuredBool)false);
		Assert.Equal(BattleProcess.RoundStates.HEROINACTION, scene.roundState);
		EngineLoop.Step();
		hero.setPosition(stopAt.x, stopAt.y);
		Collide(hero, target, "OnCollisionEnter2D");
		Collide(target, hero, "OnCollisionEnter2D");
		EngineLoop.Step();
		Collide(hero, target, "OnCollisionExit2D");
		Collide(target, hero, "OnCollisionExit2D");
		StopAllBodies();
	}

	[Fact]
	public void FlickTurnKillsLastMonsterAndWins()
	{
		PrepareDevice();
		LoadStage(1, Hero(1, 500, -4f, -8f) + "," + Hero(2, 500, 0f, -8f),
			Monster(201, 1, 50, 30, -4f, 0f, 20) + "," + Monster(202, 1, 5000, 30, 4f, 6f, 40),
			"{\"stagePropsID\":1,\"type\":1,\"prefab\":\"props_chest\",\"x\":4,\"y\":2,\"reward\":[{\"type\":1,\"value\":300}]}");

		TempSceneController scene = StartBattle();
		Assert.Equal(1, (int)scene.wave);
		Assert.Equal(2, scene.getActiveHeroList().Count);
		Assert.Equal(2, scene.monstersList.Count);
		Heros first = scene.heroesList[(int)scene.currentHeroID];
		Monster weak = scene.monstersList.Find(m => (int)m.id == 201);

		// Round 1: the first hero slides into the weak monster and kills it; the monsters move,
		// then the next hero's round starts.
		Flick(scene, weak, new Vector2(-4f, -0.5f));
		bool sawMonsterLoop = false;
		RunUntil(() => {
			sawMonsterLoop |= scene.roundState == BattleProcess.RoundStates.MONSTERLOOP;
			return scene.roundState == BattleProcess.RoundStates.HEROSTART;
		}, 3000);
		Assert.True(sawMonsterLoop);
		Assert.False(weak.surival);
		Assert.True(first.actioned);
		Assert.NotEqual(first, scene.heroesList[(int)scene.currentHeroID]);
		Assert.Equal(1, StatisticController.GetInstance().GetIntStat(BattleStatName.Collide_With_Monster));

		// Round 2: the hero opens the chest on its way, the last monster dies, the battle is won and
		// the match result is prepared with the coins of the kills and the chest.
		Monster last = scene.monstersList.Find(m => (int)m.id == 202);
		last.mHP = 1f;
		Props chest = scene.propsController.propsList[0];
		Collide(scene.heroesList[(int)scene.currentHeroID], chest, "OnCollisionEnter2D");
		Assert.False(chest.gameObject.activeSelf);
		Flick(scene, last, new Vector2(4f, 5.5f));
		RunUntil(() => scene.battleState == BattleProcess.BattleStates.ENDGAME, 3000);
		MatchResultServerData result = GlobalData.GetInstance().matchResultServerData;
		Assert.True(result.isWin);
		Assert.Equal(101, result.stageID);
		Assert.Equal(2, result.move);
		Assert.Equal(new List<int> { 201, 202 }, result.killMonster);
		Assert.Equal(20 + 40 + 300, result.money);
		Assert.Equal(1, result.chest);
		// After the result banner the game leaves for the main screen with the match finished.
		RunUntil(() => GlobalData.GetInstance().finishedMatch, 3000);
	}

	[Fact]
	public void BombItemFallsOnTheFieldOfTheUnits()
	{
		PrepareDevice();
		LoadStage(1, Hero(1, 500, -4f, -8f), Monster(201, 1, 5000, 30, 4f, 6f));
		TempSceneController scene = StartBattle();

		// The map has no drawn edge: the bomb falls inside the 16 x 24 field centred on 0.
		UnityEngine.Random.InitState(3);
		scene.useBombItem();
		RunUntil(() => scene.bombList.Count > 0 && scene.bombList[0].gameObject.activeSelf, 300);
		Vector3 pos = scene.bombList[0].transform.position;
		Assert.InRange(pos.x, -8f, 8f);
		Assert.InRange(pos.y, -12f, 12f);
	}

	[Fact]
	public void LastHeroKilledInMonsterTurnLosesAfterContinueDeclined()
	{
		PrepareDevice();
		LoadStage(1, Hero(1, 40, -4f, -8f), Monster(201, 1, 99999, 500, -4f, 0f));
		TempSceneController scene = StartBattle();

		// The hero stops next to a monster it cannot kill; the monster's attack kills it.
		Flick(scene, scene.monstersList[0], new Vector2(-4f, -0.5f));
		RunUntil(() => scene.battleState == BattleProcess.BattleStates.ENDGAME, 3000);
		Assert.False(scene.heroesList[0].surival);
		Assert.Null(GlobalData.GetInstance().matchResultServerData);
		// Lost: the continue offer comes first; declining it ends the battle as lost.
		RunUntil(() => scene.battleUIController.flow == BattleUIController.BattleUIFlow.CONTINUE, 3000);
		scene.battleUIController.onClickGiveUpContinue();
		MatchResultServerData result = GlobalData.GetInstance().matchResultServerData;
		Assert.False(result.isWin);
		Assert.False(result.isGiveUp);
		Assert.Empty(result.killMonster);
	}

	[Fact]
	public void SavedBattleResumesInItsWaveRoundAndUnits()
	{
		PrepareDevice();
		LoadStage(2, Hero(1, 500, -4f, -8f) + "," + Hero(2, 500, 0f, -8f),
			Monster(201, 1, 50, 30, -4f, 0f) + "," + Monster(301, 2, 5000, 30, 4f, 6f) + "," + Monster(302, 2, 5000, 30, -6f, 6f));
		TempSceneController scene = StartBattle();

		// Wave 1 ends with the first flick; in wave 2 the second hero moves and the round ends (saved).
		Flick(scene, scene.monstersList[0], new Vector2(-4f, -0.5f));
		RunUntil(() => (int)scene.wave == 2 && scene.roundState == BattleProcess.RoundStates.HEROSTART, 3000);
		Monster hit = scene.monstersList.Find(m => (int)m.id == 301);
		Flick(scene, hit, new Vector2(4f, 5.5f));
		RunUntil(() => scene.roundState == BattleProcess.RoundStates.HEROSTART, 3000);
		float hitHp = (float)hit.hP;
		Assert.True(hitHp < 5000f);
		int next = (int)scene.currentHeroID;
		Assert.Equal(0, next);
		Vector3 moved = scene.heroesList[1].transform.position;

		// The game is closed and started again: the stage and the battle come back from the saves.
		SceneManager.LoadScene(EMPTY_SCENE);
		StageDataLoader.DestroyMe();
		StageDataLoader.GetInstance();
		StageDataLoader.LoadStageData();
		scene = StartBattle();

		Assert.Equal(2, (int)scene.wave);
		Assert.Equal(next, (int)scene.currentHeroID);
		Assert.Equal(new[] { 301, 302 }, scene.monstersList.ConvertAll(m => (int)m.id).ToArray());
		Assert.Equal(hitHp, (float)scene.monstersList[0].hP);
		Assert.Equal(moved, scene.heroesList[1].transform.position);
		Assert.True(scene.heroesList[1].actioned);
		TempSceneControllerData resumed = scene.save();
		Assert.Equal(2, resumed.mMoveCount);
		Assert.Equal(new[] { 201 }, resumed.mKilledMonsterList.ConvertAll(d => d.id).ToArray());
	}

	// A player on the game-server stand-in uses a battle item he no longer holds: the refusal's
	// message shows, and once it is closed the next item request goes out (and is refused again).
	[Fact]
	public void RefusedItemUse_ShowsTheError_ClosingItLetsTheNextRequestOut()
	{
		PrepareDevice(u => GS.Rewards.AddAmount(u.Row, "hpTicket", -GS.Rewards.Amount(u.Row, "hpTicket")));
		LoadStage(1, Hero(1, 500, 4f, 4f), Monster(201, 1, 5000, 30, 4f, 12f));
		TempSceneController scene = StartBattle();
		for (int i = 0; i < 2; i++)
		{
			scene.battleUIController.battleItemPopup.onClickItem(Stage.RewardType.HP, UserAsset.Type.BATTLE_HP100);
			UIAlertPopup alert = null;
			for (DateTime end = DateTime.Now.AddSeconds(15); (alert == null || !alert.isShowing) && DateTime.Now < end; Thread.Sleep(2))
			{
				EngineLoop.Step();
				alert = UIController.getInstance().uIAlertPopup;
			}
			Assert.True(alert != null && alert.isShowing, "no message for the refused item");
			Assert.Equal("no ticket", alert.messageText.text);
			alert.onClickButton();
		}
		Assert.True(scene.canUseItem());
	}

	[Fact]
	public void DataSetStage_LeaderSkillRaisesTheAttack_TheSPItemFillsTheGauges_AndTheSuperSkillHitsWithItsDamageAndStatus()
	{
		// A new player (SP tickets among his starting items) starts stage 1 of the data set.
		PrepareDevice();
		ServerConnection.GetInstance().LoadStage(1, 1, ServerConnection.GetInstance().GetTeamList()[0].teamId, 0, 0);
		Wait(() => StageDataLoader.GetInstance().GetGameData().stageInfo.stageID == 1);
		TempSceneController scene = StartBattle();

		// The captain (card 1) raises every hero's attack by a tenth.
		Heros second = scene.heroesList[1];
		Assert.Equal(150f * 1.1f, (float)second.attack, 3);
		// The SP item fills every gauge (card 2's passive lowers its gauge to 120).
		Assert.Equal(120, second.mSuperSkillControl.maxSP);
		scene.battleUIController.battleItemPopup.show();
		scene.battleUIController.battleItemPopup.onClickItem(Stage.RewardType.SP, UserAsset.Type.BATTLE_SP100);
		Wait(() => scene.getActiveHeroList().TrueForAll(h => h.mSuperSkillControl.currentSP == h.mSuperSkillControl.maxSP));
		// The item's effect ends after two seconds; the hero's turn goes on.
		Wait(() => scene.battleUIController.flow == BattleUIController.BattleUIFlow.NORMAL && scene.roundState == BattleProcess.RoundStates.HEROSTART);

		// Card 1's super skill, a fan fired beside the 500-hp monster: 400 damage and poison.
		Heros hero = scene.heroesList[(int)scene.currentHeroID];
		Monster target = scene.monstersList.Find(m => (float)m.hP == 500f);
		hero.setPosition(target.transform.position.x + 1f, target.transform.position.y);
		Assert.True(scene.battleUIController.onClickHeroIcon(hero));
		Assert.True(scene.battleUIController.onClickConfirmSkill());
		RunUntil(() => scene.roundState == BattleProcess.RoundStates.HEROSTART, 5000);
		Assert.Equal(100f, (float)target.hP);
		Assert.Equal(CoinsStatus.status.Posion, Assert.Single(target.statusList).theStatus);
		Assert.Equal(0, hero.mSuperSkillControl.currentSP);
	}

	/// <summary>A new player's battle of a stage of the data set, started as the stage info popup starts it.</summary>
	static TempSceneController StartDataSetStage(int stageID)
	{
		PrepareDevice();
		ServerConnection.GetInstance().LoadStage(1, stageID, ServerConnection.GetInstance().GetTeamList()[0].teamId, 0, 0);
		Wait(() => StageDataLoader.GetInstance().GetGameData().stageInfo.stageID == stageID);
		return StartBattle();
	}

	[Fact]
	public void DataSetStage_UnitsCarryOnlyTheirPrefabsScripts_ACollisionEndLogsNoException()
	{
		TempSceneController scene = StartDataSetStage(1);
		Monster monster = scene.monstersList[0];
		Heros hero = scene.heroesList[0];
		Assert.Null(monster.GetComponent<Heros>());
		Assert.Null(monster.GetComponent<Props>());
		Assert.Null(hero.GetComponent<Monster>());

		TextWriter console = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			Collide(monster, hero, "OnCollisionExit2D");
			Collide(hero, monster, "OnCollisionExit2D");
		}
		finally { Console.SetError(console); }
		Assert.DoesNotContain("Exception", log.ToString());
	}

	[Fact]
	public void DataSetBossStage_SpecialMonstersComeWithTheirClasses_TheCommonBossActsOnItsData_EveryOneTakesItsTurn()
	{
		TempSceneController scene = StartDataSetStage(4);
		Assert.Equal(new[] { typeof(CommonBoss), typeof(GiantBubble), typeof(IcePellets), typeof(Isabella) },
			scene.monstersList.ConvertAll(m => m.GetType()).ToArray());
		CommonBoss boss = (CommonBoss)scene.monstersList[0];

		// Round 1: the first hero slides up to the boss and stops below it. Every monster takes its
		// turn (the bubble starts charging, Isabella readies her skill); the boss waits its counter.
		Heros first = scene.heroesList[(int)scene.currentHeroID];
		float fullHp = (float)first.hP;
		Flick(scene, boss, new Vector2(0f, 3.6f));
		RunUntil(() => scene.roundState == BattleProcess.RoundStates.MONSTERLOOP, 3000);
		RunUntil(() => scene.roundState == BattleProcess.RoundStates.HEROSTART, 3000);
		Assert.True(((GiantBubble)scene.monstersList[1]).skillInCharge);
		Assert.True(((Isabella)scene.monstersList[3]).useSkill);
		Assert.Equal(fullHp, (float)first.hP);

		// Round 2: the boss moves and attacks as its data says: the hero beside it is hit.
		Flick(scene, scene.monstersList[2], new Vector2(3f, -1f));
		RunUntil(() => scene.roundState == BattleProcess.RoundStates.MONSTERLOOP, 3000);
		RunUntil(() => scene.roundState == BattleProcess.RoundStates.HEROSTART, 3000);
		Assert.True((float)first.hP < fullHp);
	}
}
