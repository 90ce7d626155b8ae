using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// An enemy coin. On its turn it looks for the nearest hero within its search distance, slides
/// toward it as its AI says and attacks every hero in its range; a skill counter (remainRound)
/// counts its rounds down to its next skill. Bosses and special monsters override its actions.
/// </summary>
public class Monster : Coins
{
	/// <summary>
	/// How the monster moves on its turn (the stage data sends the number).
	/// </summary>
	public enum AItype
	{
		Normal = 0,
		Stay,
		Random,
		Teleport,
		Escape,
		Chase,
		HunterBossPart,
		HunterBossPart_Transform,
		littleHunterBoss,
	}

	/// <summary>Velocity of a full move (movement 1, target at the search distance).</summary>
	public const float MOVE_FORCE = 30f;
	/// <summary>Distance (in units) within which a chain of passive lightning jumps to a teammate.</summary>
	public const float CHAIN_RANGE = 4f;

	public Transform MonsterObject;
	public MonsterDisplayControl mDisplayController;

	public AItype AI = AItype.Normal;
	public int rarity;
	public string monsterName = string.Empty;
	public string description = string.Empty;
	public ObscuredBool isBoss = false;
	public bool isAutoSpawn = true;
	public int callMonsterID = -1;
	public Dictionary<string, object> paramData = new Dictionary<string, object>();
	public List<RewardServerData> rewardList = new List<RewardServerData>();
	/// <summary>How many hits each hero dealt to this monster (hunting score shares).</summary>
	public Dictionary<Heros, int> attackedMeDict = new Dictionary<Heros, int>();
	/// <summary>Hunting: the users whose heroes took part in killing this monster.</summary>
	public List<int> killMeUserIDList;

	public ObscuredFloat searchDistance;
	public ObscuredFloat movement;
	protected ObscuredFloat mRoundFactor;
	protected ObscuredFloat mSkillCDFactor;
	protected ObscuredInt mRemainRound;

	public Heros lockon;
	public List<BattleObject> attackHerosList = new List<BattleObject>();

	protected bool mRoundEnded = true;
	protected int mRoundsAlive;

	public ObscuredInt remainRound
	{
		get { return mRemainRound; }
	}

	public bool roundEnded
	{
		get { return mRoundEnded; }
	}

	public override ObscuredFloat maxHP { get { return buffedMaxHP(); } }
	public override ObscuredFloat attack { get { return buffedAttack(); } }
	public override ObscuredFloat defence { get { return buffedDefence(); } }
	public override ObscuredFloat recover { get { return buffedRecover(); } }
	public override ObscuredFloat rangeFactor { get { return buffedRange(); } }
	public override ObscuredFloat rangeFactor2 { get { return buffedRange2(); } }
	public override ObscuredFloat criticalChance { get { return buffedCriticalChance(); } }
	public override ObscuredFloat criticalDamage { get { return buffedCriticalDamage(); } }

	public virtual void SetUp(int theid, ObscuredFloat searchDist, ObscuredFloat roundFactor, ObscuredInt attack, Coins.AttackType attackType,
		ObscuredFloat rangeFactor, ObscuredFloat rangeFactor2, ObscuredFloat theHP, ObscuredInt theDef,
		Nature.Element theElement, ObscuredInt theSize, int theCharacterID,
		List<RewardServerData> rewardList, ObscuredFloat skillCDFactor, ObscuredBool amIBoss, ObscuredInt theRecover, float movement, int theAI, List<SkillServerData> pasSkill,
		Dictionary<string, object> param, int rarity = (int)0, string name = "", string des = "")
	{
		SetUp(theid, attack, attackType, rangeFactor, rangeFactor2, theHP, theDef, theElement, theSize, theCharacterID, theRecover, pasSkill);

		searchDistance = searchDist;
		mRoundFactor = roundFactor;
		mSkillCDFactor = skillCDFactor;
		isBoss = amIBoss;
		this.movement = movement;
		AI = (AItype)theAI;
		this.rarity = rarity;
		monsterName = name ?? string.Empty;
		description = des ?? string.Empty;
		this.rewardList = rewardList ?? new List<RewardServerData>();
		paramData = param ?? new Dictionary<string, object>();
		isAutoSpawn = !paramData.ContainsKey("autoSpawn") || Parser.JsonParse<bool>(paramData["autoSpawn"]);
		callMonsterID = paramData.ContainsKey("callMonsterID") ? Parser.JsonParse<int>(paramData["callMonsterID"]) : -1;
		attackedMeDict = new Dictionary<Heros, int>();

		if (displayController is MonsterDisplayControl)
			mDisplayController = displayController as MonsterDisplayControl;
		if (MonsterObject == null)
			MonsterObject = objectDisplay;

		ResetAllBuffs();
		mPassiveList = new List<PassiveSkills>();
		if (mPasSkill != null)
		{
			foreach (SkillServerData skill in mPasSkill)
			{
				if (skill == null) continue;
				PassiveSkills p = new PassiveSkills(this, skill);
				mPassiveList.Add(p);
				p.Install();
			}
		}
		mHP = maxHP;
		ResetRemainSkillCD();
		setBattleObjectType();
		if (HpBar != null)
			HpBar.UpdateHpBarWithoutAnim(this);
		UpdateDisplayRange();
	}

	protected override void setBattleObjectType()
	{
		battleObjectType = isBoss ? BattleObjectType.BOSS : BattleObjectType.MONSTER;
	}

	#region Skill counter

	/// <summary>Rounds between two skills of this monster (at least 1).</summary>
	protected int skillCD
	{
		get
		{
			float cd = (float)mSkillCDFactor > 0 ? (float)mSkillCDFactor : (float)mRoundFactor;
			return Mathf.Max(1, Mathf.RoundToInt(cd));
		}
	}

	public void ResetRemainSkillCD()
	{
		mRemainRound = skillCD;
	}

	/// <summary>
	/// One round passes on the skill counter; statuses that stop skills hold it.
	/// </summary>
	public void UpdateRemainSkillCD()
	{
		if (CheckContainStatus(CoinsStatus.status.SkipSkill))
			return;
		if (mRemainRound > 0)
			mRemainRound = mRemainRound - 1;
	}

	#endregion

	#region Turn

	public override void StartSelfRound()
	{
		mRoundEnded = false;
		base.StartSelfRound();
	}

	/// <summary>
	/// The monster's turn, as the scene runs it: a stunned or frozen monster only lets its
	/// statuses count down; otherwise it acts. Returns when the turn is over.
	/// </summary>
	public IEnumerator DoAction(bool isActionAgain = false)
	{
		if (!isActionAgain)
		{
			StartSelfRound();
			// A kind that does not act ends its round inside StartSelfRound.
			if (mRoundEnded)
				yield break;
		}
		mRoundEnded = false;
		if (isDie())
		{
			mRoundEnded = true;
			yield break;
		}
		if (isActionBlockedByStatus())
		{
			yield return new WaitForSeconds(0.3f);
			EndSelfRound();
			yield break;
		}
		StartCoroutine(MonsterAction(isActionAgain));
		while (!mRoundEnded && !isDie())
			yield return null;
	}

	protected virtual IEnumerator MonsterAction(bool isActionAgain = false)
	{
		BattleUIController.getInstance().setMonsterTurn(true);
		yield return new WaitForSeconds(0.2f);

		UpdateRemainSkillCD();
		if (AI == AItype.Stay)
		{
			yield return StartCoroutine(ProgressMonsterAttack(false));
			yield break;
		}

		SearchCloestHero();
		if (lockon != null || AI == AItype.Random || CheckContainStatus(CoinsStatus.status.Confusion))
		{
			if (mDisplayController != null)
				mDisplayController.DisplayCanAttack();
			yield return new WaitForSeconds(0.2f);
			yield return StartCoroutine(MonsterMove(0.1f, moveDirection(AI), false));
		}
		else
		{
			yield return StartCoroutine(ProgressMonsterAttack(false));
		}
	}

	/// <summary>
	/// Where a move of the given AI goes: toward the locked hero (away from it when escaping, a
	/// random way when random or confused).
	/// </summary>
	protected Vector2 moveDirection(AItype ai)
	{
		if (CheckContainStatus(CoinsStatus.status.Confusion) || ai == AItype.Random || lockon == null)
			return StatusConfusion.RandomDirection();
		Vector3 dir = lockon.transform.position - transform.position;
		Vector2 dir2 = new Vector2(dir.x, dir.y);
		if (ai == AItype.Escape)
			dir2 = -dir2;
		return dir2;
	}

	/// <summary>
	/// The move of a boss action: the direction its AI gives; the range shows while it moves
	/// when showArea is set. No attack follows.
	/// </summary>
	protected IEnumerator MonsterMove(bool showArea, AItype ai)
	{
		SearchCloestHero();
		if (showArea && mDisplayController != null)
			mDisplayController.DisplayCanAttack();
		yield return StartCoroutine(MonsterMove(0.1f, moveDirection(ai), true));
		if (showArea && mDisplayController != null)
			mDisplayController.HideCanAttack();
	}

	/// <summary>
	/// Slides (or teleports) along moveDir; the power grows with the distance to the locked hero
	/// relative to the search distance. Waits until the monster stands still, then attacks and
	/// ends the turn unless noAttack is set.
	/// </summary>
	protected IEnumerator MonsterMove(float delayTime, Vector2 moveDir, bool noAttack)
	{
		yield return new WaitForSeconds(delayTime);
		BattleFieldCamera.getInstance().objectMove(this);
		mBattleScene.checkMonsterMoveEnd(1, isBoss);
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_swipe", 0f, false);
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Enemies_Moved, 1);

		float distance = lockon != null ? Vector3.Distance(lockon.transform.position, transform.position) : (float)searchDistance;
		float search = (float)searchDistance > 0 ? (float)searchDistance : 10f;
		float move = (float)movement > 0 ? (float)movement : 1f;
		float power = Mathf.Min(1f, Mathf.Max(Mathf.Pow(distance / search, 1.25f), 0.01f)) * MOVE_FORCE * move;

		if (AI == AItype.Teleport && lockon != null)
		{
			Vector3 to = lockon.transform.position - (Vector3)(moveDir.normalized * ((float)coinSize / 4f + (float)lockon.coinSize / 4f + 0.1f));
			yield return StartCoroutine(teleport(to, false));
		}
		else
		{
			ToMove(moveDir.normalized, power, true);
			yield return new WaitForFixedUpdate();
			yield return new WaitForFixedUpdate();
			while (mRigiBody != null && (mRigiBody.velocity.magnitude != 0 || isTeleporting))
				yield return new WaitForFixedUpdate();
		}
		updateZ();
		mBattleScene.checkMonsterMoveEnd(-1, isBoss);

		if (!noAttack)
			yield return StartCoroutine(ProgressMonsterAttack(false));
	}

	/// <summary>
	/// Attacks every hero in range (attackHerosList). With keepRound the turn goes on (a boss
	/// action), otherwise it ends.
	/// </summary>
	protected IEnumerator ProgressMonsterAttack(bool keepRound)
	{
		attackHerosList = sortTargetAngle(transform, getBattleObjectInRange(heroTargets()));
		int count = attackHerosList.Count;
		if (count > 0)
		{
			BeforeAttack();
			yield return new WaitForSeconds(BattleFieldCamera.getInstance().objectAttack(this, attackHerosList));
			if (tempAttackAnimator != null)
				yield return StartCoroutine(tempAttackAnimator.PlayNormalAttack(this, new List<BattleObject>(attackHerosList)));
			AfterAttack(count);
		}
		if (mDisplayController != null)
			mDisplayController.HideCanAttack();
		if (!keepRound)
		{
			yield return new WaitForSeconds(0.2f);
			EndSelfRound();
		}
	}

	/// <summary>
	/// What this monster attacks: heroes (and hero helpers); a charmed monster attacks its own
	/// side.
	/// </summary>
	protected List<BattleObject> heroTargets()
	{
		if (CheckContainStatus(CoinsStatus.status.heartControl))
		{
			List<BattleObject> own = GetMonsterInBattleObject();
			own.Remove(this);
			return own;
		}
		return mBattleScene.getCanAttackHeroList();
	}

	public override void EndSelfRound()
	{
		base.EndSelfRound();
		UpdateHiddenCoinValues();
		resetRoundPassiveBuff();
		mRoundsAlive++;
		if (mDisplayController != null)
			mDisplayController.HideCanAttack();
		mRoundEnded = true;
	}

	/// <summary>
	/// Locks the nearest living hero within the search distance (a taunting hero first).
	/// </summary>
	public void SearchCloestHero()
	{
		lockon = null;
		float best = float.MaxValue;
		foreach (BattleObject o in mBattleScene.getCanAttackHeroList())
		{
			Heros hero = o as Heros;
			if (hero == null || hero.isDie())
				continue;
			float d = Vector3.Distance(hero.transform.position, transform.position);
			if (hero.CheckContainStatus(CoinsStatus.status.Taunt))
				d = -1f;
			if ((float)searchDistance > 0 && d > (float)searchDistance)
				continue;
			if (d < best)
			{
				best = d;
				lockon = hero;
			}
		}
	}

	/// <summary>
	/// The nearest living hero on the field, at any distance.
	/// </summary>
	public Heros FindClosetHero()
	{
		Heros closest = null;
		float best = float.MaxValue;
		foreach (Heros hero in mBattleScene.heroesList)
		{
			if (hero == null || hero.isDie())
				continue;
			float d = Vector3.Distance(hero.transform.position, transform.position);
			if (d < best)
			{
				best = d;
				closest = hero;
			}
		}
		return closest;
	}

	public List<Heros> getHeroInRange()
	{
		List<Heros> list = new List<Heros>();
		foreach (Heros hero in mBattleScene.heroesList)
		{
			if (hero != null && !hero.isDie() && Ranger.CheckInRange(this, hero))
				list.Add(hero);
		}
		return list;
	}

	protected override List<Coins> GetTeamateInRange()
	{
		List<Coins> list = new List<Coins>();
		foreach (Monster m in mBattleScene.monstersList)
		{
			if (m != null && m != this && !m.isDie() && Ranger.CheckInRange(this, m))
				list.Add(m);
		}
		return list;
	}

	/// <summary>
	/// Living teammates within CHAIN_RANGE, nearest first.
	/// </summary>
	public List<Monster> GetTeamateInRangeChain()
	{
		List<Monster> list = new List<Monster>();
		foreach (Monster m in mBattleScene.monstersList)
		{
			if (m != null && m != this && !m.isDie() && Ranger.Distance2D(transform.position, m.transform.position) <= CHAIN_RANGE)
				list.Add(m);
		}
		list.Sort((a, b) => Ranger.Distance2D(transform.position, a.transform.position).CompareTo(Ranger.Distance2D(transform.position, b.transform.position)));
		return list;
	}

	public override List<Coins> getTeamateInCircleRange(SuperSkillRange rangeSize)
	{
		float radius = GetSuperSkillRangeRadius(rangeSize);
		List<Coins> list = new List<Coins>();
		foreach (Monster m in mBattleScene.monstersList)
		{
			if (m != null && !m.isDie() && Ranger.Distance2D(transform.position, m.transform.position) - (float)m.coinSize / 4f <= radius)
				list.Add(m);
		}
		return list;
	}

	/// <summary>
	/// Whether a monster waiting in the wave comes in now: when fewer monsters than its
	/// "spawnWhenLess" parameter (default 1) are left alive.
	/// </summary>
	public bool checkSpawn()
	{
		int limit = paramData.ContainsKey("spawnWhenLess") ? Parser.JsonParse<int>(paramData["spawnWhenLess"]) : 1;
		int alive = 0;
		foreach (Monster m in mBattleScene.monstersList)
		{
			if (m != null && m != this && !m.isDie())
				alive++;
		}
		return alive < limit;
	}

	/// <summary>
	/// Whether the monster leaves the field this round: after its "goAwayRound" parameter of
	/// rounds alive.
	/// </summary>
	public bool feature_1()
	{
		if (isDie() || !paramData.ContainsKey("goAwayRound"))
			return false;
		return mRoundsAlive >= Parser.JsonParse<int>(paramData["goAwayRound"]);
	}

	#endregion

	#region Hits

	/// <summary>
	/// Counts the hits of each hero on this monster (for the hunting score).
	/// </summary>
	protected override void AfterAttacked(Coins from, float damage, float fromHp)
	{
		base.AfterAttacked(from, damage, fromHp);
		Heros hero = from as Heros;
		if (hero != null)
		{
			if (attackedMeDict.ContainsKey(hero))
				attackedMeDict[hero]++;
			else
				attackedMeDict.Add(hero, 1);
		}
	}

	/// <summary>
	/// Knocks every hero this monster hit away from it (a critical hit pushes 1.5 times, a
	/// blocked one half).
	/// </summary>
	protected void knockBackHero(float power, bool isCri, bool isBlock, BattleObject target)
	{
		Coins coin = target as Coins;
		if (coin == null || coin.isDie())
			return;
		if (isCri) power *= 1.5f;
		if (isBlock) power *= 0.5f;
		Vector3 dir = target.transform.position - transform.position;
		coin.KnockedBack(dir.normalized, power);
	}

	#endregion

	#region Entrance

	/// <summary>
	/// Shows the monster and starts its entrance.
	/// </summary>
	public virtual void BeforeStartEffect(bool waveEnter = false, float delay = 0)
	{
		gameObject.SetActive(true);
		enabled = true;
		// Only the entrance of a new wave comes here (MonsterSpawnEnterWar), which waits for every
		// monster to report that it entered.
		StartCoroutine(StartEffect(true, delay));
	}

	/// <summary>
	/// The entrance: the body pops up (a boss jumps in), its HP bar shows, its default statuses
	/// come on and the scene hears it entered the wave.
	/// </summary>
	public virtual IEnumerator StartEffect(bool waveEnter = false, float delay = 0)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
		if (MonsterObject != null)
			MonsterObject.gameObject.SetActive(true);
		if (isBoss)
		{
			Boss_Start_Effect_Jump();
			yield return new WaitForSeconds(0.35f);
			Boss_Start_Effect_JumpOnGround();
			Boss_Start_Effect_BasePop();
		}
		else
		{
			AttackEffectController.getInstance().playEffectByPath("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Circle/skillMagicCircle", transform.position, 1f);
		}
		yield return new WaitForSeconds(0.5f);
		if (HpBar != null)
		{
			HpBar.gameObject.SetActive(true);
			HpBar.UpdateHpBar(this, true);
		}
		setupDefaultStatus();
		spawned = true;
		if (waveEnter)
			mBattleScene.ReportOneMonsterEnteredWave();
		AfterStartEffect();
	}

	public virtual void Boss_Start_Effect_BasePop()
	{
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/000 General Boss Parameters/boss_appear");
	}

	public virtual void Boss_Start_Effect_Jump()
	{
	}

	public virtual void Boss_Start_Effect_JumpOnGround()
	{
		BattleFieldCamera.getInstance().addTarget(this);
	}

	public virtual void AfterStartEffect()
	{
		updateZ();
		UpdateDisplayRange();
	}

	/// <summary>
	/// Statuses the stage gives the monster when it enters ("status": a list of {status,
	/// remain}).
	/// </summary>
	protected void setupDefaultStatus()
	{
		if (!paramData.ContainsKey("status"))
			return;
		List<object> list = Parser.JsonParse<List<object>>(paramData["status"]);
		if (list == null)
			return;
		foreach (object o in list)
		{
			Dictionary<string, object> entry = o as Dictionary<string, object>;
			if (entry == null || !entry.ContainsKey("status"))
				continue;
			CoinsStatus.status id = (CoinsStatus.status)Parser.JsonParse<int>(entry["status"]);
			int remain = entry.ContainsKey("remain") ? Parser.JsonParse<int>(entry["remain"]) : CoinsStatus.PERMANENT;
			AddStatus(this, id, remain);
		}
	}

	/// <summary>
	/// A touch on the monster shows (or hides) its attack range.
	/// </summary>
	public virtual void onTouchShowBase(bool show)
	{
		if (mDisplayController == null)
			return;
		if (show)
			mDisplayController.DisplayCanAttack();
		else
			mDisplayController.HideCanAttack();
	}

	#endregion

	#region Save & load

	public override BattleObjectData save()
	{
		BattleObjectData data = base.save();
		data.remainRound = mRemainRound;
		data.callMonsterID = callMonsterID;
		data.isAutoSpawn = isAutoSpawn;
		data.attackedMeHeroId = new List<int>();
		data.attackedMeCount = new List<int>();
		foreach (KeyValuePair<Heros, int> entry in attackedMeDict)
		{
			if (entry.Key == null) continue;
			data.attackedMeHeroId.Add((int)entry.Key.teamID);
			data.attackedMeCount.Add(entry.Value);
		}
		return data;
	}

	public override void load(BattleObjectData data)
	{
		base.load(data);
		mRemainRound = data.remainRound;
		callMonsterID = data.callMonsterID;
		isAutoSpawn = data.isAutoSpawn;
		attackedMeDict = new Dictionary<Heros, int>();
		for (int i = 0; i < data.attackedMeHeroId.Count && i < data.attackedMeCount.Count; i++)
		{
			foreach (Heros hero in mBattleScene.heroesList)
			{
				if (hero != null && (int)hero.teamID == data.attackedMeHeroId[i])
				{
					attackedMeDict[hero] = data.attackedMeCount[i];
					break;
				}
			}
		}
	}

	#endregion
}
