/*
 * Drives the setup and wave flow of a battle scene. Most setup steps finish by calling
 * UpdateBattleStates with the current battle state plus one, so each step hands control to
 * whatever state comes next. The setup covers hero super skills, per-wave monster spawn positions,
 * hidden monsters, ghosts and hero NPCs, and props. During play, coroutines reveal a wave's
 * monsters on a timed schedule with camera moves. The next wave is entered once every entering
 * monster has reported in. Bomb placement and round-start work (conditional spawns and monsters
 * walking away) run as coroutines too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;
using System.Xml.Serialization;

public partial class TempSceneController : BattleProcess {
	/// <summary>
	/// Builds two lists that run parallel to heroList, with -1 standing in for each null hero so
	/// positions stay aligned. For example, [A, null, B] gives skills [sA, -1, sB], and only
	/// indices 0 and 2 get a skill assigned.
	/// </summary>
	protected virtual void setupSuperSkill( List<Heros> heroList ) {
		preloadSkill( heroList );
		var superSkillList = new List<int>();
		var superSkillLvList = new List<int>();
		foreach (Heros h in heroList) {
			if (h != null) {
				superSkillList.Add((int)h.superSkill);
				superSkillLvList.Add((int)h.superSkillLevel);
			} else {
				superSkillList.Add(-1);
				superSkillLvList.Add(-1);
			}
		}
		// cd is read at the same index as heroList below, so it depends on the positional
		// alignment built above.
		List<int> cd = ServerConnection.GetInstance().GetSkillCd(superSkillList, superSkillLvList);
		
		for( int i=0; i<heroList.Count; ++i)
		{
			if( heroList[i] != null)
			{
				SuperSkills s = mSuperSkillController.AddSkill(heroList[i], cd[i]);
				heroList[i].AssignSuperSkill(s);			
			}
		}
	}

	/// <summary>
	/// The controller is fetched lazily because setupSuperSkill calls AddSkill on it.
	/// </summary>
	protected virtual void SetUpSuperSkill() {
		if (mSuperSkillController == null)
			mSuperSkillController = GetComponent<SuperSkillsController>();
		
		List<Heros> heroList = SetupSuperSkill_heroList();
		setupSuperSkill(heroList);
	}

	protected virtual void preloadSkill(List<Heros> heroesList) {
		AttackEffectController.getInstance().PreloadSkill(heroesList);
	}

	/// <summary>
	/// gd.heroesList and heroesList are read at the same index i, and entries with a null teamParam
	/// are skipped.
	/// </summary>
	protected virtual void EndSetUpHeroes() {
		setupUI();
		
		for( int i=0 ; i<(int)numberOfHero ; i++ ) {
			if( gd.heroesList[i].teamParam == null) continue;			
			if (gd.heroesList[i].teamParam.isActioned) {
				battleUIController.setIconMoved(heroesList[i]);
			}
			// Only a startSP in the range (0, 1] applies. Zero, negative values and values above 1
			// leave SP untouched.
			if (gd.heroesList[i].teamParam.startSP > 0f && 
			    gd.heroesList[i].teamParam.startSP <= 1f) {
				// startSP is a fraction of maxSP truncated to an int: maxSP 200 with startSP 0.25
				// gives GainSP(50).
				heroesList[i].GainSP((int)(heroesList[i].mSuperSkillControl.maxSP * gd.heroesList[i].teamParam.startSP), false, false);
			}
		}
		AttackEffectController.getInstance().Preload(heroesList);
		UpdateBattleStates((int)mBattleState+1);
	}

	protected virtual void setupUI() {
		battleUIController.setup(gd, false);
	}

	/// <summary>
	/// Resets all monster bookkeeping, then records one spawn-position list per wave. As a result,
	/// mMonsterSpawnPosition[wave][i] lines up with gd.waves[wave].enermyList[i], which
	/// SetupMonsterAllSpawn and MonsterSpawn depend on.
	/// </summary>
	protected virtual void SetUpMonsters() {
		mMonsterList = new List<Monster>();
		mPendingMonsterList = new Dictionary<int, List<Monster>>();
		mMonsterSpawnPosition = new List<List<Vector3>>();
		mKilledMonsterList = new List<Monster>();
		
		for (int i = 0; i < gd.waves.Count; i++) {
			List<Vector3> mPerWaveSpawnPosition = new List<Vector3>();
			for (int j = 0; j < gd.waves[i].enermyList.Count; j++) {
				mPerWaveSpawnPosition.Add(gd.waves[i].enermyList[j].spawnpoint.position);
			}
			mMonsterSpawnPosition.Add(mPerWaveSpawnPosition);
		}
		SetupMonsterAllSpawn();
	}

	/// <summary>
	/// Only HERO_NPC props produce a HeroNpc. Each one is created with its object, visual and
	/// component turned off until MonsterSpawn activates it. A null prop list leaves heroNpcList
	/// empty, but the state still advances.
	/// </summary>
	protected void setupNpc() {
		heroNpcList = new List<HeroNpc>();
		List <PropsServerData> propsList = gameData.propsSpawnpoint;
		if (propsList != null) {
			for(int i=0;i<propsList.Count;++i) {
				if (propsList[i].type == Stage.PropsType.HERO_NPC) {
					heroNpcList.Add(Instantiate(BattleResources.instance.heroNpc).GetComponent<HeroNpc>());
					heroNpcList[heroNpcList.Count-1].setup(propsList[i]);
					heroNpcList[heroNpcList.Count-1].MonsterObject.gameObject.SetActive(false);
					heroNpcList[heroNpcList.Count-1].gameObject.SetActive(false);
					heroNpcList[heroNpcList.Count-1].enabled = false;
				}
			}
		}
		UpdateBattleStates((int)mBattleState+1);
	}

	/// <summary>
	/// Passing false lets a caller set up props without advancing the battle state.
	/// </summary>
	protected void setupProps(bool updateBattleStates=true) {
		propsController = PropsController.getInstance();
		propsController.setup(gameData.propsSpawnpoint);
		propsController.onStartGame();
		
		if(updateBattleStates)
			UpdateBattleStates((int)mBattleState+1);
	}

	protected virtual void showMagicCircle(bool randomMagicCircle=true)
	{
		magicCircleController.showMagicCircle(randomMagicCircle);
	}
	
	/// <summary>
	/// With a save, the resume coroutine takes over and jumps the state itself. Without a save, the
	/// magic circle is shown and the state advances one step.
	/// </summary>
	protected virtual void EndSetUpMonsters() {
		LoadData();
		if (hasSave) {
			StartCoroutine("afterLoadData");
		} else {
			showMagicCircle(true);
			EndSetUpMonsters_UpdateBattleStates();
		}
	}

	protected virtual void EndSetUpMonsters_UpdateBattleStates() {
		UpdateBattleStates((int)mBattleState+1);
	}
	
	/// <summary>
	/// Sets ROUNDLOOP directly instead of stepping through the states, replays the saved item, then
	/// moves the round state to 2.
	/// </summary>
	IEnumerator afterLoadData( ) {
		mBattleState = BattleProcess.BattleStates.ROUNDLOOP;
		battleUIController.hidePreloading();
		yield return StartCoroutine (LoadData_battleItem());
		UpdateRoundStates(2);
	}
	
	/// <summary>
	/// Only the first set flag, checked in the order SP, HP, block, bomb, is replayed. Each replay
	/// is followed by a 2 second wait.
	/// </summary>
	IEnumerator LoadData_battleItem() {
		if ( usingSp ) {
			useSpItem(true);
			yield return new WaitForSeconds(2f);
		}else if ( usingHp ) {
			useHpItem(true);
			yield return new WaitForSeconds(2f);
		}else if ( usingBlock ) {
			useBlockItem(true);
			yield return new WaitForSeconds(2f);
		}else if ( usingBomb ) {
			useBombItem(true);
			yield return new WaitForSeconds(2f);
		}
	}
	
	protected void SetUpBombList() {
		mBombList = new List<Bomb>();
	}

	/// <summary>
	/// A monster whose prefab equals the stage boss prefab goes through the download coroutine,
	/// which is started but not awaited. Other monsters are skipped for hunter data, or created and
	/// hidden otherwise.
	/// </summary>
	protected virtual void SetupMonsterAllSpawn() {
		for(int j=0; j<mMonsterSpawnPosition.Count; ++j) {
			for (int i=0;i<mMonsterSpawnPosition[j].Count;i++) {
				EnermyServerData mD = StageDataLoader.GetInstance().GetGameData().waves[j].enermyList[i];
				if (mD.prefab==gameData.stageInfo.theParams.boss) {
					StartCoroutine(setUpDownloadMonster(i, j));
				} else {
					if (gameData is HunterGameData) continue;
					Monster monster = CreateMonster(i, j);
					monster.MonsterObject.gameObject.SetActive(false);
					monster.gameObject.SetActive(false);
					monster.enabled = false;
				}
			}
		}
		
		ghostList = new List<Ghost>();
		if (gd.stageInfo.theParams.ghost != null) {
			// One ghost is instantiated per ghost entry in the stage parameters, and each starts
			// inactive.
			Ghost temp = Resources.Load<Ghost>("Prefabs/Ghost");
			
			for(int i=0; i<gd.stageInfo.theParams.ghost.Count; ++i)
			{
				Ghost newGhost = (Ghost)Instantiate(temp);
				newGhost.setup(gd.stageInfo.theParams.ghost[i]);
				newGhost.gameObject.SetActive(false);
				ghostList.Add(newGhost);
			}
		}
		
		// This is reached once the boss download coroutines have been started, whether or not they
		// have finished.
		UpdateBattleStates((int)mBattleState+1);
	}

	private IEnumerator setUpDownloadMonster(int i, int wave, int mapId = 0) {
		yield return StartCoroutine (CreateDownloadMonster(i, wave, mapId));
	}

	protected Ghost getNewGhost(){
		Ghost temp = Resources.Load<Ghost>("Prefabs/Ghost");
		return (Ghost)Instantiate(temp);
	}

	/// <summary>
	/// Applies an optional startHP fraction to a pending monster. This only happens when the wave
	/// exists in mPendingMonsterList and index i is within that wave's list.
	/// </summary>
	protected void SetupMonsterInitParam(int i, int wave) {
		if(mPendingMonsterList.ContainsKey(wave) && mPendingMonsterList[wave].Count > i)
		{
			Monster monster = mPendingMonsterList[wave][i];
			if(monster.paramData.ContainsKey("startHP"))
			{
				float monsterStartHP = Convert.ToSingle(monster.paramData["startHP"]);
				// A fraction in (0, 1] scales mHP, with a floor of 1. mHP 500 with 0.3 gives 150,
				// while mHP 2 with 0.1 gives 0.2 and is raised to 1.
				if (monsterStartHP > 0f && monsterStartHP <= 1f) {
					monster.mHP = (float)monster.mHP * monsterStartHP;
					if ((float)monster.mHP < 1f) {
						monster.mHP = 1f;
					}
					monster.HpBar.UpdateHpBarWithoutAnim(monster);
				}
			}
		}
	}

	/// <summary>
	/// Spawns the current wave and plays the entrance sequence. Monsters whose isAutoSpawn is false
	/// are created but left disabled and are dropped from monstersList before the effects play. The
	/// state advances only after the last effect delay.
	/// </summary>
	protected virtual IEnumerator MonsterSpawn()
	{      
		yield return new WaitForSeconds(0.2f);
		
		//monster
		if(mMonsterSpawnPosition.Count > wave)
		{
			for(int i = 0; i < mMonsterSpawnPosition[wave].Count; ++i)
			{
				Monster monster = SpawnSingleMonster(i, wave);
				SetupMonsterInitParam(i, wave);
				
				monster.MonsterObject.gameObject.SetActive(false);
				// The object and component become active only for auto-spawn monsters, while the
				// visual object stays off until its start effect runs.
				monster.gameObject.SetActive(monster.isAutoSpawn);
				monster.enabled = monster.isAutoSpawn;
			}
		}
		// ghost
		for(int i=0; i<ghostList.Count;++i)
		{
			ghostList[i].MonsterObject.gameObject.SetActive(false);
			ghostList[i].gameObject.SetActive(true);
			ghostList[i].enabled = true;
		}
		
		for(int i=0; i<heroNpcList.Count;++i)
		{
			heroNpcList[i].MonsterObject.gameObject.SetActive(false);
			heroNpcList[i].gameObject.SetActive(true);
			heroNpcList[i].enabled = true;
		}
		yield return new WaitForSeconds(0.4f);
		
		BattleFieldCamera.getInstance().removeAllTarget();
		BattleFieldCamera.getInstance().spawnMonster(null);
		// Iterates backwards so that RemoveAt does not shift an element that has not yet been
		// checked.
		for(int i=monstersList.Count - 1; i>=0;i--)
		{
			if (!monstersList[i].isAutoSpawn) {
				monstersList.RemoveAt(i);
			}
		}
		int bossCount = 0;
		for(int i=0;i<monstersList.Count;++i) {
			if (monstersList[i].isBoss) {
				BattleFieldCamera.getInstance().addTarget(monstersList[i]);
			}
		}
		// Each boss takes 0.5 seconds in total: 0.2 seconds before its effect starts and 0.3
		// seconds after.
		for(int i=0;i<monstersList.Count;++i) {//start boss.
			if (monstersList[i].isBoss) {
				bossCount++;
				yield return new WaitForSeconds(0.2f);
				StartCoroutine(monstersList[i].StartEffect());
				yield return new WaitForSeconds(0.3f);
			}
		}
		// The camera pass runs if there is at least one non-boss monster, ghost or hero NPC. A
		// wave made only of bosses skips it.
		if (bossCount < monstersList.Count || ghostList.Count > 0 || heroNpcList.Count > 0) {
			// The camera methods return the time to wait before the next step.
			yield return new WaitForSeconds(battleCamera.spawnMonster(monstersList));
			yield return new WaitForSeconds(battleCamera.spawnNpc(heroNpcList));
			for(int i=0;i<monstersList.Count;++i) {
				if (!monstersList[i].isBoss) {
					StartCoroutine(monstersList[i].StartEffect());
					yield return new WaitForSeconds(0.2f);
				}
			}
			for(int i=0;i<ghostList.Count;++i) {
				StartCoroutine(ghostList[i].StartEffect());
				yield return new WaitForSeconds(0.2f);
			} 
			for(int i=0;i<heroNpcList.Count;++i) {
				StartCoroutine(heroNpcList[i].StartEffect());
				yield return new WaitForSeconds(0.2f);
			}
		}
		UpdateBattleStates((int)mBattleState+1);
	}

	/// <summary>
	/// Spawns the next wave and counts how many monsters must report entering before EnterWave
	/// runs. For hunter data, the boss prefab for this map comes from hunterGameData.boss keyed by
	/// mapId as a string, and the matching monster is downloaded and awaited.
	/// </summary>
	protected virtual IEnumerator MonsterSpawnEnterWar(int mapId = 0)
	{
		for(int i = 0; i < mMonsterSpawnPosition[wave].Count; ++i)
		{
			EnermyServerData mD = StageDataLoader.GetInstance().GetGameData().waves[wave].enermyList[i];
			HunterGameData hunterGameData = null;
			Dictionary<string, object> data = null;
			string prefabName = string.Empty;

			if (gameData is HunterGameData) {
				hunterGameData = gameData as HunterGameData;
				if (hunterGameData.boss != null && hunterGameData.boss.ContainsKey(string.Empty + mapId)) {
					data = (Dictionary<string, object>)hunterGameData.boss[string.Empty + mapId];
				}
			}
			if (data != null) {
				prefabName = data.ContainsKey("prefab") ? (string)data["prefab"] : string.Empty;
			}

			if (mD.prefab == prefabName) {
				yield return StartCoroutine(setUpDownloadMonster(i, wave, mapId));
			} else {
				Monster monster = SpawnSingleMonster(i, wave);
				SetupMonsterInitParam(i, wave);				
				monster.MonsterObject.gameObject.SetActive(false);
				// Unlike MonsterSpawn, this leaves the monster's object active state as it is and
				// only sets whether the component is enabled.
				monster.enabled = monster.isAutoSpawn;
			}
		}
		
		// remove not auto spawn monster
		for(int i=monstersList.Count - 1; i>=0;i--)
		{
			if (!monstersList[i].isAutoSpawn) {
				monstersList.RemoveAt(i);
			}
		}
		BattleFieldCamera.getInstance().removeAllTarget();
		BattleFieldCamera.getInstance().spawnMonster(null);
		// Set after the non-auto-spawn monsters are removed, so only monsters still in the list
		// are counted for ReportOneMonsterEnteredWave.
		nextWaveEnemyEnteringCount = monstersList.Count;
		int bossCount = 0;
		for(int i=0;i<monstersList.Count;++i) {
			if (monstersList[i].isBoss) {
				BattleFieldCamera.getInstance().addTarget(monstersList[i]);
			}
		}
		// Bosses get BeforeStartEffect with a 0.3 second delay before it and 0.2 seconds after,
		// ahead of the non-boss camera pass.
		for(int i=0;i<monstersList.Count;++i) {
			if (monstersList[i].isBoss) {
				bossCount++;
				yield return new WaitForSeconds(0.3f);
				monstersList[i].BeforeStartEffect();
				yield return new WaitForSeconds(0.2f);
			}
		}
		if (bossCount < monstersList.Count) {
			yield return new WaitForSeconds(BattleFieldCamera.getInstance().spawnMonster(monstersList));
			for(int i=0;i<monstersList.Count;++i) {
				if (!monstersList[i].isBoss) {
					monstersList[i].BeforeStartEffect();
					yield return new WaitForSeconds(0.2f);
				}
			}
		}
		// For hunter data with no monster visual object active, EnterWave is started directly
		// instead of waiting for entry reports.
		if(gameData is HunterGameData && newWaveAppearMonster() == 0)
			StartCoroutine(EnterWave());
	}
	
	/// <summary>
	/// Counts monsters whose visual object is active in its own right, ignoring the state of its
	/// parents.
	/// </summary>
	private int newWaveAppearMonster() {
		int appearCount = 0;
		for (int i = 0; i < monstersList.Count; i++) {
			if (monstersList[i].MonsterObject.gameObject.activeSelf)
				appearCount++;
		}
		return appearCount;
	}
	
	/// <summary>
	/// With three monsters entering, the third report brings the count to 0 and starts EnterWave.
	/// Any later reports push it below zero and do not start EnterWave again.
	/// </summary>
	public virtual void ReportOneMonsterEnteredWave() {
		nextWaveEnemyEnteringCount--;
		if (nextWaveEnemyEnteringCount == 0) {
			StartCoroutine(EnterWave());
		}
	}

	/// <summary>
	/// Waits for the start-game UI to finish before deciding on tutorials.
	/// </summary>
	protected virtual IEnumerator DisplayObjective() {
		yield return StartCoroutine(battleUIController.startGame());
		StartCoroutine(panCamera());
	}
	
	/// <summary>
	/// When the stage has tutorials, the tutorial asset name gets the server suffix and
	/// SetupTutorial is called when loading completes. Otherwise the objective phase ends
	/// immediately.
	/// </summary>
	protected virtual IEnumerator panCamera() {
		if (gd.stageInfo.tutorials.Count > 0) {
			battleUIController.hud.SetTutorialButton(true);
			
			AssetBundleController.GetInstance().LoadJSAsset("tutorial" + ServerConnection.GetInstance().GetSuffix(),0,SetupTutorial);
		}else {
			battleUIController.hud.SetTutorialButton(false);
			EndDisplayObjective();
		}
		yield break;
	}
	
	/// <summary>
	/// On a failed load, an error is prompted and the state is not advanced. On success, the
	/// tutorial UI receives EndDisplayObjective as its completion callback.
	/// </summary>
	public virtual void SetupTutorial(bool success) {
		if (!success) {
			UIController.getInstance().PromptDownloadError();
			return;
		}
		string json = AssetBundleController.GetInstance().GetJSText("tutorial" + ServerConnection.GetInstance().GetSuffix());        
		List<System.Object> stuff = Json.Deserialize(json) as List<System.Object>;
		if (stuff != null) {
			GameObject o = (GameObject)Instantiate(Resources.Load("TheFirstContent/TheFirst_MagicCircleCD", typeof(GameObject)));
			if (o != null) {
				closeInfo();
				theTutorScript = o.GetComponent<TheFirstContent>();
				theTutorScript.transform.SetParent(battleUIController.transform);
				theTutorScript.transform.localPosition = new Vector3(0f, 0f, 0f);
				theTutorScript.Dialogue.GetComponent<Canvas>().worldCamera = battleUIController.mCamera;
				theTutorScript.SetTutorials(tutorialResources.resouces, EndDisplayObjective, false);
				List<int> tutorList = gd.stageInfo.tutorials;
				// Tutorials are added in the order of the stage's id list. For each id, the parsed
				// entries are searched and the first one with a matching id is added.
				foreach (int index in tutorList) {
					foreach (Dictionary<string, System.Object> item in stuff) {
						TutorialData tutor = TutorialData.Parse(item);
						if (tutor.id == index) {
							theTutorScript.AddTutorial(tutor, false);
							break;
						}
					}
				}
			}
		} else {
			EndDisplayObjective();
		}
	}
	
	public void EndDisplayObjective() {
		UpdateBattleStates((int)mBattleState+1);
	}
	
	/// <summary>
	/// Polls every 0.3 seconds until CheckAllSteadyMonsterMove returns true, then increments the
	/// wave, updates the HUD and sets battle state 10.
	/// </summary>
	protected virtual IEnumerator EnterWave() {
		while (!CheckAllSteadyMonsterMove()) {
			yield return new WaitForSeconds(0.3f);
		}
		mCurrentWave++;
		battleUIController.hud.SetWave(getDisplayCurrentWave());
		// Adds the magic circle component if it is missing, because it is used on the next line.
		if (magicCircleController == null) {
			magicCircleController = gameObject.AddComponent<MagicCircleController>();
		}
		magicCircleController.CheckCircleShowOrHide_Wave();
		UpdateBattleStates(10);
		yield return null;
	}

	/// <summary>
	/// An empty list returns false, so a wave with no monsters is not treated as ended. Otherwise
	/// the wave ends once no monster is both surival and active.
	/// </summary>
	protected virtual ObscuredBool CheckEndWave() {
		// if all monsters die or finish path, go to endWave.
		if (monstersList.Count == 0) {
			return false;
		}
		for(int i=0; i<monstersList.Count; ++i) {
			if(monstersList[i].surival && monstersList[i].gameObject.activeSelf) {
				return false;
			}
		}
		return true;
	}

	protected virtual void ToEndWave() {
		UpdateBattleStates(11);
	}

	/// <summary>
	/// Clears mMonsterList and starts the next wave only when CheckEndGame returns false.
	/// </summary>
	protected virtual void EndWave() {
		
		mMonsterList = new List<Monster>();
		if (!CheckEndGame()) {
			StartCoroutine(NextWave());
		}
	}

	protected virtual IEnumerator NextWave() {
		mRoundState = BattleProcess.RoundStates.CHANGINGWAVE;
		
		// Shows the boss banner when the next wave is the last one. For example, totalWave 3 with
		// mCurrentWave 2 gives 3 == 3.
		if ((int)mCurrentWave + 1 == (int)totalWave) {
			yield return StartCoroutine(battleUIController.showBossWave());
		}
		else {
			yield return StartCoroutine(battleUIController.showNextWave((int)mCurrentWave + 1, (int)mTotalWave));
		}
		// Resets the entry counter before MonsterSpawnEnterWar sets it from the new wave's monster
		// list.
		nextWaveEnemyEnteringCount = 0;	
		StartCoroutine(MonsterSpawnEnterWar());
	}
	
	protected void EnterRoundLoop() {
		UpdateRoundStates(0);
	}
	
	public virtual void StartDialog(int paragraph) {
	}
	
	public virtual void ReportEndDialog() {
	}
	
	public void genBomb(Vector2 pos, ObscuredInt atk, ObscuredInt range, bool zoom = false) {
		StartCoroutine(genBombAt(pos, atk, range, zoom));
	}

	/// <summary>
	/// Places the bomb at z = -9. With zoom on, activation waits for the camera time returned by
	/// spawnObject.
	/// </summary>
	public IEnumerator genBombAt(Vector2 pos, ObscuredInt atk, ObscuredInt range, bool zoom ) {
		Bomb bomb = genBomb((int)atk, (int)range);
		bomb.transform.position = new Vector3(pos.x, pos.y, (float) - 9);
		if (zoom) {
			yield return new WaitForSeconds(battleCamera.spawnObject(bomb));
		}
		bomb.gameObject.SetActive(true);
		StartCoroutine(bomb.StartEffect());
	}
	
	public void randBomb() {
		StartCoroutine(RandBomb());
	}
	
	/// <summary>
	/// Takes a bomb from SceneResources, hides it, sets only atk and range (all other SetUp
	/// arguments are zero or none), and records it in bombList.
	/// </summary>
	public Bomb genBomb(int atk, float range) {
		Bomb bomb = SceneResources.GetInstance().GetBomb().gameObject.GetComponent<Bomb>();
		bomb.gameObject.SetActive(false);

		bomb.SetUp(0, 0f, 0, atk,Coins.AttackType.MAGE, range, 0f, 0f, 0,Nature.Element.NO,0,0);
		bombList.Add(bomb);
		
		return bomb;
	}
	
	/// <summary>
	/// Picks random positions until one is a valid tile and the bomb's collider bounds lie inside
	/// the edge polygon. The sample is inset by the bomb's size on each side. For example, an edge
	/// from -10 to 10 with a bomb width of 2 and a random value of 0.5 gives -10 + 2 + 0.5 × 16 =
	/// 0.
	/// </summary>
	public IEnumerator RandBomb() {
		Bomb bomb = genBomb((int)bombAtk, (int)bombRange);
		int randTimes=0;
	    Bounds mapEdgeBound = mTileMapEdge.bounds;
		 Vector3 pos;
		do {
			Bounds bound = bomb.GetComponent<Collider2D>().bounds;
			
			float rx = mapEdgeBound.min.x + bound.size.x + getRandomValue() * (mapEdgeBound.max.x - mapEdgeBound.min.x - bound.size.x * 2);
			float ry = mapEdgeBound.min.y + bound.size.y + getRandomValue() * (mapEdgeBound.max.y - mapEdgeBound.min.y - bound.size.y * 2);
			
			pos = new Vector3(rx, ry, (float) - 9);

			// After 100 failed tries, the bomb is placed at the first hero's position and the loop
			// ends without checking that spot.
			if(++randTimes > 100)
			{
				pos.x = gd.heroesList[0].x;
				pos.y = gd.heroesList[0].y;
				bomb.transform.position = pos;
				break;
			}

			bomb.transform.position = pos;
		} 
		while(!GetInstance().mTileMap.ValidPositionForRandomObject(pos) || !InsideEdge(mTileMapEdge.points, bomb.GetComponent<Collider2D>().bounds));
		
		
		yield return new WaitForSeconds(battleCamera.spawnObject(bomb));
		bomb.gameObject.SetActive(true);
		StartCoroutine(bomb.StartEffect());
	}
	
	/// <summary>
	/// Sets alpha on every renderer in the hierarchy through recursion, skipping objects that have
	/// a ParticleSystem.
	/// </summary>
	private void SetBuffAlpha(Transform obj, float alpha) {
		Renderer rend = obj.GetComponent<Renderer>();
		if (rend != null && obj.GetComponent<ParticleSystem>() == null) {
			Color col = rend.material.color;
			col.a = alpha;
			rend.material.color = col;
		}
		for (int i = 0; i < obj.childCount; i++) {
			SetBuffAlpha(obj.GetChild(i), alpha);
		}
	}

	public ObscuredInt ComboCount {
		get {
			return accumulateCombo;
		}
	}
	
	
	
	/// <summary>
	/// Marks the turn as started and moves the round state to 1.
	/// </summary>
	protected virtual IEnumerator StartTurn() {
		mRoundState = BattleProcess.RoundStates.STARTTURN;
		UpdateRoundStates(1);
		yield break;
	}

	/// <summary>
	/// ResetRound runs only after the round-start coroutine has finished its spawn and go-away
	/// work.
	/// </summary>
	protected virtual void StartRound() {
		mRoundState = BattleProcess.RoundStates.STARTROUND;
		StartCoroutine(onRoundStart(()=> {
			ResetRound();
		}));
	}

	protected virtual void setNeedToCheckSpawnMonster(){

	}

	/// <summary>
	/// When needToCheckSpawnMonster is set, conditional monsters for the current wave spawn and
	/// monsters whose feature_1 returns true leave. Both steps run before func is called.
	/// </summary>
	public IEnumerator onRoundStart(System.Action func){
		if(needToCheckSpawnMonster){
			setNeedToCheckSpawnMonster();

			// The conditional lists are indexed from zero, so wave 2 checks
			// conditionMonsterList[1].
			int checkWave=wave - 1;
			if(conditionMonsterList != null && conditionMonsterList.Count > checkWave){
				List<Monster> toSpawnMonsterList = new List<Monster>();
				// find out all monster that need to spawn.
				for(int i=0; i<conditionMonsterList[checkWave].Count; ++i){
					if(conditionMonsterList[checkWave][i].checkSpawn()){
						toSpawnMonsterList.Add(conditionMonsterList[checkWave][i]);
					}
				}
				// self-spawn
				if(toSpawnMonsterList.Count > 0){
					for(int j=0; j<toSpawnMonsterList.Count; j++){
						conditionMonsterList[checkWave].Remove(toSpawnMonsterList[j]);
					}
					monstersList.AddRange(toSpawnMonsterList);
					BattleFieldCamera.getInstance().removeAllTarget();
					BattleFieldCamera.getInstance().spawnMonster(toSpawnMonsterList);
					// self-spawn by the rule
					for(int j=0; j<toSpawnMonsterList.Count; j++){
						// Only the last spawn is awaited, so the others run alongside it and the
						// coroutine resumes about 1 second after the last spawn starts.
						if(j == toSpawnMonsterList.Count - 1)
						{
							yield return StartCoroutine(spwanMonster(toSpawnMonsterList[j]));
						}
						else
						{
							StartCoroutine(spwanMonster(toSpawnMonsterList[j]));
						}
					}
				}
			}

			// if some monster has gotAway feature, check if it can walk away.
			List<Monster> toGoAwayMonsterList = new List<Monster>();
			// Leaving monsters are removed from monstersList and kept in goAwayMonsterList, which
			// is created on first use.
			for(int i=0; i<monstersList.Count; ++i){
				if(monstersList[i].feature_1()){
					toGoAwayMonsterList.Add(monstersList[i]);
				}
			}
			if(toGoAwayMonsterList.Count > 0){
				for(int j=0; j<toGoAwayMonsterList.Count; j++){
					monstersList.Remove(toGoAwayMonsterList[j]);
				}
				BattleFieldCamera.getInstance().removeAllTarget();
				BattleFieldCamera.getInstance().spawnMonster(toGoAwayMonsterList);
				for(int j=0; j<toGoAwayMonsterList.Count; j++){
					if(j == toGoAwayMonsterList.Count - 1){
						yield return StartCoroutine(monsterGoAway(toGoAwayMonsterList[j]));
					}
					else{
						StartCoroutine(monsterGoAway(toGoAwayMonsterList[j]));
					}
				}
			}
		}

		func();
	}

	IEnumerator spwanMonster(Monster monster){
		monster.MonsterObject.gameObject.SetActive(false);
		monster.gameObject.SetActive(true);
		monster.enabled = true;
		StartCoroutine(monster.StartEffect());
		yield return new WaitForSeconds(1f);
	}

	IEnumerator monsterGoAway(Monster monster){
		monster.gameObject.SetActive(false);
		if(goAwayMonsterList == null){
			goAwayMonsterList = new List<Monster>();
		}
		goAwayMonsterList.Add(monster);
		yield return new WaitForSeconds(1f);
	}

	/// <summary>
	/// Clears the per-turn and passive combo counts and the per-hero combo list. accumulateCombo,
	/// which ComboCount returns, is not reset here.
	/// </summary>
	public void ResetCombo() {
		turnCombo = 0;
		passiveBonusCombo = 0;
		if (herosComboList != null) {
			herosComboList.Clear();
		}
	}

}
