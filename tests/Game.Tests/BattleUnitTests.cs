using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Battle units (stage battle, unit side): heroes and monsters spawned by the battle scene, the hit of a
/// flicked hero, statuses over the rounds, element / critical / block rules, save and load.
/// </summary>
public class BattleUnitTests : IDisposable
{
	readonly string dataPath;
	BattleUnitScene scene;

	public BattleUnitTests()
	{
		TestWorld.Reset();
		dataPath = Path.Combine(Path.GetTempPath(), "battleunit_" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
		scene = new GameObject("BattleScene").AddComponent<BattleUnitScene>();
	}

	public void Dispose()
	{
		SceneManager.Register("BattleUnitTests_Empty", delegate { });
		SceneManager.LoadScene("BattleUnitTests_Empty");
		StageDataLoader.GetInstance().mGameData = null;
		try { Directory.Delete(dataPath, true); } catch (Exception) { }
	}

	static BattleHeroServerData HeroData(int id, Nature.Element element, float x, float y, string passive = null)
	{
		BattleHeroServerData h = new BattleHeroServerData();
		h.stageHeroID = id; h.cardID = 100 + id; h.level = 1; h.element = element;
		h.hp = 500; h.atk = 100; h.def = 40; h.rcv = 10; h.size = 2;
		h.aoeType = (int)Coins.AttackType.MELEE; h.aoeRange = 6; h.aoeRange2 = 6;
		h.pos.Add(new HeroPositionServerData(x, y));
		// A full-screen super skill (param: range type 3).
		h.superskill = new SkillServerData();
		h.superskill.skillID = 1;
		h.superskill.param = "[3,0,0,1,0,0]";
		if (passive != null)
		{
			SkillServerData p = new SkillServerData();
			p.skillID = 2;
			p.param = passive;
			h.passiveskill.Add(p);
		}
		return h;
	}

	static EnermyServerData MonsterData(int id, Nature.Element element, float x, float y)
	{
		EnermyServerData m = new EnermyServerData();
		m.stageMonsterID = id; m.monsterNo = 200 + id; m.element = element;
		m.hp = 1000; m.def = 50; m.atk = 30; m.rcv = 0; m.size = 2; m.maxCD = 2;
		m.aoeType = Coins.AttackType.MELEE; m.detectRange = 10; m.movement = 1;
		m.spawnpoint = new SpawnpointServerData(new Vector3(x, y, 0f), default(Stage.SpawnType));
		return m;
	}

	GameData Stage(List<BattleHeroServerData> heroes, params EnermyServerData[] monsters)
	{
		GameData gd = new GameData();
		gd.stageInfo = new StageInfo();
		gd.heroesList.AddRange(heroes);
		WaveServerData wave = new WaveServerData();
		wave.enermyList.AddRange(monsters);
		gd.waves.Add(wave);
		scene.Use(gd);
		return gd;
	}

	// Frames of the engine; the test plays the physics engine: every coin has stopped by the end of a frame.
	void Frames(int n, Func<bool> until = null)
	{
		for (int i = 0; i < n && (until == null || !until()); i++)
		{
			EngineLoop.Step();
			foreach (Rigidbody2D rb in scene.UnitBodies())
				rb.velocity = Vector2.zero;
		}
	}

	[Fact]
	public void FlickedHeroHitsMonsterItCollidedWith()
	{
		// Touching an enemy halves its defence for the hit (link passive); after its move the hero
		// takes half damage (its own link cut).
		EnermyServerData strong = MonsterData(11, Nature.Element.WOOD, 4f, 0f);
		strong.atk = 200;
		Stage(new List<BattleHeroServerData> { HeroData(1, Nature.Element.FIRE, 0f, 0f, "{\"linkEnemy\":{\"def\":-0.5},\"amDamageDown\":{\"DownP\":0.5}}") },
			strong);
		Heros hero = scene.SpawnHeroes()[0];
		Monster monster = scene.SpawnMonster(0, 0);
		Assert.Equal(1000f, (float)monster.hP);
		Assert.Equal(50f, (float)monster.defence);

		scene.BeginHeroTurn();
		Assert.True(hero.canAction());
		scene.GetFlick(new Vector2(1f, 0f), 0.5f, 0.2f, false);
		Assert.True(hero.GetComponent<Rigidbody2D>().velocity.x > 0f);
		EngineLoop.Step();
		// The physics engine: the hero reaches the monster, both are told of the contact, the
		// hero bounces back to x = 1 and stops there (monster edge 2.5 from its centre: the outer
		// third of its range, one hit).
		hero.setPosition(3f, 0f);
		hero.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(monster.GetComponent<Collider2D>(), hero.GetComponent<Collider2D>(), new Vector2(20f, 0f)));
		monster.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D(hero.GetComponent<Collider2D>(), monster.GetComponent<Collider2D>(), new Vector2(-20f, 0f)));
		Assert.Equal(25f, (float)monster.defence);
		hero.setPosition(1f, 0f);
		Frames(600, () => scene.roundState == BattleProcess.RoundStates.MONSTERLOOP);

		Assert.Equal(BattleProcess.RoundStates.MONSTERLOOP, scene.roundState);
		// 100² / (5 × 25) = 80, × 1.3 for the first melee hit, × 1.5 fire on wood = 156.
		Assert.Equal(1000f - 156f, (float)monster.hP);
		Assert.True(hero.actioned);

		// The monster has no passive skill; its hit is still cut once.
		float hp = hero.hP;
		monster.ReportDoDamageOn(hero, monster, 1, true);
		// 200² / (5 × 40) = 200, × 0.5 wood on fire, × 0.5 the cut.
		Assert.Equal(50f, hp - (float)hero.hP);
	}

	[Fact]
	public void StatusesActOnTheirRoundsCountDownAndStun()
	{
		Stage(new List<BattleHeroServerData> { HeroData(1, Nature.Element.FIRE, 0f, 0f) },
			MonsterData(11, Nature.Element.NO, 4f, 0f));
		Heros hero = scene.SpawnHeroes()[0];
		Monster monster = scene.SpawnMonster(0, 0);

		// Poison of half the hero's attack (50) for 2 rounds: 30% of it (15) each round.
		monster.AddStatus(hero, CoinsStatus.status.Posion, new SuperSkillStatus(SuperSkillStatusType.ATKDOWN, 2, 0.5f), Nature.Element.NO);
		monster.AddStatus(hero, CoinsStatus.status.Stunned, 1);

		scene.StartCoroutine(monster.DoAction());
		Frames(300, () => monster.roundEnded);
		Assert.True(monster.roundEnded);
		Assert.Equal(985f, (float)monster.hP);
		Assert.Equal(2, (int)monster.remainRound); // stunned: it did not act (its skill counter holds)
		Assert.False(monster.CheckContainStatus(CoinsStatus.status.Stunned));
		Assert.Equal(1, monster.getStatus(CoinsStatus.status.Posion).remain);

		scene.StartCoroutine(monster.DoAction());
		Frames(300, () => monster.roundEnded);
		Assert.True(monster.roundEnded);
		Assert.Equal(970f, (float)monster.hP);
		Assert.Equal(1, (int)monster.remainRound); // no longer stunned: it acted
		Assert.Same(hero, monster.lockon);
		Assert.False(monster.CheckContainStatus(CoinsStatus.status.Posion));

		// A stunned hero is skipped by the scene for the round its stun lasts, then acts again.
		hero.AddStatus(monster, CoinsStatus.status.Stunned, 1);
		Assert.False(hero.canAction());
		scene.BeginHeroTurn();
		Assert.True(hero.actioned);
		Frames(600, () => scene.roundState == BattleProcess.RoundStates.HEROSTART);
		Assert.Equal(BattleProcess.RoundStates.HEROSTART, scene.roundState);
		Assert.False(hero.CheckContainStatus(CoinsStatus.status.Stunned));
		Assert.True(hero.canAction());

		// A burning hero that stops where the map has no tile ends its move with no exception.
		hero.AddStatus(monster, CoinsStatus.status.Fire, 2);
		scene.GetFlick(new Vector2(-1f, 0f), 0.5f, 0.2f, false);
		TextWriter console = Console.Error;
		StringWriter log = new StringWriter();
		Console.SetError(log);
		try
		{
			EngineLoop.Step();
			hero.setPosition(-99f, 0f);
			Frames(600, () => scene.roundState == BattleProcess.RoundStates.MONSTERLOOP);
		}
		finally { Console.SetError(console); }
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.True(hero.CheckContainStatus(CoinsStatus.status.Fire));
	}

	[Fact]
	public void ElementCriticalAndBlockRules()
	{
		// 30% critical chance, critical damage 1.5 + 0.5.
		Stage(new List<BattleHeroServerData> { HeroData(1, Nature.Element.FIRE, 0f, 0f, "{\"cri\":0.3,\"criDamage\":0.5}") },
			MonsterData(11, Nature.Element.WOOD, 3f, 0f), MonsterData(12, Nature.Element.WATER, -3f, 0f),
			MonsterData(13, Nature.Element.FIRE, 0f, 3f));
		Heros hero = scene.SpawnHeroes()[0];
		Monster wood = scene.SpawnMonster(0, 0);
		Monster water = scene.SpawnMonster(1, 0);
		Monster fire = scene.SpawnMonster(2, 0);
		// Each hit rolls its critical (under 0.3) and then the target's block (under 0.1).
		Func<Monster, float, float, float> hit = delegate (Monster m, float criRoll, float blockRoll)
		{
			scene.rolls.Enqueue(criRoll);
			scene.rolls.Enqueue(blockRoll);
			float before = m.hP;
			hero.ReportDoDamageOn(m, hero, 1, true);
			return before - (float)m.hP;
		};

		// Base 100² / (5 × 50) = 40.
		Assert.Equal(60f, hit(wood, 0.9f, 0.9f));  // fire beats wood: × 1.5
		Assert.Equal(20f, hit(water, 0.9f, 0.9f)); // water beats fire: × 0.5
		Assert.Equal(80f, hit(fire, 0.1f, 0.9f));  // critical: × 2
		Assert.Equal(20f, hit(fire, 0.9f, 0.05f)); // blocked: × 0.5
		// Light and dark are each strong against the other.
		Assert.Equal(1, Nature.getIsEffectDamage(Nature.Element.LIGHT, Nature.Element.DARK));
		Assert.Equal(1, Nature.getIsEffectDamage(Nature.Element.DARK, Nature.Element.LIGHT));
	}

	[Fact]
	public void SavedMonsterLoadsWithItsState()
	{
		Stage(new List<BattleHeroServerData> { HeroData(1, Nature.Element.FIRE, 0f, 0f) },
			MonsterData(11, Nature.Element.NO, 4f, 0f), MonsterData(12, Nature.Element.NO, 6f, 0f));
		Heros hero = scene.SpawnHeroes()[0];
		Monster monster = scene.SpawnMonster(0, 0);
		monster.AddStatus(hero, CoinsStatus.status.Posion, new SuperSkillStatus(SuperSkillStatusType.ATKDOWN, 2, 0.5f), Nature.Element.NO);
		monster.AddStatus(hero, CoinsStatus.status.DefDown, new SuperSkillStatus(SuperSkillStatusType.DEFDOWN, 3, 0.2f), Nature.Element.NO);
		monster.DirectDamage(100f);
		monster.setPosition(2f, 3f);
		// A hidden value of a super skill (installed: its HP is in the HP above) with 2 rounds left.
		HiddenCoinValue hidden = new HiddenCoinValue(monster, 2, 10, 0, 0, 0);
		hidden.installed = true;
		monster.hiddenCoinValueList.Add(hidden);
		float defence = monster.defence;
		Assert.Equal(40f, defence); // 50 × (1 − 0.2)

		// Written and read back as the battle save does (JSON).
		BattleObjectData data = JsonUtility.FromJson<BattleObjectData>(JsonUtility.ToJson(monster.save()));
		Monster loaded = scene.SpawnMonster(1, 0);
		loaded.load(data);

		Assert.Equal(900f, (float)loaded.hP);
		Assert.Equal(new Vector2(2f, 3f), (Vector2)loaded.transform.position);
		Assert.Equal(defence, (float)loaded.defence);
		Assert.Equal(3, loaded.getStatus(CoinsStatus.status.DefDown).remain);
		Assert.Equal(2, loaded.getStatus(CoinsStatus.status.Posion).remain);
		HiddenCoinValue loadedHidden = Assert.Single(loaded.hiddenCoinValueList);
		Assert.Equal(new[] { 2, 10 }, new[] { loadedHidden.remain, loadedHidden.atk });
		Assert.True(loadedHidden.installed);
		// The loaded poison still works on its owner: 15 at the start of its round.
		loaded.StartSelfRound();
		Assert.Equal(885f, (float)loaded.hP);
	}
}

/// <summary>
/// The battle scene as these tests drive it: the stage data is handed over directly (the stage
/// loader's part) and map and effect assets are not loaded, so the scene's start is left out.
/// Rolls come from a queue the test fills (as the hunting scene overrides them with shared seeds),
/// 0.99 when it is empty (no block, no critical).
/// </summary>
public class BattleUnitScene : TempSceneController
{
	public Queue<float> rolls = new Queue<float>();

	protected override void Start()
	{
	}

	protected override void preloadSkill(List<Heros> heroesList)
	{
	}

	public void Use(GameData data)
	{
		StageDataLoader.GetInstance().mGameData = data;
		gd = data;
		mTotalWave = data.waves.Count;
	}

	/// <summary>The team spawned and given its super skills, as SetUpHeroes does.</summary>
	public List<Heros> SpawnHeroes()
	{
		mHeroesList = new List<Heros>();
		setNumberOfHero();
		for (int i = 0; i < (int)numberOfHero; i++)
			SpawnSingleHero(i);
		SetUpSuperSkill();
		return mHeroesList;
	}

	public Monster SpawnMonster(int i, int wave)
	{
		Monster m = SpawnSingleMonster(i, wave);
		m.gameObject.SetActive(true);
		return m;
	}

	/// <summary>The round loop at the current hero's start (the setup states are done, wave 1 entered).</summary>
	public void BeginHeroTurn()
	{
		mBattleState = BattleStates.ROUNDLOOP;
		mCurrentWave = 1;
		UpdateRoundStates(RoundStates.HEROSTART);
	}

	public List<Rigidbody2D> UnitBodies()
	{
		List<Rigidbody2D> list = new List<Rigidbody2D>();
		foreach (Heros h in mHeroesList)
			if (h != null) list.Add(h.GetComponent<Rigidbody2D>());
		foreach (Monster m in mMonsterList)
			if (m != null) list.Add(m.GetComponent<Rigidbody2D>());
		return list;
	}

	public override float getRandomValue()
	{
		return rolls.Count > 0 ? rolls.Dequeue() : 0.99f;
	}
}
