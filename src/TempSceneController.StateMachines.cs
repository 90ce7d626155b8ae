using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The battle scene: fields, lifecycle and the two state machines. The battle state machine runs
/// the setup steps one after another (each step advances the state by one when it is done), then
/// the waves; inside ROUNDLOOP the round state machine runs a turn: start of turn, start of round,
/// hero start (the player flicks or uses a skill or item), the hero in action until every coin has
/// stopped, hero end (attacks and combo), the monsters' move and the end of the round.
/// </summary>
public partial class TempSceneController
{
	protected static TempSceneController mInstance;

	/// <summary>
	/// The running battle scene, or null outside a battle.
	/// </summary>
	public static TempSceneController GetInstance()
	{
		return mInstance;
	}

	#region services
	public BattleUIController battleUIController;
	public BattleFieldCamera battleCamera;
	public FingerGestureForBattle userInputController;
	protected SuperSkillsController mSuperSkillController;
	public PropsController propsController;
	public MagicCircleController magicCircleController;
	public TheFirst_Resources tutorialResources;
	protected TheFirstContent theTutorScript;
	#endregion

	#region map
	public tk2dTileMap mTileMap;
	public EdgeCollider2D mTileMapEdge;
	public float mapTop;
	public float mapBottom;
	public float mapLeft;
	public float mapRight;
	protected GameObject stagePrefab;
	protected GameObject heroRedArrow;
	#endregion

	#region data and states
	protected GameData gd;
	public GameData gameData {
		get { return gd; }
	}
	protected BattleStates mBattleState = BattleStates.LOADDATA;
	protected RoundStates mRoundState = RoundStates.STARTTURN;
	public BattleStates battleState {
		get { return mBattleState; }
	}
	public RoundStates roundState {
		get { return mRoundState; }
	}
	#endregion

	#region units
	protected List<Heros> mHeroesList = new List<Heros>();
	/// <summary>
	/// The acting heroes, by team slot (single player) or by seat (hunting). A slot without a
	/// hero holds null.
	/// </summary>
	public List<Heros> heroesList {
		get { return mHeroesList; }
	}
	protected List<Monster> mMonsterList = new List<Monster>();
	/// <summary>
	/// The monsters of the current wave that are on the field.
	/// </summary>
	public List<Monster> monstersList {
		get { return mMonsterList; }
	}
	protected Dictionary<int, List<Monster>> mPendingMonsterList = new Dictionary<int, List<Monster>>();
	protected List<List<Vector3>> mMonsterSpawnPosition = new List<List<Vector3>>();
	public List<List<Vector3>> monsterSpawnPosition {
		get { return mMonsterSpawnPosition; }
	}
	protected List<Monster> mKilledMonsterList = new List<Monster>();
	protected List<Monster> goAwayMonsterList;
	/// <summary>
	/// Monsters that enter only when their spawn condition is met, per wave index.
	/// </summary>
	public List<List<Monster>> conditionMonsterList = new List<List<Monster>>();
	protected List<Bomb> mBombList = new List<Bomb>();
	public List<Bomb> bombList {
		get { return mBombList; }
	}
	protected List<Summon> mSummonsList = new List<Summon>();
	public List<Summon> summonsList {
		get { return mSummonsList; }
	}
	public List<HeroNpc> heroNpcList = new List<HeroNpc>();
	protected List<Ghost> ghostList = new List<Ghost>();
	#endregion

	#region waves, turns and counters
	protected ObscuredInt mCurrentWave = 0;
	/// <summary>
	/// Before a wave enters: the index of the wave to spawn. After it entered: its number from 1.
	/// </summary>
	public ObscuredInt wave {
		get { return mCurrentWave; }
	}
	protected ObscuredInt mTotalWave = 0;
	public ObscuredInt totalWave {
		get { return mTotalWave; }
	}
	protected int nextWaveEnemyEnteringCount;
	protected ObscuredInt mCurrentHeroID = 0;
	public ObscuredInt currentHeroID {
		get { return mCurrentHeroID; }
	}
	protected ObscuredInt mNumberOfHero = 0;
	public ObscuredInt numberOfHero {
		get { return mNumberOfHero; }
	}
	protected int totalHeroCount;
	protected int moveCount;
	protected ObscuredInt mCurrentTurn = 0;
	protected ObscuredInt mMoney = 0;
	protected ObscuredInt mChest = 0;
	protected int mSeed;
	protected bool moveAgain;
	protected int monsterMoveCount;
	protected bool needToCheckSpawnMonster;
	#endregion

	#region combo
	protected ObscuredInt turnCombo = 0;
	protected ObscuredInt accumulateCombo = 0;
	protected ObscuredInt passiveBonusCombo = 0;
	protected ObscuredInt mMaxChain = 0;
	protected Dictionary<Heros, int> herosComboList = new Dictionary<Heros, int>();
	/// <summary>
	/// Combo burst factor per seat (captain skills raise it).
	/// </summary>
	protected float[] comboDamage = new float[] { 1f, 1f, 1f, 1f, 1f };
	/// <summary>
	/// While false, hits add no combo (for example during an item bomb).
	/// </summary>
	public bool countCombo = true;
	#endregion

	#region bombs and items
	protected ObscuredInt bombAtk = 1000;
	protected ObscuredInt bombRange = 3;
	protected int mBombRoundNext;
	protected int mWindRoundNext;
	protected bool spawnBomb;
	protected bool hasSave;
	protected bool usingBomb;
	protected bool usingSp;
	protected bool usingHp;
	protected bool usingBlock;
	protected int itemLimitedUseTime = 3;
	protected int itemUsedTime_Hp;
	protected int itemUsedTime_Sp;
	protected int itemUsedTime_Bomb;
	protected int itemUsedTime_Block;
	protected List<UserAsset.Type> usedItemPerRound = new List<UserAsset.Type>();
	protected int allHeroBlockRemain;
	protected bool isOverPowerDamage;
	protected float moveAgainFactor;
	protected ResponseObstacleBaseData spikedData;
	#endregion

	// Frames every coin must stay still before the hero's move counts as finished.
	const int STILL_FRAMES = 3;
	int stillFrames;
	float flickTime;

	#region lifecycle

	protected virtual void Awake()
	{
		mInstance = this;
		// Services wired in the scene are kept; missing ones come from their singletons.
		if (battleUIController == null)
			battleUIController = BattleUIController.getInstance();
		if (battleCamera == null)
			battleCamera = BattleFieldCamera.getInstance();
		if (userInputController == null)
			userInputController = FingerGestureForBattle.getInstance();
		mSuperSkillController = GetComponent<SuperSkillsController>();
		if (mSuperSkillController == null)
			mSuperSkillController = gameObject.AddComponent<SuperSkillsController>();
		if (magicCircleController == null)
			magicCircleController = GetComponent<MagicCircleController>();
		if (magicCircleController == null)
			magicCircleController = gameObject.AddComponent<MagicCircleController>();
		if (propsController == null)
			propsController = PropsController.getInstance();
		if (tutorialResources == null)
			tutorialResources = gameObject.AddComponent<TheFirst_Resources>();
		mSeed = Environment.TickCount;
		UnityEngine.Random.InitState(mSeed);
	}

	protected virtual void Start()
	{
		UpdateBattleStates((int)BattleStates.LOADDATA);
	}

	protected virtual void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	/// <summary>
	/// Watches the hero's move: once every coin on the field has stood still for a few physics
	/// steps, the collisions are over and the hero's move ends.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if (mBattleState != BattleStates.ROUNDLOOP || mRoundState != RoundStates.HEROINACTION)
		{
			stillFrames = 0;
			return;
		}
		if (Time.time - flickTime < 0.1f || !AllCoinsStopped())
		{
			stillFrames = 0;
			return;
		}
		if (++stillFrames >= STILL_FRAMES)
		{
			stillFrames = 0;
			UpdateRoundStates((int)RoundStates.HEROEND);
		}
	}

	protected bool AllCoinsStopped()
	{
		foreach (BattleObject o in getAllActiveCoins())
		{
			Rigidbody2D rb = o.GetComponent<Rigidbody2D>();
			if (rb != null && rb.velocity.magnitude > 0f)
				return false;
		}
		return true;
	}

	#endregion

	#region battle state machine

	public void UpdateBattleStates(int state)
	{
		mBattleState = (BattleStates)state;
		switch (mBattleState)
		{
		case BattleStates.LOADDATA:
			LoadInGameData();
			UpdateBattleStates((int)mBattleState + 1);
			break;
		case BattleStates.SETUPSCENE:
			SetUpBattleScene();
			break;
		case BattleStates.SETUPHEROES:
			SetUpHeroes();
			break;
		case BattleStates.SETUPNPC:
			setupNpc();
			break;
		case BattleStates.SETUPPROPS:
			setupProps();
			break;
		case BattleStates.SETUPMONSTERS:
			SetUpBombList();
			SetUpMonsters();
			break;
		case BattleStates.ENDSETUPMONSTERS:
			EndSetUpMonsters();
			break;
		case BattleStates.MONSTERSPAWN:
			battleUIController.hidePreloading();
			StartCoroutine(MonsterSpawn());
			break;
		case BattleStates.DISPLAYOBJECTIVE:
			StartCoroutine(DisplayObjective());
			break;
		case BattleStates.ENTERWAVE:
			StartCoroutine(EnterWave());
			break;
		case BattleStates.ROUNDLOOP:
			EnterRoundLoop();
			break;
		case BattleStates.ENDWAVE:
			EndWave();
			break;
		case BattleStates.ENDGAME:
			break;
		}
	}

	public void UpdateBattleStates(BattleStates state)
	{
		UpdateBattleStates((int)state);
	}

	/// <summary>
	/// Reads the stage that StageDataLoader holds and the counts that come from it.
	/// </summary>
	public virtual void LoadInGameData()
	{
		gd = StageDataLoader.GetInstance().GetGameData();
		mTotalWave = gd.waves.Count;
		mCurrentWave = 0;
		mCurrentTurn = 0;
		moveCount = 0;
		for (int i = 0; i < gd.waves.Count; i++)
		{
			conditionMonsterList.Add(new List<Monster>());
		}
		for (int i = 0; i < gd.stageLimits.Count; i++)
		{
			// A stage limit of the item kind caps how often battle items may be used.
			if (gd.stageLimits[i].type == (int)StageLimitType.ITEM_USE)
				itemLimitedUseTime = gd.stageLimits[i].value;
		}
		StatisticController.GetInstance().ClearBattleStat();
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Total_Wave, (int)mTotalWave);
		if (propsController == null)
			propsController = PropsController.getInstance();
	}

	/// <summary>
	/// Kinds of stage limits that the battle itself enforces.
	/// </summary>
	public enum StageLimitType
	{
		NONE = 0,
		ITEM_USE = 1,
	}

	/// <summary>
	/// Loads the map prefab (downloading its bundle if needed), builds the map and the camera,
	/// then moves on to the heroes.
	/// </summary>
	protected virtual void SetUpBattleScene()
	{
		SetUpBattleSceneData_wave();
		battleUIController.showPreloading();
		EventManager.GetInstance().addEventListener(ServerEvent.DL_STAGE_ASSET, gameObject, "onStageAssetLoaded");
		loadPrefab(false, string.Empty);
	}

	protected virtual void SetUpBattleSceneData_wave()
	{
		mCurrentWave = 0;
	}

	protected virtual bool loadPrefab(bool showDownloadPopup, string mapPrefabName)
	{
		return StageDataLoader.GetInstance().LoadPrefab(showDownloadPopup, mapPrefabName);
	}

	public virtual string getCurrentMapPrefabName()
	{
		return gd.stageInfo.prefabName;
	}

	void onStageAssetLoaded(ServerEvent se)
	{
		EventManager.GetInstance().removeEventListener(ServerEvent.DL_STAGE_ASSET, gameObject);
		if (se != null && se.result != ServerEvent.ServerResultCode.SUCCESS)
		{
			battleUIController.PromptDownloadError();
			return;
		}
		GameObject prefab = StageDataLoader.GetInstance().getStagePrefab() as GameObject;
		setupStagePrefab(prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(getCurrentMapPrefabName()));
		battleCamera.setup(mTileMapEdge);
		setupMagicCircle();
		UpdateBattleStates((int)mBattleState + 1);
	}

	/// <summary>
	/// Takes the tile map and its edge from a newly created map and measures the field.
	/// </summary>
	protected void setupStagePrefab(GameObject prefab)
	{
		stagePrefab = prefab;
		mTileMap = prefab.GetComponentInChildren<tk2dTileMap>();
		if (mTileMap == null)
			mTileMap = prefab.AddComponent<tk2dTileMap>();
		mTileMapEdge = prefab.GetComponentInChildren<EdgeCollider2D>();
		if (mTileMapEdge == null)
			mTileMapEdge = prefab.AddComponent<EdgeCollider2D>();
		if (mTileMapEdge.points == null || mTileMapEdge.points.Length < 3)
		{
			// A map without a drawn edge is bounded by the stage size (in world units), centred on 0.
			float w = (gd.stageInfo.size.x > 0 ? gd.stageInfo.size.x : 16f) / 2f;
			float h = (gd.stageInfo.size.y > 0 ? gd.stageInfo.size.y : 24f) / 2f;
			mTileMapEdge.points = new Vector2[] {
				new Vector2(-w, -h), new Vector2(w, -h), new Vector2(w, h), new Vector2(-w, h), new Vector2(-w, -h)
			};
		}
		Vector2[] points = mTileMapEdge.points;
		if (points != null && points.Length > 0)
		{
			mapLeft = mapBottom = float.MaxValue;
			mapRight = mapTop = float.MinValue;
			Vector3 offset = mTileMapEdge.transform.position;
			foreach (Vector2 p in points)
			{
				mapLeft = Mathf.Min(mapLeft, p.x + offset.x);
				mapRight = Mathf.Max(mapRight, p.x + offset.x);
				mapBottom = Mathf.Min(mapBottom, p.y + offset.y);
				mapTop = Mathf.Max(mapTop, p.y + offset.y);
			}
		}
	}

	/// <summary>
	/// Places the functional areas of the stage as magic circles.
	/// </summary>
	protected void setupMagicCircle()
	{
		if (magicCircleController == null)
			magicCircleController = gameObject.AddComponent<MagicCircleController>();
		magicCircleController.setup(gd.functionalAreaSpawnpoint);
	}

	/// <summary>
	/// Spawns the heroes of the team, fills their HP, applies the captain and super skills and
	/// their bases, then EndSetUpHeroes moves the battle on.
	/// </summary>
	protected virtual void SetUpHeroes()
	{
		mHeroesList = new List<Heros>();
		totalHeroCount = 0;
		setNumberOfHero();
		preloadCharacterImage();
		for (int i = 0; i < (int)numberOfHero; i++)
		{
			SpawnSingleHero(i);
		}
		SetUpHeroes_Hp();
		SetUpCaptainSkill();
		SetUpSuperSkill();
		setupHeroBase();
		EndSetUpHeroes();
	}

	protected virtual void setNumberOfHero()
	{
		mNumberOfHero = gd.heroesList.Count;
	}

	protected virtual void preloadCharacterImage()
	{
		SceneResources.GetInstance().PreloadCharacterImage(gd);
	}

	protected virtual void SetUpHeroes_Hp()
	{
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			if (mHeroesList[i] != null)
				mHeroesList[i].Heal(mHeroesList[i].maxHP, false);
		}
	}

	protected virtual void SetUpCaptainSkill()
	{
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			if (mHeroesList[i] != null)
				mHeroesList[i].ResetCaptainBuff();
		}
		comboDamage[0] = 1f;
		setupMyCaptainSkill(mHeroesList, 0);
	}

	/// <summary>
	/// The first hero of the list is the captain; its leader skill param may raise the attack of
	/// the team ("atk", a factor) and the combo burst of the seat ("comboDamage", added).
	/// </summary>
	protected void setupMyCaptainSkill(List<Heros> heroList, int index)
	{
		Heros captain = null;
		for (int i = 0; i < heroList.Count; i++)
		{
			if (heroList[i] != null)
			{
				captain = heroList[i];
				break;
			}
		}
		if (captain == null)
			return;
		BattleHeroServerData data = getHeroServerData(captain);
		if (data == null || data.leaderskill == null || string.IsNullOrEmpty(data.leaderskill.param))
			return;
		Dictionary<string, object> param = MiniJSON.Json.Deserialize(data.leaderskill.param) as Dictionary<string, object>;
		if (param == null)
			return;
		if (param.ContainsKey("atk"))
		{
			float atk = Parser.JsonParse<float>(param["atk"]);
			for (int i = 0; i < heroList.Count; i++)
			{
				if (heroList[i] != null)
					heroList[i].SetCaptainBuff(atk);
			}
		}
		if (param.ContainsKey("comboDamage") && index < comboDamage.Length)
		{
			comboDamage[index] += Parser.JsonParse<float>(param["comboDamage"]);
		}
	}

	protected virtual List<Heros> SetupSuperSkill_heroList()
	{
		return mHeroesList;
	}

	protected virtual void setupHeroBase()
	{
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			if (mHeroesList[i] == null)
				continue;
			BattleHeroServerData data = getHeroServerData(mHeroesList[i]);
			Sprite _base = data != null && data.baseData != null ? UIResource.getBase(data.baseData) : UIResource.getBase(data != null ? data.baseID : 0);
			SpriteRenderer sr = mHeroesList[i].objectDisplay.GetComponent<SpriteRenderer>();
			if (sr != null)
				sr.sprite = _base;
			UIResource.loadCutScene((int)mHeroesList[i].characterID);
		}
	}

	/// <summary>
	/// The stage data of a hero (by its team slot), or null.
	/// </summary>
	protected BattleHeroServerData getHeroServerData(Heros hero)
	{
		int teamID = (int)hero.teamID;
		if (gd != null && teamID >= 0 && teamID < gd.heroesList.Count)
			return gd.heroesList[teamID];
		return null;
	}

	protected virtual IEnumerator EnterWave_Wait()
	{
		yield break;
	}

	#endregion

	#region round state machine

	public void UpdateRoundStates(BattleProcess.RoundStates state)
	{
		UpdateRoundStates((int)state);
	}

	public void UpdateRoundStates(int state)
	{
		mRoundState = (RoundStates)state;
		if (mBattleState == BattleStates.ENDGAME)
			return;
		switch (mRoundState)
		{
		case RoundStates.STARTTURN:
			// A new turn: every hero may move again.
			for (int i = 0; i < mHeroesList.Count; i++)
			{
				if (mHeroesList[i] != null)
				{
					mHeroesList[i].setActioned(false);
					if (mHeroesList[i].surival && isMyHero(mHeroesList[i]))
						battleUIController.setIconNormal(mHeroesList[i]);
				}
			}
			StartCoroutine(StartTurn());
			break;
		case RoundStates.STARTROUND:
			StartRound();
			break;
		case RoundStates.HEROSTART:
			HeroStart();
			break;
		case RoundStates.SHOWOUTSKILLRANGE:
			break;
		case RoundStates.HEROSKILLUSE:
			break;
		case RoundStates.CHECKENDGAME:
			CheckEndGame_Round();
			break;
		case RoundStates.HEROINACTION:
			flickTime = Time.time;
			stillFrames = 0;
			break;
		case RoundStates.HEROEND:
			StartCoroutine(HeroEndProcess());
			break;
		case RoundStates.CHECKENDMONSTERSPAWNING:
			StartCoroutine(CheckEndMonsterSpawning());
			break;
		case RoundStates.MONSTERLOOP:
			StartCoroutine(MonsterLoop());
			break;
		case RoundStates.ROUNDEND:
			RoundEnd();
			break;
		case RoundStates.CHANGINGWAVE:
			break;
		}
	}

	/// <summary>
	/// After a skill, an item or a cancelled skill: ends the battle or the wave if that is due,
	/// otherwise the same hero may act again.
	/// </summary>
	protected void CheckEndGame_Round()
	{
		if (CheckEndGame())
			return;
		if (CheckEndWave())
		{
			ToEndWave();
			return;
		}
		mRoundState = RoundStates.HEROSTART;
		Heros hero = currentHero;
		if (hero != null && hero.surival && canAction())
		{
			userInputController.SetEnable();
			if (hero.displayController != null)
				hero.displayController.DisplayCanAttack();
		}
	}

	/// <summary>
	/// The acting hero, or null.
	/// </summary>
	protected Heros currentHero {
		get {
			int id = (int)mCurrentHeroID;
			return id >= 0 && id < mHeroesList.Count ? mHeroesList[id] : null;
		}
	}

	/// <summary>
	/// Picks the hero that acts now and waits for the flick.
	/// </summary>
	protected virtual void HeroStart()
	{
		mRoundState = RoundStates.HEROSTART;
		Heros hero = currentHero;
		// Only a missing, dead, stunned or frozen hero hands over; who acts next is chosen by
		// HeroStart_nextHero (and, between rounds, by _EndRound).
		if (hero == null || !hero.surival || hero.CheckStatus(CoinsStatus.status.Stunned) || hero.CheckStatus(CoinsStatus.status.Frozen))
		{
			HeroStart_nextHero(mHeroesList);
			return;
		}
		// A hero kept off the field (a reserve, one changed out or hidden on a map change) comes on.
		if (!hero.gameObject.activeSelf)
			StartCoroutine(hero.StartEffect());
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			if (mHeroesList[i] != null && mHeroesList[i] != hero && mHeroesList[i].surival)
				HeroStart_setIconNormal(mHeroesList[i]);
		}
		HeroStart_setIconCurrent(hero);
		battleCamera.heroReadyMove(hero);
		hero.StartSelfRound();
		if (hero.displayController != null)
			hero.displayController.DisplayCanAttack();
		userInputController.SetEnable();
		if (canAction())
			battleUIController.showForceBar(true);
	}

	/// <summary>
	/// Used when a boss lets the next hero act: the hero is already prepared, only the state is
	/// set back to waiting for its flick.
	/// </summary>
	public void mHeroStart()
	{
		mRoundState = RoundStates.HEROSTART;
	}

	/// <summary>
	/// Used when a boss has made every hero skip: the heroes' part of the round is over.
	/// </summary>
	public void mRoundEnd()
	{
		UpdateRoundStates((int)RoundStates.MONSTERLOOP);
	}

	public void setCurrentHeroID(ObscuredInt id)
	{
		mCurrentHeroID = id;
	}

	/// <summary>
	/// Looks, from the current slot on, for the next hero that is alive, has not moved this turn
	/// and is not stunned or frozen. A stunned or frozen one skips its move.
	/// </summary>
	protected virtual void HeroStart_nextHero(List<Heros> heroesList)
	{
		int count = heroesList.Count;
		for (int n = 0; n < count; n++)
		{
			int i = ((int)mCurrentHeroID + n) % count;
			Heros hero = heroesList[i];
			if (hero == null || !hero.surival || hero.actioned)
				continue;
			if (hero.CheckStatus(CoinsStatus.status.Stunned) || hero.CheckStatus(CoinsStatus.status.Frozen))
			{
				HeroStart_setIconNormal(hero);
				hero.skipTurn();
				battleUIController.setIconMoved(hero);
				continue;
			}
			HeroStart_setCurrentHeroID(i);
			HeroStart();
			return;
		}
		HeroStart_allHeroSkip();
	}

	protected virtual void HeroStart_setCurrentHeroID(int i)
	{
		mCurrentHeroID = i;
	}

	protected virtual void HeroStart_allHeroSkip()
	{
		UpdateRoundStates((int)RoundStates.MONSTERLOOP);
	}

	protected virtual void HeroStart_setIconCurrent(Heros hero)
	{
		battleUIController.setIconCurrent(hero);
	}

	protected virtual void HeroStart_setIconNormal(Heros hero)
	{
		battleUIController.setIconNormal(hero);
	}

	/// <summary>
	/// The player's flick of the current hero.
	/// </summary>
	public virtual void GetFlick(ObscuredVector2 dir, ObscuredFloat speed, ObscuredFloat flickTime, ObscuredBool leftUp, bool holdFlick = false)
	{
		if (mBattleState != BattleStates.ROUNDLOOP || mRoundState != RoundStates.HEROSTART)
			return;
		Heros hero = currentHero;
		if (hero == null)
			return;
		Vector2 direction = (Vector2)dir;
		userInputController.SetDisable();
		battleUIController.showForceBar(false);
		afterFlick(direction, (float)speed, (float)flickTime, (bool)leftUp, holdFlick);
		moveCount++;
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Number_Of_Move, 1);
		UpdateRoundStates((int)RoundStates.HEROINACTION);
		hero.setActioned(true);
		hero.ToMove(direction, speed, flickTime, leftUp, holdFlick);
	}

	public virtual void afterFlick(Vector2 dir, float speed, float flickTime, bool leftUp, bool holdFlick)
	{
	}

	/// <summary>
	/// All coins have stopped: the props react, the heroes attack, the combo bursts go off, then
	/// the hero's move ends.
	/// </summary>
	IEnumerator HeroEndProcess()
	{
		if (!propsBeforeAllHeroAttack())
			yield break;
		beforeHeroAttack();
		List<Heros> attackers = new List<Heros>();
		Heros hero = currentHero;
		if (hero != null && hero.surival)
			attackers.Add(hero);
		yield return StartCoroutine(heroAttackControl(attackers, false, summonsList, true));
		yield return StartCoroutine(ComboBurst());
		killDeadMonsters();
		updateMonsterKill();
		checkHeroKilled();
		HeroEnd();
	}

	/// <summary>
	/// Props react to where the heroes stopped. Returns false when a prop took over the flow.
	/// </summary>
	protected virtual bool propsBeforeAllHeroAttack()
	{
		if (propsController != null)
			propsController.beforeAllHeroAttack();
		return true;
	}

	/// <summary>
	/// The given heroes attack one after another; the summons attack after them when asked and
	/// count down their lifetime.
	/// </summary>
	public IEnumerator heroAttackControl(List<Heros> heroList, bool isSkill, List<Summon> summons, bool withSummon)
	{
		for (int i = 0; i < heroList.Count; i++)
		{
			Heros hero = heroList[i];
			if (hero == null || !hero.surival || !hero.gameObject.activeSelf)
				continue;
			yield return StartCoroutine(hero.HeroAttack());
		}
		if (withSummon && summons != null)
		{
			for (int i = summons.Count - 1; i >= 0; i--)
			{
				Summon summon = summons[i];
				if (summon == null || !summon.surival)
					continue;
				yield return StartCoroutine(summon.HeroAttack());
				if (!isSkill && summon.checkCdIsZero())
				{
					summons.RemoveAt(i);
					summon.safeDestroy();
				}
			}
		}
	}

	/// <summary>
	/// Each monster that took damage this round bursts with the combo of the turn.
	/// </summary>
	IEnumerator ComboBurst()
	{
		int combo = (int)turnCombo + (int)passiveBonusCombo;
		List<Monster> monsters = new List<Monster>(mMonsterList);
		bool any = false;
		for (int i = 0; i < monsters.Count; i++)
		{
			Monster m = monsters[i];
			if (m == null || !m.surival || !m.gameObject.activeSelf || !m.willApplyComboDamage(combo))
				continue;
			any = true;
			m.showComboDamageRange(combo);
			m.comboDamage(getCanAttackMonsterList(), combo);
		}
		if (any)
			yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Removes heroes killed during the move from play and marks their icons.
	/// </summary>
	public void checkHeroKilled()
	{
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			Heros hero = mHeroesList[i];
			// A hero whose HP the attacks of the move brought to 0 dies now.
			if (hero != null && hero.surival && hero.CheckKilled())
				hero.Killed();
			if (hero != null && !hero.surival)
			{
				battleUIController.setIconDie(hero);
				if (!killedHeroes.Contains(hero))
				{
					killedHeroes.Add(hero);
					hunterScore_onDie(hero);
				}
			}
			else if (hero != null)
			{
				killedHeroes.Remove(hero);
			}
		}
	}

	// Heroes already counted as dead (a revived hero leaves the list).
	readonly List<Heros> killedHeroes = new List<Heros>();

	/// <summary>
	/// Monsters whose HP the attacks brought to 0 die now (before the kills are counted).
	/// </summary>
	protected void killDeadMonsters()
	{
		foreach (Monster m in mMonsterList)
		{
			if (m != null && m.surival && m.CheckKilled())
				m.Killed();
		}
	}

	protected virtual void updateMonsterKill()
	{
		for (int i = 0; i < mMonsterList.Count; i++)
		{
			Monster m = mMonsterList[i];
			if (m != null && !m.surival && !mKilledMonsterList.Contains(m))
			{
				mKilledMonsterList.Add(m);
				mMoney += RewardCoins(m.rewardList);
				StatisticController.GetInstance().AddToBattleStat(BattleStatName.Number_Of_Killed, 1);
			}
		}
	}

	/// <summary>
	/// A hero touched a prop holding a reward (a chest): it opens, its coins go to the result.
	/// </summary>
	public void collectProps(Props props)
	{
		if (props.reward == null || props.reward.Count == 0 || !props.gameObject.activeSelf)
			return;
		mChest += 1;
		mMoney += RewardCoins(props.reward);
		props.gameObject.SetActive(false);
	}

	static int RewardCoins(List<RewardServerData> rewards)
	{
		int coins = 0;
		foreach (RewardServerData r in rewards ?? new List<RewardServerData>())
		{
			if (r.reward == Stage.RewardType.COINS)
				coins += (int)r.value;
		}
		return coins;
	}

	protected virtual void beforeHeroAttack()
	{
	}

	protected virtual void beforeHeroEnd()
	{
	}

	protected virtual void beforeMonsterEnd()
	{
	}

	/// <summary>
	/// Ends the current hero's move. A hero granted a move again acts once more, otherwise the
	/// monsters move.
	/// </summary>
	protected virtual void HeroEnd()
	{
		Heros hero = currentHero;
		moveAgain = hero != null && hero.surival && hero.moveAgain;
		beforeHeroEnd();
		accumulateCombo = (int)accumulateCombo + (int)turnCombo;
		StatisticController.GetInstance().SetMaxBattleStat(BattleStatName.Max_Number_Of_Combo, (int)turnCombo);
		StatisticController.GetInstance().SetMaxBattleStat(BattleStatName.Max_Number_Of_Accumulated_Combo, (int)accumulateCombo);
		if (CheckEndGame())
			return;
		if (moveAgain)
		{
			// The same hero acts again in a new round (no monster move in between).
			hero.moveAgain = false;
			hero.setActioned(false);
			onHeroMoveAgain(hero);
			ResetCombo();
			UpdateRoundStates((int)RoundStates.STARTROUND);
			return;
		}
		if (hero != null)
		{
			hero.EndAction();
			if (hero.surival)
				battleUIController.setIconMoved(hero);
		}
		userInputController.SetDisable();
		if (CheckEndWave())
		{
			// The next wave starts a new turn with the hero after this one.
			if (!(gd is HunterGameData))
				mCurrentHeroID = Math.Max(0, NextHeroIndex(false));
			ToEndWave();
			return;
		}
		StartCoroutine(MonsterStart());
	}

	/// <summary>
	/// The monsters' part of the round.
	/// </summary>
	protected virtual IEnumerator MonsterStart()
	{
		UpdateRoundStates((int)RoundStates.MONSTERLOOP);
		yield break;
	}

	/// <summary>
	/// Every monster on the field acts in turn (count down, move, attack, skills), then the
	/// bombs and the magic circles of the round; then the round ends.
	/// </summary>
	IEnumerator MonsterLoop()
	{
		battleUIController.setMonsterTurn(true);
		monsterMoveCount = 0;
		List<Monster> monsters = new List<Monster>(mMonsterList);
		for (int i = 0; i < monsters.Count; i++)
		{
			Monster m = monsters[i];
			if (m == null || !m.surival || !m.gameObject.activeSelf)
				continue;
			yield return StartCoroutine(m.DoAction());
			if (getActiveHeroList().Count == 0)
				break;
		}
		for (int i = 0; i < ghostList.Count; i++)
		{
			if (ghostList[i] != null && ghostList[i].gameObject.activeSelf && ghostList[i].surival)
				yield return StartCoroutine(ghostList[i].DoAction());
		}
		for (int i = 0; i < heroNpcList.Count; i++)
		{
			if (heroNpcList[i] != null && heroNpcList[i].gameObject.activeSelf && heroNpcList[i].surival)
				yield return StartCoroutine(heroNpcList[i].DoAction());
		}
		if (propsController != null)
			propsController.afterMonsterMove();
		battleUIController.setMonsterTurn(false);
		beforeMonsterEnd();
		checkHeroKilled();
		UpdateRoundStates((int)RoundStates.ROUNDEND);
	}

	/// <summary>
	/// Waits until the monsters of a new map or wave have entered, then ends the round.
	/// </summary>
	IEnumerator CheckEndMonsterSpawning()
	{
		while (!CheckAllSteadyMonsterMove())
			yield return new WaitForSeconds(0.3f);
		UpdateRoundStates((int)RoundStates.ROUNDEND);
	}

	/// <summary>
	/// Whether every monster has finished moving.
	/// </summary>
	public bool CheckAllSteadyMonsterMove()
	{
		for (int i = 0; i < mMonsterList.Count; i++)
		{
			Monster m = mMonsterList[i];
			if (m == null || !m.gameObject.activeSelf)
				continue;
			Rigidbody2D rb = m.GetComponent<Rigidbody2D>();
			if (rb != null && rb.velocity.magnitude > 0f)
				return false;
		}
		return true;
	}

	protected void RoundEnd()
	{
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			if (mHeroesList[i] != null && mHeroesList[i].surival)
				mHeroesList[i].resetRoundPassiveBuff();
		}
		if (magicCircleController != null)
			magicCircleController.onRoundEnd();
		mCurrentTurn = (int)mCurrentTurn + 1;
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Number_Of_Turn, 1);
		usedItemPerRound.Clear();
		if (CheckEndGame())
			return;
		bool allMoved = true;
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			if (mHeroesList[i] != null && mHeroesList[i].surival && !mHeroesList[i].actioned)
			{
				allMoved = false;
				break;
			}
		}
		needToCheckSpawnMonster = true;
		_EndRound(allMoved);
	}

	/// <summary>
	/// Saves the battle and goes on: a new turn when every hero has moved (or the turn was
	/// passed), otherwise the next round of the same turn.
	/// </summary>
	protected virtual void _EndRound(bool passedTurn)
	{
		int next = passedTurn ? -1 : NextHeroIndex(true);
		if (next < 0)
		{
			// Everyone has moved: a new turn starts with the first living hero.
			mCurrentHeroID = 0;
			mCurrentHeroID = Math.Max(0, currentHero != null && currentHero.surival ? 0 : NextHeroIndex(false));
		}
		else
		{
			mCurrentHeroID = next;
		}
		// Saved with the hero who acts next, so a resumed battle goes on with that hero.
		SaveData();
		UpdateRoundStates((int)(next < 0 ? RoundStates.STARTTURN : RoundStates.STARTROUND));
	}

	/// <summary>
	/// The slot of the next living hero after the current one (only those that have not moved
	/// when notActioned), or -1.
	/// </summary>
	protected int NextHeroIndex(bool notActioned)
	{
		int count = mHeroesList.Count;
		for (int n = 1; n <= count; n++)
		{
			int i = ((int)mCurrentHeroID + n) % count;
			Heros h = mHeroesList[i];
			if (h != null && h.surival && (!notActioned || !h.actioned))
				return i;
		}
		return -1;
	}

	#endregion
}
