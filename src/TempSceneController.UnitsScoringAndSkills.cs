using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The battle scene: spawning, unit lists, combo, items, revive, end of battle, save and load,
/// and the hooks that the hunting scene (TempSceneController_Hunter) replaces. The base versions
/// do the single-player work.
/// </summary>
public partial class TempSceneController
{
	#region spawning

	/// <summary>
	/// Spawns the hero of team slot i. An empty slot (card 0) keeps a null entry so the list stays
	/// aligned with the team.
	/// </summary>
	protected virtual void SpawnSingleHero(int i)
	{
		BattleHeroServerData data = gd.heroesList[i];
		if (data == null || data.cardID <= 0)
		{
			mHeroesList.Add(null);
			return;
		}
		Heros hero = SpawnSingleHero(i, data, i, 0);
		if (hero != null)
			totalHeroCount++;
	}

	/// <summary>
	/// Creates a hero from its battle data. positionIndex is its slot in heroesList (then it is
	/// put on the field); -2 keeps it off the field as a reserve. The start position is the one
	/// of the current map, or the first one.
	/// </summary>
	protected Heros SpawnSingleHero(int stageHeroIndex, BattleHeroServerData data, int positionIndex, int playerIndex)
	{
		GameObject go = ((Transform)Instantiate(BattleResources.instance.hero)).gameObject;
		Heros hero = go.GetComponent<Heros>();
		if (hero == null)
			hero = go.AddComponent<Heros>();
		go.name = "Hero_" + data.cardID;
		// The team slot is the hero's index in its team (the stage list, or the player's heroes).
		int teamID = stageHeroIndex;
		hero.SetUp(data.stageHeroID, data.superskill != null ? data.superskill.skillID : 0,
		           data.superskill != null ? data.superskill.level : 0, data.level, data.passiveskill,
		           data.rcv, data.atk, (Coins.AttackType)data.aoeType, data.aoeRange, data.aoeRange2,
		           data.hp, data.def, data.element, data.size > 0 ? data.size : 1, data.cardID, teamID,
		           data.bagID, data.equipments, (Coins.Race)data.race, data.baseData);
		hero.hunterPlayerIndex = playerIndex;
		Vector3 pos = Vector3.zero;
		int map = Mathf.Max(0, (int)mCurrentWave);
		if (data.pos != null && data.pos.Count > 0)
		{
			HeroPositionServerData p = data.pos.Count > map && data.pos[map] != null ? data.pos[map] : data.pos[0];
			if (p != null)
				pos = new Vector3(p.x, p.y, 0f);
		}
		else if (mTileMapEdge != null)
		{
			// Without a given start the team lines up across the lower part of the field.
			float w = mapRight - mapLeft;
			pos = new Vector3(mapLeft + w * (stageHeroIndex + 1) / 6f, mapBottom + (mapTop - mapBottom) * 0.2f, 0f);
		}
		hero.setPosition(pos.x, pos.y);
		hero.mWhereIDied = pos;
		if (positionIndex >= 0)
		{
			while (mHeroesList.Count < positionIndex)
				mHeroesList.Add(null);
			if (mHeroesList.Count == positionIndex)
				mHeroesList.Add(hero);
			else
				mHeroesList[positionIndex] = hero;
			hero.spawned = true;
			go.SetActive(true);
		}
		else
		{
			hero.spawned = false;
			hero.transform.localScale = new Vector3(0f, 0f, 0f);
			go.SetActive(false);
		}
		return hero;
	}

	/// <summary>
	/// Creates (hidden) the regular monster i of a wave from its enemy data and keeps it pending
	/// until its wave comes.
	/// </summary>
	protected Monster CreateMonster(int i, int wave)
	{
		EnermyServerData mD = gd.waves[wave].enermyList[i];
		GameObject template = null;
		if (!string.IsNullOrEmpty(mD.prefab))
		{
			template = AssetBundleController.GetInstance().GetAsset<GameObject>(mD.prefab, mD.prefab);
			if (template == null)
				template = Resources.Load<GameObject>("Prefabs/Monster/" + mD.prefab);
		}
		if (template == null)
			template = BattleResources.instance.monster.gameObject;
		BattleResources.AddBody(template);
		return SetUpMonster((GameObject)Instantiate(template), i, wave);
	}

	Monster SetUpMonster(GameObject go, int i, int wave)
	{
		EnermyServerData mD = gd.waves[wave].enermyList[i];
		Monster monster = go.GetComponent<Monster>();
		if (monster == null)
			monster = go.AddComponent<Monster>();
		go.name = "Monster_" + mD.stageMonsterID;
		float r1 = mD.attackRange != null ? mD.attackRange.range1 : 0f;
		float r2 = mD.attackRange != null ? mD.attackRange.range2 : 0f;
		monster.SetUp(mD.stageMonsterID, mD.detectRange, mD.maxCD, mD.atk, mD.aoeType, r1, r2, mD.hp, mD.def,
		              mD.element, (int)(mD.size > 0 ? mD.size : 1), mD.monsterNo, mD.reward, mD.skillCD, mD.isBoss,
		              mD.rcv, mD.movement, mD.aiType, mD.skill, mD.paramData, mD.rarity, mD.name, mD.description);
		if (monster is CommonBoss)
			(monster as CommonBoss).setupBossParam(monster.paramData);
		Vector3 pos = mD.spawnpoint != null ? mD.spawnpoint.position : Vector3.zero;
		monster.setPosition(pos.x, pos.y);
		setPendingMonster(wave, i, monster);
		return monster;
	}

	void setPendingMonster(int wave, int i, Monster monster)
	{
		if (!mPendingMonsterList.ContainsKey(wave))
			mPendingMonsterList.Add(wave, new List<Monster>());
		List<Monster> list = mPendingMonsterList[wave];
		while (list.Count <= i)
			list.Add(null);
		list[i] = monster;
	}

	/// <summary>
	/// Puts monster i of a wave on the field: it joins monstersList, or the conditional list of
	/// its wave when it waits for a condition.
	/// </summary>
	protected Monster SpawnSingleMonster(int i, int wave)
	{
		Monster monster = null;
		if (mPendingMonsterList.ContainsKey(wave) && mPendingMonsterList[wave].Count > i)
			monster = mPendingMonsterList[wave][i];
		if (monster == null)
			monster = CreateMonster(i, wave);
		EnermyServerData mD = gd.waves[wave].enermyList[i];
		Vector3 pos = mD.spawnpoint != null ? mD.spawnpoint.position : monster.transform.position;
		monster.setPosition(pos.x, pos.y);
		if (!mMonsterList.Contains(monster))
			mMonsterList.Add(monster);
		if (!monster.isAutoSpawn)
		{
			while (conditionMonsterList.Count <= wave)
				conditionMonsterList.Add(new List<Monster>());
			if (!conditionMonsterList[wave].Contains(monster))
				conditionMonsterList[wave].Add(monster);
		}
		return monster;
	}

	/// <summary>
	/// Loads the bundle of a monster that comes from a download (the stage boss, or the hunting
	/// boss of a map), creates it and, once the battle runs, puts it on the field.
	/// </summary>
	protected IEnumerator CreateDownloadMonster(int i, int wave, int mapId = 0)
	{
		EnermyServerData mD = gd.waves[wave].enermyList[i];
		string prefabName = mD.prefab;
		HunterGameData hunter = gd as HunterGameData;
		if (hunter != null && hunter.boss != null && hunter.boss.ContainsKey(string.Empty + mapId))
		{
			Dictionary<string, object> data = hunter.boss[string.Empty + mapId] as Dictionary<string, object>;
			if (data != null && data.ContainsKey("prefab"))
				prefabName = (string)data["prefab"];
		}
		Monster monster = null;
		if (mPendingMonsterList.ContainsKey(wave) && mPendingMonsterList[wave].Count > i)
			monster = mPendingMonsterList[wave][i];
		if (monster == null)
		{
			GameObject template = null;
			if (!string.IsNullOrEmpty(prefabName))
			{
				template = AssetBundleController.GetInstance().GetAsset<GameObject>(prefabName, prefabName);
				if (template == null)
				{
					bool done = false;
					AssetBundleController.GetInstance().LoadAsset(prefabName, 0, delegate (bool ok) { done = true; }, true, true, false, false);
					while (!done)
						yield return null;
					template = AssetBundleController.GetInstance().GetAsset<GameObject>(prefabName, prefabName);
				}
			}
			if (template == null)
				template = BattleResources.instance.monster.gameObject;
			BattleResources.AddBody(template);
			monster = SetUpMonster((GameObject)Instantiate(template), i, wave);
			monster.MonsterObject.gameObject.SetActive(false);
			monster.gameObject.SetActive(false);
			monster.enabled = false;
		}
		// During setup the monster waits for MonsterSpawn; a wave that is entering puts it on the
		// field at once.
		if (mBattleState >= BattleStates.ROUNDLOOP || mRoundState == RoundStates.CHANGINGWAVE || hunter != null)
		{
			SpawnSingleMonster(i, wave);
			SetupMonsterInitParam(i, wave);
			monster.MonsterObject.gameObject.SetActive(false);
			monster.enabled = monster.isAutoSpawn;
		}
	}

	#endregion

	#region unit lists

	/// <summary>
	/// Every target a hero may hit: living monsters on the field, then the attackable props
	/// (ghosts are not targets).
	/// </summary>
	public List<BattleObject> getCanAttackMonsterList()
	{
		List<BattleObject> list = new List<BattleObject>();
		for (int i = 0; i < mMonsterList.Count; i++)
		{
			if (mMonsterList[i] != null && mMonsterList[i].surival && mMonsterList[i].gameObject.activeSelf)
				list.Add(mMonsterList[i]);
		}
		if (propsController != null)
		{
			foreach (BattleObject o in propsController.heroCanAttackList)
			{
				if (o != null && o.surival && o.gameObject.activeSelf)
					list.Add(o);
			}
		}
		return list;
	}

	/// <summary>
	/// Every target a monster may hit: living heroes, summons and helper characters on the field.
	/// </summary>
	public List<BattleObject> getCanAttackHeroList()
	{
		List<BattleObject> list = new List<BattleObject>();
		foreach (Heros h in getActiveHeroList())
			list.Add(h);
		for (int i = 0; i < mSummonsList.Count; i++)
		{
			if (mSummonsList[i] != null && mSummonsList[i].surival && mSummonsList[i].gameObject.activeSelf)
				list.Add(mSummonsList[i]);
		}
		for (int i = 0; i < heroNpcList.Count; i++)
		{
			if (heroNpcList[i] != null && heroNpcList[i].surival && heroNpcList[i].gameObject.activeSelf)
				list.Add(heroNpcList[i]);
		}
		return list;
	}

	/// <summary>
	/// The heroes that are alive and on the field.
	/// </summary>
	public List<Heros> getActiveHeroList()
	{
		List<Heros> list = new List<Heros>();
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			Heros h = mHeroesList[i];
			if (h != null && h.surival && h.gameObject.activeSelf)
				list.Add(h);
		}
		return list;
	}

	/// <summary>
	/// Every coin on the field that is alive: heroes, summons, monsters, helpers, ghosts and bombs.
	/// </summary>
	public List<BattleObject> getAllActiveCoins()
	{
		List<BattleObject> list = new List<BattleObject>();
		foreach (Heros h in getActiveHeroList())
			list.Add(h);
		AddActive(list, mSummonsList);
		AddActive(list, mMonsterList);
		AddActive(list, heroNpcList);
		AddActive(list, ghostList);
		AddActive(list, mBombList);
		return list;
	}

	static void AddActive<T>(List<BattleObject> list, List<T> from) where T : BattleObject
	{
		if (from == null)
			return;
		for (int i = 0; i < from.Count; i++)
		{
			if (from[i] != null && from[i].surival && from[i].gameObject.activeSelf)
				list.Add(from[i]);
		}
	}

	public virtual List<Heros> getMyHeroList()
	{
		return mHeroesList;
	}

	public virtual List<Heros> getHeroList(int userIndex)
	{
		return mHeroesList;
	}

	public virtual int getIndexInHeroList(Heros hero)
	{
		return mHeroesList.IndexOf(hero);
	}

	public virtual bool isMyHero(Heros hero)
	{
		return mHeroesList.Contains(hero);
	}

	public virtual bool isCurrentHero(Heros hero)
	{
		return hero != null && hero == currentHero;
	}

	public virtual int getMyCurrentHeroTeamId()
	{
		return (int)mCurrentHeroID;
	}

	/// <summary>
	/// The index of the local player's acting hero in heroesList.
	/// </summary>
	public virtual int getMyPlayerIndex()
	{
		return (int)mCurrentHeroID;
	}

	public virtual BattleHeroServerData hunterHeroList_Data()
	{
		return gd.heroesList[(int)mCurrentHeroID];
	}

	public virtual SuperSkillData GetSuperSkillData(Heros hero)
	{
		return SuperSkillDefine.GetSuperSkillData((int)hero.teamID);
	}

	/// <summary>
	/// Switches the acting hero to another team slot before it is flicked.
	/// </summary>
	public virtual ObscuredBool ChangeHero(int toHeroId)
	{
		if (!canAction() || mRoundState != RoundStates.HEROSTART || toHeroId < 0 || toHeroId >= mHeroesList.Count)
			return false;
		Heros to = mHeroesList[toHeroId];
		if (!canChangeHero(to, toHeroId, (int)mCurrentHeroID, true))
			return false;
		Heros from = currentHero;
		if (from != null)
		{
			HeroStart_setIconNormal(from);
			if (from.displayController != null)
				from.displayController.HideCanAttack();
		}
		mCurrentHeroID = toHeroId;
		HeroStart();
		return true;
	}

	/// <summary>
	/// Whether the acting hero may be swapped for the hero of slot toHeroId: the new one must be
	/// alive, another hero, not stunned or frozen and (when checkActioned) not moved yet.
	/// </summary>
	protected bool canChangeHero(Heros to, int toHeroId, int fromHeroId, bool checkActioned)
	{
		if (to == null || !to.surival || toHeroId == fromHeroId)
			return false;
		if (mRoundState != RoundStates.HEROSTART)
			return false;
		if (to.CheckStatus(CoinsStatus.status.Stunned) || to.CheckStatus(CoinsStatus.status.Frozen))
			return false;
		if (checkActioned && to.actioned)
			return false;
		return true;
	}

	public virtual bool getRedayNext()
	{
		return true;
	}

	public virtual bool canAction()
	{
		return true;
	}

	#endregion

	#region combo and scoring

	/// <summary>
	/// Adds hits to the combo of the turn and of the battle, and to the hero that made them.
	/// </summary>
	public void gainCombo(int combo, BattleObject target = null)
	{
		if (!countCombo)
			return;
		turnCombo = (int)turnCombo + combo;
		Heros hero = currentHero;
		if (hero != null)
		{
			int c;
			herosComboList.TryGetValue(hero, out c);
			herosComboList[hero] = c + combo;
			hunterScore_onAddHitCount(hero, combo);
		}
		if ((int)turnCombo > (int)mMaxChain)
			mMaxChain = turnCombo;
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Total_Combo, combo);
		battleUIController.setCombo((int)turnCombo + (int)passiveBonusCombo);
	}

	public virtual float getComboDamage()
	{
		return comboDamage[0];
	}

	public virtual void hunterScore_kill(BattleObject battleObject)
	{
	}

	public virtual void hunterScore_kill(Heros hero, Monster monster)
	{
		hunterScore_kill(monster);
	}

	public virtual void hunterScore_combo(Heros hero, int damage)
	{
	}

	public virtual void hunterScore_onAttack(Heros hero, int damage)
	{
		StatisticController.GetInstance().SetMaxBattleStat(BattleStatName.Max_Attacked_Damage_Value, damage);
	}

	public virtual void hunterScore_onHurt(Heros hero, int hurt)
	{
		StatisticController.GetInstance().SetMaxBattleStat(BattleStatName.Max_BeingAttacked_Damage_Value, hurt);
	}

	public virtual void hunterScore_onDie(Heros hero)
	{
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Number_Of_Died, 1);
	}

	public virtual void hunterScore_onAddHitCount(Heros hero, int hitCount)
	{
	}

	/// <summary>
	/// A passive grants a move again; only the first grant of a move counts (the factor keeps the
	/// chance of later grants down).
	/// </summary>
	public bool ReportMoveAgain(bool force)
	{
		if (!force && moveAgainFactor >= 1f)
			return false;
		moveAgainFactor += 1f;
		return true;
	}

	public virtual void onHeroMoveAgain(Heros hero)
	{
		moveAgainFactor = 0f;
		battleUIController.setIconCurrent(hero);
	}

	#endregion

	#region random and map

	public virtual int getRandomRange(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	public virtual float getRandomValue()
	{
		return UnityEngine.Random.value;
	}

	/// <summary>
	/// Draw depth of a point: lower on the field is nearer the viewer.
	/// </summary>
	public float GetDepth(Vector3 pos)
	{
		float h = mapTop - mapBottom;
		if (h <= 0f)
			return -1f;
		return -1f - (mapTop - pos.y) / h;
	}

	/// <summary>
	/// Whether the bounds lie inside the polygon of the map edge.
	/// </summary>
	public bool InsideEdge(Vector2[] points, Bounds bounds)
	{
		if (points == null || points.Length < 3)
			return true;
		Vector3 offset = mTileMapEdge != null ? mTileMapEdge.transform.position : Vector3.zero;
		Vector2[] corners = new Vector2[] {
			new Vector2(bounds.min.x, bounds.min.y), new Vector2(bounds.max.x, bounds.min.y),
			new Vector2(bounds.max.x, bounds.max.y), new Vector2(bounds.min.x, bounds.max.y)
		};
		foreach (Vector2 c in corners)
		{
			if (!PointInPolygon(points, new Vector2(c.x - offset.x, c.y - offset.y)))
				return false;
		}
		return true;
	}

	static bool PointInPolygon(Vector2[] poly, Vector2 p)
	{
		bool inside = false;
		for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
		{
			if (((poly[i].y > p.y) != (poly[j].y > p.y)) &&
			    (p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x))
				inside = !inside;
		}
		return inside;
	}

	/// <summary>
	/// Whether a prop (only the blocking ones when onlyBlock) lies within distance of the point.
	/// </summary>
	public bool positionCloseToProps(Vector3 pos, float distance, bool onlyBlock)
	{
		if (propsController == null)
			return false;
		foreach (Props p in propsController.propsList)
		{
			if (p == null || !p.gameObject.activeSelf)
				continue;
			if (onlyBlock)
			{
				// Only props whose collider stops coins (not trigger areas) block a spot.
				Collider2D col = p.GetComponent<Collider2D>();
				if (col == null || col.isTrigger)
					continue;
			}
			Vector2 d = new Vector2(p.transform.position.x - pos.x, p.transform.position.y - pos.y);
			if (d.magnitude < distance)
				return true;
		}
		return false;
	}

	#endregion

	#region skills

	public virtual bool CanUseSkill()
	{
		Heros hero = currentHero;
		return mBattleState == BattleStates.ROUNDLOOP && canAction() && hero != null && hero.surival;
	}

	public virtual void beforeUseSkill()
	{
	}

	public void TapedUseSkill()
	{
		userInputController.SetDisable();
		battleUIController.showForceBar(false);
		battleCamera.heroReadyUseSkill(currentHero);
	}

	public void TapedConfirmSkill()
	{
		userInputController.SetDisable();
		battleUIController.setBattleUIFlow(BattleUIController.BattleUIFlow.SKILL, false);
		battleCamera.heroUseSkill(currentHero);
	}

	public void TapedCancelSkill()
	{
		battleUIController.setBattleUIFlow(BattleUIController.BattleUIFlow.NORMAL, true);
	}

	public virtual void onConfirmUseSkill(Transform rotateObject, List<BattleObject> targetList, List<int> teamList, Transform baseObject = null)
	{
	}

	public virtual void CancelUseSkill_UpdateRoundFlow()
	{
		UpdateRoundStates((int)RoundStates.CHECKENDGAME);
	}

	/// <summary>
	/// A super skill has played out: the hero may still flick, unless the battle or wave is over.
	/// </summary>
	public void FinishSkill()
	{
		FinishSkill_HeroStart();
		useSkillEnd();
	}

	protected virtual void FinishSkill_HeroStart()
	{
		battleUIController.setBattleUIFlow(BattleUIController.BattleUIFlow.NORMAL, true);
		Heros hero = currentHero;
		if (hero != null && hero.surival)
			battleCamera.heroReadyMove(hero);
	}

	protected virtual void useSkillEnd()
	{
		killDeadMonsters();
		updateMonsterKill();
		checkHeroKilled();
		UpdateRoundStates((int)RoundStates.CHECKENDGAME);
	}

	public virtual void afterMonsterMove()
	{
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Enemies_Moved, 1);
	}

	public virtual void afterBossMove()
	{
		battleCamera.removeAllTarget();
	}

	/// <summary>
	/// Monsters report +1 when a move starts and -1 when it ends; at zero all moves are over.
	/// </summary>
	public virtual void checkMonsterMoveEnd(int count, bool isBoss = false)
	{
		monsterMoveCount += count;
		if (monsterMoveCount <= 0)
		{
			monsterMoveCount = 0;
			if (isBoss)
				afterBossMove();
			else
				afterMonsterMove();
		}
	}

	/// <summary>
	/// A coin's collision ended during the hero's move: hits on teammates and monsters are counted.
	/// </summary>
	public virtual void reportCoinsCollisionEnd(BattleObject coin)
	{
		if (coin == null || mRoundState != RoundStates.HEROINACTION)
			return;
		if (coin.battleObjectType == BattleObject.BattleObjectType.HERO && coin != currentHero)
			StatisticController.GetInstance().AddToBattleStat(BattleStatName.Collide_With_Team, 1);
		else if (coin.battleObjectType == BattleObject.BattleObjectType.MONSTER || coin.battleObjectType == BattleObject.BattleObjectType.BOSS)
			StatisticController.GetInstance().AddToBattleStat(BattleStatName.Collide_With_Monster, 1);
	}

	public virtual void onPlayTapEffect(Vector2 pos)
	{
		SceneResources.GetInstance().PlayTapEffect(pos);
	}

	public virtual GameObject getHeroRedArrow(int i)
	{
		if (heroRedArrow == null)
			heroRedArrow = Resources.Load<GameObject>("EffectsFX/Prefabs/BattleAttack/HunterHeroRedArrow");
		return (GameObject)Instantiate(heroRedArrow);
	}

	protected virtual int getDisplayTotalWave()
	{
		return (int)mTotalWave;
	}

	protected virtual int getDisplayCurrentWave()
	{
		return (int)mCurrentWave;
	}

	public void closeInfo()
	{
		battleUIController.closePopup();
	}

	#endregion

	#region items

	/// <summary>
	/// Items can be used while the hero waits for its flick, once per round.
	/// </summary>
	public virtual bool canUseItem()
	{
		return mBattleState == BattleStates.ROUNDLOOP && mRoundState == RoundStates.HEROSTART && canAction() && usedItemPerRound.Count == 0;
	}

	/// <summary>
	/// How many more times an item of the type may be used in this battle.
	/// </summary>
	public virtual int canUseItemTime(UserAsset.Type type)
	{
		int used = 0;
		switch (type)
		{
		case UserAsset.Type.BATTLE_HP100: used = itemUsedTime_Hp; break;
		case UserAsset.Type.BATTLE_SP100: used = itemUsedTime_Sp; break;
		case UserAsset.Type.BATTLE_SHIELD: used = itemUsedTime_Block; break;
		case UserAsset.Type.BATTLE_BOMB: used = itemUsedTime_Bomb; break;
		}
		return Math.Max(0, itemLimitedUseTime - used);
	}

	public virtual bool canUseBomb()
	{
		return canUseItemTime(UserAsset.Type.BATTLE_BOMB) > 0;
	}

	/// <summary>
	/// Asks the server to spend the item; on success the item popup applies it.
	/// </summary>
	public virtual void submitUseBattleItem(Stage.RewardType type)
	{
		pendingItem = type;
		EventManager.GetInstance().addEventListener(ServerEvent.USE_BOMB_TICKET, gameObject, "onUseItemReply");
		ServerConnection.GetInstance().useBattleItem(type);
	}

	Stage.RewardType pendingItem;

	void onUseItemReply(ServerEvent se)
	{
		EventManager.GetInstance().removeEventListener(ServerEvent.USE_BOMB_TICKET, gameObject);
		UIController.getInstance().hideLoading();
		if (se == null || se.result != ServerEvent.ServerResultCode.SUCCESS)
		{
			battleUIController.setBattleUIFlow(BattleUIController.BattleUIFlow.NORMAL, true);
			// The refusal's message; closing it ends the failed request.
			UIController.getInstance().showErrorPopup(se == null ? null : se.error);
			return;
		}
		battleUIController.battleItemPopup._useItemCallback(pendingItem, ItemTypeOf(pendingItem));
	}

	protected static UserAsset.Type ItemTypeOf(Stage.RewardType type)
	{
		switch (type)
		{
		case Stage.RewardType.HP: return UserAsset.Type.BATTLE_HP100;
		case Stage.RewardType.SP: return UserAsset.Type.BATTLE_SP100;
		case Stage.RewardType.SHIELD: return UserAsset.Type.BATTLE_SHIELD;
		case Stage.RewardType.BOMBTICKET: return UserAsset.Type.BATTLE_BOMB;
		}
		return UserAsset.Type.NONE;
	}

	/// <summary>
	/// Fills the SP of every living hero. fromSave replays an item of a resumed battle, which is
	/// not counted again.
	/// </summary>
	public void useSpItem(bool fromSave = false)
	{
		usingSp = true;
		if (!fromSave)
		{
			itemUsedTime_Sp++;
			usedItemPerRound.Add(UserAsset.Type.BATTLE_SP100);
		}
		foreach (Heros h in getActiveHeroList())
		{
			if (h.mSuperSkillControl != null)
				h.GainSP(h.mSuperSkillControl.maxSP, false, true);
		}
		StartCoroutine(itemEnd(Stage.RewardType.SP));
	}

	/// <summary>
	/// Heals every living hero to full.
	/// </summary>
	public void useHpItem(bool fromSave = false)
	{
		usingHp = true;
		if (!fromSave)
		{
			itemUsedTime_Hp++;
			usedItemPerRound.Add(UserAsset.Type.BATTLE_HP100);
		}
		foreach (Heros h in getActiveHeroList())
			h.Heal(h.maxHP, true);
		StartCoroutine(itemEnd(Stage.RewardType.HP));
	}

	/// <summary>
	/// Shields every living hero: attacks do no damage to them for three rounds.
	/// </summary>
	public void useBlockItem(bool fromSave = false)
	{
		usingBlock = true;
		if (!fromSave)
		{
			itemUsedTime_Block++;
			usedItemPerRound.Add(UserAsset.Type.BATTLE_SHIELD);
			allHeroBlockRemain = 3;
		}
		foreach (Heros h in getActiveHeroList())
			h.AddStatus(h, CoinsStatus.status.AttackNoDamage, allHeroBlockRemain);
		StartCoroutine(itemEnd(Stage.RewardType.SHIELD));
	}

	/// <summary>
	/// Drops a bomb at a random free spot of the field.
	/// </summary>
	public void useBombItem(bool fromSave = false)
	{
		usingBomb = true;
		if (!fromSave)
		{
			itemUsedTime_Bomb++;
			usedItemPerRound.Add(UserAsset.Type.BATTLE_BOMB);
		}
		countCombo = false;
		randBomb();
		StartCoroutine(itemEnd(Stage.RewardType.BOMBTICKET));
	}

	IEnumerator itemEnd(Stage.RewardType type)
	{
		yield return new WaitForSeconds(2f);
		countCombo = true;
		usingSp = usingHp = usingBlock = usingBomb = false;
		killDeadMonsters();
		updateMonsterKill();
		useItemEnd(type);
	}

	protected virtual void useItemEnd(Stage.RewardType type)
	{
		battleUIController.setBattleUIFlow(BattleUIController.BattleUIFlow.NORMAL, true);
		UpdateRoundStates((int)RoundStates.CHECKENDGAME);
	}

	#endregion

	#region revive and continue

	/// <summary>
	/// Buys the continue from the shop; the battle UI goes on when the purchase is confirmed.
	/// </summary>
	public virtual void submitContinue(int shopID, int shopItemID)
	{
		EventManager.GetInstance().addEventListener(ServerEvent.SHOP_BUY, gameObject, "onContinueBought");
		// Pay type 0: the item's own listed currency.
		ServerConnection.GetInstance().BuyShopItem(shopID, shopItemID, 0);
	}

	void onContinueBought(ServerEvent e)
	{
		EventManager.GetInstance().removeEventListener(ServerEvent.SHOP_BUY, gameObject);
		battleUIController.buyCallback(e);
	}

	/// <summary>
	/// Continue after losing: every hero comes back, or the battle ends as lost.
	/// </summary>
	public virtual void Continue(bool yes)
	{
		if (yes)
		{
			mBattleState = BattleStates.ROUNDLOOP;
			ReviveAllHeroNpc();
			ReviveAllHeroHouse();
			ReviveAllHeroes();
		}
		else
		{
			submitToServer(false, false);
			StartCoroutine(EndGameProcess(false));
		}
	}

	public virtual void ReviveAllHeroes()
	{
		ReviveAllHeroes(mHeroesList);
		TimerController.getInstance().StartCoroutine(TimerController.getInstance().setCallbackInSecond(1f, new TimerController.TimerTimesUpCallback(afterReviveAllHeroes)));
	}

	protected void ReviveAllHeroes(List<Heros> heroList)
	{
		for (int i = 0; i < heroList.Count; i++)
		{
			Heros h = heroList[i];
			if (h == null)
				continue;
			if (!h.surival)
			{
				h.setPosition(h.mWhereIDied.x, h.mWhereIDied.y);
				h.gameObject.SetActive(true);
				h.transform.localScale = new Vector3(1f, 1f, 1f);
				h.Revive(h.maxHP);
			}
			h.setActioned(false);
			if (isMyHero(h))
				battleUIController.setIconNormal(h);
		}
	}

	protected void ReviveAllHeroNpc()
	{
		for (int i = 0; i < heroNpcList.Count; i++)
		{
			if (heroNpcList[i] != null && !heroNpcList[i].surival)
			{
				heroNpcList[i].gameObject.SetActive(true);
				heroNpcList[i].Revive();
			}
		}
	}

	/// <summary>
	/// Destroyed hero houses (props the heroes must protect) come back.
	/// </summary>
	protected void ReviveAllHeroHouse()
	{
		if (propsController != null)
			propsController.reviveAllHeroHouse();
	}

	/// <summary>
	/// The revived team ends the lost round: a new turn starts.
	/// </summary>
	protected void afterReviveAllHeroes()
	{
		battleUIController.setBattleUIFlow(BattleUIController.BattleUIFlow.NORMAL, true);
		_EndRound(true);
	}

	/// <summary>
	/// Spends a rebirth ticket; on success the battle UI revives the chosen hero.
	/// </summary>
	public virtual void submitReviveOne(int reviveId)
	{
		pendingRevive = reviveId;
		EventManager.GetInstance().addEventListener(ServerEvent.USE_REBIRTH_TICKET, gameObject, "onReviveReply");
		ServerConnection.GetInstance().UserRebirthTicket();
	}

	int pendingRevive;

	void onReviveReply(ServerEvent se)
	{
		EventManager.GetInstance().removeEventListener(ServerEvent.USE_REBIRTH_TICKET, gameObject);
		UIController.getInstance().hideLoading();
		battleUIController.setBattleUIFlow(BattleUIController.BattleUIFlow.NORMAL, true);
		if (se != null && se.result == ServerEvent.ServerResultCode.SUCCESS && pendingRevive >= 0 && pendingRevive < mHeroesList.Count)
			battleUIController.reviveOneCallback(currentHero, mHeroesList[pendingRevive]);
	}

	public virtual void afterReviveOne(int reviveId)
	{
		UpdateRoundStates((int)RoundStates.CHECKENDGAME);
	}

	#endregion

	#region end of battle

	protected virtual void ResetRound()
	{
		turnCombo = 0;
		passiveBonusCombo = 0;
		herosComboList.Clear();
		battleUIController.setCombo(0);
		for (int i = 0; i < monstersList.Count; i++)
		{
			if (monstersList[i].surival)
				monstersList[i].ClearAccumulateDamage();
		}
		if (CheckEndGame())
			return;
		if (CheckEndWave())
		{
			ToEndWave();
			return;
		}
		if (magicCircleController != null)
		{
			magicCircleController.reRandMagicCircle();
			magicCircleController.CheckCircleShowOrHide_Round();
		}
		UpdateRoundStates((int)roundState + 1);
	}

	/// <summary>
	/// Ends the battle when it is lost or won. Returns whether it ended.
	/// </summary>
	protected ObscuredBool CheckEndGame()
	{
		if (mBattleState == BattleStates.ENDGAME)
			return true;
		if (CheckLostGame())
		{
			EndGame(false);
			return true;
		}
		if (CheckWinGame())
		{
			mBattleState = BattleStates.ENDGAME;
			userInputController.SetDisable();
			EndGame(true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Won when the last wave has entered and none of its monsters is left.
	/// </summary>
	protected virtual ObscuredBool CheckWinGame()
	{
		if ((int)mCurrentWave < (int)mTotalWave)
			return false;
		for (int i = 0; i < mMonsterList.Count; i++)
		{
			if (mMonsterList[i] != null && mMonsterList[i].surival && mMonsterList[i].gameObject.activeSelf)
				return false;
		}
		return true;
	}

	/// <summary>
	/// Lost when no hero is alive, or a hero house was destroyed.
	/// </summary>
	protected virtual ObscuredBool CheckLostGame()
	{
		if (propsController != null && propsController.isAnyHeroHouseDestroyed())
			return true;
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			if (mHeroesList[i] != null && mHeroesList[i].surival)
				return false;
		}
		return true;
	}

	IEnumerator ShowLose()
	{
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(_ShowLose());
	}

	protected virtual IEnumerator _ShowLose()
	{
		battleUIController.showContinue();
		yield break;
	}

	/// <summary>
	/// Lost: the continue offer comes first (Continue). Won: records the result for the result
	/// screen, which submits it, and goes there.
	/// </summary>
	protected virtual void EndGame(bool isWin)
	{
		mBattleState = BattleStates.ENDGAME;
		userInputController.SetDisable();
		if (!isWin)
		{
			StartCoroutine(ShowLose());
			return;
		}
		submitToServer(isWin, false);
		StartCoroutine(EndGameProcess(isWin));
	}

	/// <summary>
	/// The player gave up: the battle ends as lost and given up.
	/// </summary>
	public virtual void GiveUp()
	{
		if (mBattleState == BattleStates.ENDGAME)
			return;
		mBattleState = BattleStates.ENDGAME;
		userInputController.SetDisable();
		submitToServer(false, true);
		StartCoroutine(EndGameProcess(false));
	}

	IEnumerator EndGameProcess(bool isWin)
	{
		yield return StartCoroutine(battleUIController.showEndGame(isWin));
		GlobalData.GetInstance().finishedMatch = true;
		AutoFade.LoadLevelAsync(ScreenId.MAIN_SCREEN, 0f, 0f, Color.black, false, null, false);
	}

	/// <summary>
	/// Builds the match result (kept in GlobalData for the result screen and the hunting socket).
	/// </summary>
	protected void submitToServer(bool isWin, bool isGiveUp)
	{
		MatchResultServerData result = new MatchResultServerData();
		result.stageID = gd.stageInfo.stageID;
		result.worldID = gd.stageInfo.worldID;
		result.userStageID = gd.stageInfo.userStageID;
		result.teamID = (int)GlobalData.GetInstance().currentTeamId;
		result.partnerUserID = (int)gd.friendUserID;
		result.partnerTeamID = (int)gd.friendTeamID;
		result.isWin = isWin;
		result.isGiveUp = isGiveUp;
		result.rating = isWin ? getRating() : 0;
		result.turn = (int)mCurrentTurn;
		result.move = moveCount;
		result.maxCombo = (int)mMaxChain;
		result.wave = (int)mCurrentWave;
		result.money = (int)mMoney;
		result.chest = (int)mChest;
		List<int> killed = new List<int>();
		for (int i = 0; i < mKilledMonsterList.Count; i++)
		{
			if (mKilledMonsterList[i] != null)
				killed.Add((int)mKilledMonsterList[i].id);
		}
		result.killMonster = killed;
		GlobalData.GetInstance().matchResultServerData = result;
		GlobalData.GetInstance().currentStage = (ObscuredInt)gd.stageInfo.stageID;
	}

	/// <summary>
	/// Stars earned: one for the clear plus one per objective met.
	/// </summary>
	protected int getRating()
	{
		int rating = 0;
		for (int i = 0; i < gd.objectives.Count; i++)
		{
			StageObjectiveServerData o = gd.objectives[i];
			bool met = true;
			switch (o.type)
			{
			case ObjectiveLookUp.ObjectiveType.MOVE_LESS_THAN:
				met = moveCount <= (int)o.value1;
				break;
			case ObjectiveLookUp.ObjectiveType.NO_HERO_DIE:
				met = StatisticController.GetInstance().GetIntStat(BattleStatName.Number_Of_Died) == 0;
				break;
			case ObjectiveLookUp.ObjectiveType.COMBO_MORE_THAN:
				met = (int)mMaxChain >= (int)o.value1;
				break;
			case ObjectiveLookUp.ObjectiveType.USE_SKILL_LESS_THAN:
				met = StatisticController.GetInstance().GetIntStat(BattleStatName.Number_Of_Skill_Used) <= (int)o.value1;
				break;
			case ObjectiveLookUp.ObjectiveType.NO_ITEM_USED:
				met = itemUsedTime_Hp + itemUsedTime_Sp + itemUsedTime_Bomb + itemUsedTime_Block == 0;
				break;
			}
			if (met)
				rating++;
		}
		return Math.Max(1, rating);
	}

	#endregion

	#region save and load

	/// <summary>
	/// Saves the battle in progress, where the world allows it, so it can be resumed.
	/// </summary>
	protected void SaveData()
	{
		if (gd == null || gd is HunterGameData)
			return;
		if (!LevelSerializer.IsCanSave(gd.stageInfo.worldType))
			return;
		LevelSerializer.SaveBattleData(save());
	}

	/// <summary>
	/// Restores a saved battle of this stage, if there is one.
	/// </summary>
	protected void LoadData()
	{
		hasSave = false;
		if (gd is HunterGameData || !ServerConnection.GetInstance().HasSavedStage())
			return;
		TempSceneControllerData data = ServerConnection.GetInstance().GetSavedStage();
		if (data == null)
			return;
		hasSave = true;
		load(data);
	}

	public virtual TempSceneControllerData save()
	{
		TempSceneControllerData data = new TempSceneControllerData();
		data.turnCombo = (int)turnCombo;
		data.accumulateCombo = (int)accumulateCombo;
		data.mCurrentWave = (int)mCurrentWave;
		data.mMoveCount = moveCount;
		data.mCurrentTurn = (int)mCurrentTurn;
		data.mMoney = (int)mMoney;
		data.mChest = (int)mChest;
		data.mSeed = mSeed;
		data.mHeroesList = save_heroList();
		data.mSummonList = SaveList(mSummonsList);
		data.mKilledMonsterList = SaveList(mKilledMonsterList);
		data.mGoAwayMonsterList = SaveList(goAwayMonsterList);
		data.mMonsterList = SaveList(mMonsterList);
		data.mBombList = SaveList(mBombList);
		data.ghostList = SaveList(ghostList);
		data.heroNpcList = SaveList(heroNpcList);
		data.mPropsList = propsController != null ? propsController.save() : new List<PropsSaveData>();
		data.mCurrentHeroID = (int)mCurrentHeroID;
		data.nextWaveEnemyEnteringCount = nextWaveEnemyEnteringCount;
		if (magicCircleController != null)
		{
			data.mMagicCircleList = magicCircleController.save();
			data.mMonsterMagicCircleList = magicCircleController.saveMonsterCircle();
			data.isRandomMagicCircleShowing = magicCircleController.isRandomMagicCircleShowing;
			data.reRanMagicCircle = magicCircleController.reRanMagicCircle;
		}
		data.mBombRoundNext = mBombRoundNext;
		data.mWindRoundNext = mWindRoundNext;
		data.spawnBomb = spawnBomb;
		data.mMaxChain = (int)mMaxChain;
		data.spikedData = spikedData;
		data.statisticController = save_statisticController();
		data.allHeroBlockRemain = allHeroBlockRemain;
		data.usingBomb = usingBomb;
		data.usingSp = usingSp;
		data.usingHp = usingHp;
		data.usingBlock = usingBlock;
		data.isOverPowerDamage = isOverPowerDamage;
		data.moveAgainFactor = moveAgainFactor;
		data.itemUsedTime_Hp = itemUsedTime_Hp;
		data.itemUsedTime_Sp = itemUsedTime_Sp;
		data.itemUsedTime_Bomb = itemUsedTime_Bomb;
		data.itemUsedTime_Block = itemUsedTime_Block;
		data.usedItemPerRound = new List<UserAsset.Type>(usedItemPerRound);
		return data;
	}

	static List<BattleObjectData> SaveList<T>(List<T> list) where T : BattleObject
	{
		List<BattleObjectData> result = new List<BattleObjectData>();
		if (list == null)
			return result;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null)
				result.Add(list[i].save());
		}
		return result;
	}

	protected virtual List<BattleObjectData> save_heroList()
	{
		return SaveList(mHeroesList);
	}

	protected virtual StatisticControllerData save_statisticController()
	{
		return StatisticController.GetInstance().save();
	}

	/// <summary>
	/// Puts the scene back into a saved state: counters, heroes, the monsters of the current wave,
	/// summons, bombs, props, circles and statistics.
	/// </summary>
	public virtual void load(TempSceneControllerData data)
	{
		turnCombo = data.turnCombo;
		accumulateCombo = data.accumulateCombo;
		mCurrentWave = data.mCurrentWave;
		moveCount = data.mMoveCount;
		mCurrentTurn = data.mCurrentTurn;
		mMoney = data.mMoney;
		mChest = data.mChest;
		mSeed = data.mSeed;
		mCurrentHeroID = data.mCurrentHeroID;
		nextWaveEnemyEnteringCount = data.nextWaveEnemyEnteringCount;
		mBombRoundNext = data.mBombRoundNext;
		mWindRoundNext = data.mWindRoundNext;
		spawnBomb = data.spawnBomb;
		mMaxChain = data.mMaxChain;
		spikedData = data.spikedData;
		allHeroBlockRemain = data.allHeroBlockRemain;
		usingBomb = data.usingBomb;
		usingSp = data.usingSp;
		usingHp = data.usingHp;
		usingBlock = data.usingBlock;
		isOverPowerDamage = data.isOverPowerDamage;
		moveAgainFactor = data.moveAgainFactor;
		itemUsedTime_Hp = data.itemUsedTime_Hp;
		itemUsedTime_Sp = data.itemUsedTime_Sp;
		itemUsedTime_Bomb = data.itemUsedTime_Bomb;
		itemUsedTime_Block = data.itemUsedTime_Block;
		usedItemPerRound = data.usedItemPerRound != null ? new List<UserAsset.Type>(data.usedItemPerRound) : new List<UserAsset.Type>();
		if (data.mHeroesList != null)
			load_heroList(data.mHeroesList);
		load_monsterList(data);
		load_summonList(data.mSummonList);
		load_bombList(data.mBombList);
		LoadUnits(ghostList, data.ghostList);
		LoadUnits(heroNpcList, data.heroNpcList);
		if (propsController != null && data.mPropsList != null)
			propsController.load(data.mPropsList);
		if (magicCircleController != null)
			magicCircleController.load(data.mMagicCircleList, data.mMonsterMagicCircleList, data.isRandomMagicCircleShowing, data.reRanMagicCircle);
		if (data.statisticController != null)
			StatisticController.GetInstance().load(data.statisticController);
		battleUIController.hud.SetWave(getDisplayCurrentWave());
		battleUIController.setCombo((int)turnCombo);
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			Heros h = mHeroesList[i];
			if (h == null)
				continue;
			if (!h.surival)
				battleUIController.setIconDie(h);
			else if (h.actioned)
				battleUIController.setIconMoved(h);
			else
				battleUIController.setIconNormal(h);
		}
	}

	protected virtual void load_heroList(List<BattleObjectData> data)
	{
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			if (mHeroesList[i] == null)
				continue;
			for (int k = 0; k < data.Count; k++)
			{
				if (mHeroesList[i].id == (ObscuredInt)data[k].id)
				{
					mHeroesList[i].load(data[k]);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The monsters of the wave in progress are put on the field with their saved state; killed
	/// and departed ones are remembered.
	/// </summary>
	void load_monsterList(TempSceneControllerData data)
	{
		mMonsterList = new List<Monster>();
		mKilledMonsterList = new List<Monster>();
		goAwayMonsterList = new List<Monster>();
		int waveIndex = Mathf.Max(0, (int)mCurrentWave - 1);
		// The kills of the waves already over are kept too (the match result lists every kill).
		for (int w = 0; w < waveIndex && w < gd.waves.Count; w++)
		{
			for (int i = 0; i < gd.waves[w].enermyList.Count; i++)
			{
				BattleObjectData killed = FindData(data.mKilledMonsterList, gd.waves[w].enermyList[i].stageMonsterID);
				if (killed == null)
					continue;
				Monster m = mPendingMonsterList.ContainsKey(w) && mPendingMonsterList[w].Count > i && mPendingMonsterList[w][i] != null ? mPendingMonsterList[w][i] : CreateMonster(i, w);
				m.load(killed);
				m.gameObject.SetActive(false);
				mKilledMonsterList.Add(m);
			}
		}
		if (waveIndex >= gd.waves.Count)
			return;
		for (int i = 0; i < gd.waves[waveIndex].enermyList.Count; i++)
		{
			int id = gd.waves[waveIndex].enermyList[i].stageMonsterID;
			BattleObjectData saved = FindData(data.mMonsterList, id);
			BattleObjectData killed = FindData(data.mKilledMonsterList, id);
			BattleObjectData away = FindData(data.mGoAwayMonsterList, id);
			if (saved == null && killed == null && away == null)
				continue;
			Monster m = SpawnSingleMonster(i, waveIndex);
			m.MonsterObject.gameObject.SetActive(true);
			m.gameObject.SetActive(true);
			m.enabled = true;
			if (saved != null)
			{
				m.load(saved);
			}
			else
			{
				mMonsterList.Remove(m);
				m.load(killed ?? away);
				m.gameObject.SetActive(false);
				if (killed != null)
					mKilledMonsterList.Add(m);
				else
					goAwayMonsterList.Add(m);
			}
		}
	}

	static BattleObjectData FindData(List<BattleObjectData> list, int id)
	{
		if (list == null)
			return null;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null && list[i].id == id)
				return list[i];
		}
		return null;
	}

	void load_summonList(List<BattleObjectData> list)
	{
		for (int i = mSummonsList.Count - 1; i >= 0; i--)
		{
			if (mSummonsList[i] != null)
				mSummonsList[i].safeDestroy();
		}
		mSummonsList.Clear();
		if (list == null)
			return;
		for (int i = 0; i < list.Count; i++)
		{
			BattleObjectData d = list[i];
			if (d.summonData == null || d.summonData.Count == 0)
				continue;
			Summon summon = ((Transform)Instantiate(BattleResources.instance.summon)).GetComponent<Summon>();
			Heros master = currentHero;
			summon.setup(d.summonData[0].summonHeroId, d.summonData[0].param3, master);
			summon.load(d);
			mSummonsList.Add(summon);
		}
	}

	void load_bombList(List<BattleObjectData> list)
	{
		mBombList = new List<Bomb>();
		if (list == null)
			return;
		for (int i = 0; i < list.Count; i++)
		{
			Bomb bomb = genBomb((int)bombAtk, (int)bombRange);
			bomb.load(list[i]);
			bomb.gameObject.SetActive(list[i].active);
		}
	}

	static void LoadUnits<T>(List<T> units, List<BattleObjectData> data) where T : BattleObject
	{
		if (units == null || data == null)
			return;
		for (int i = 0; i < units.Count && i < data.Count; i++)
		{
			if (units[i] != null)
				units[i].load(data[i]);
		}
	}

	#endregion
}
