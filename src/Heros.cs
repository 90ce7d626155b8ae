using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A hero coin of the player's team: flicked on its turn, it slides over the map, hits the
/// monsters in its attack range when it stops, gains SP for its super skill and can be linked by
/// teammates it touches.
/// </summary>
public class Heros : Coins
{
	/// <summary>SP a hero gains for each hit it deals.</summary>
	public const int SP_PER_HIT = 1;
	/// <summary>Distance (in units) within which a chain of passive lightning jumps to a teammate.</summary>
	public const float CHAIN_RANGE = 4f;
	/// <summary>Flick force multiplier: a full flick of speed 1 gives this velocity.</summary>
	public const float FLICK_FORCE = 40f;

	public ObscuredInt teamID;
	public int hunterPlayerIndex;
	public ObscuredInt superSkill;
	public ObscuredInt superSkillLevel;
	public ObscuredInt level;
	public int rarity;
	public int bagID;
	public BaseData baseData;
	public List<EquipmentsServerData> equipments;

	public SuperSkills mSuperSkillControl;
	public HeroDisplayControl heroDisplayController;
	public Transform HeroObject;

	public bool actioned;
	public bool moveAgain;
	public bool canFlyMod;
	public bool buffnextround;
	public bool isHyper;
	public int hitCount;
	/// <summary>Targets this hero picked with a smart-target skill; hits on them gain 10%.</summary>
	public List<BattleObject> SmartTarget = new List<BattleObject>();
	/// <summary>Extra targets of random follow-up attacks after the normal attack.</summary>
	public List<BattleObject> randomAttackList = new List<BattleObject>();

	protected bool mRoundEnded = true;
	protected ObscuredFloat mCaptainBuffAtk = 1f;

	public bool roundEnded
	{
		get { return mRoundEnded; }
	}

	public override ObscuredFloat maxHP { get { return buffedMaxHP(); } }
	public override ObscuredFloat attack { get { return buffedAttack() * (float)mCaptainBuffAtk; } }
	public override ObscuredFloat defence { get { return buffedDefence(); } }
	public override ObscuredFloat recover { get { return buffedRecover(); } }
	public override ObscuredFloat rangeFactor { get { return buffedRange(); } }
	public override ObscuredFloat rangeFactor2 { get { return buffedRange2(); } }
	public override ObscuredFloat criticalChance { get { return buffedCriticalChance(); } }
	public override ObscuredFloat criticalDamage { get { return buffedCriticalDamage(); } }

	/// <summary>
	/// Builds the hero from its battle data. Equipment adds its flat values; passives come from
	/// pasSkill.
	/// </summary>
	public virtual void SetUp(int theid, int theSuperSkill, int theSuperSkillLevel, int theLevel, List<SkillServerData> pasSkill,
		int theRecover, int attack, Coins.AttackType attackType, float rangeFactor, float rangeFactor2, float theHP, int theDef,
		Nature.Element theElement, int theSize, int theCharacterID, int theTeamID, int theBagID,
		List<EquipmentsServerData> theEquipments, Race theRace, BaseData theBaseData)
	{
		SetUp(theid, attack, attackType, rangeFactor, rangeFactor2, theHP, theDef, theElement, theSize, theCharacterID, theRecover, pasSkill);

		superSkill = theSuperSkill;
		superSkillLevel = theSuperSkillLevel;
		level = theLevel;
		teamID = theTeamID;
		bagID = theBagID;
		mRace = theRace;
		baseData = theBaseData;
		equipments = theEquipments ?? new List<EquipmentsServerData>();

		mEquipHp = 0; mEquipAtk = 0; mEquipDef = 0; mEquipRcv = 0; mEquipCriticalChance = 0;
		foreach (EquipmentsServerData e in equipments)
		{
			if (e == null) continue;
			mEquipHp += e.hp;
			mEquipAtk += e.atk;
			mEquipDef += e.def;
			mEquipRcv += e.rcv;
		}

		ResetAllBuffs();
		InstallPassives();
		mHP = maxHP;

		if (displayController is HeroDisplayControl)
			heroDisplayController = displayController as HeroDisplayControl;
		if (HeroObject == null)
			HeroObject = objectDisplay;
		if (HpBar != null)
			HpBar.UpdateHpBarWithoutAnim(this);
		UpdateDisplayRange();
	}

	/// <summary>
	/// One PassiveSkills per passive skill of the hero, installed at once.
	/// </summary>
	protected void InstallPassives()
	{
		mPassiveList = new List<PassiveSkills>();
		if (mPasSkill == null)
			return;
		foreach (SkillServerData skill in mPasSkill)
		{
			if (skill == null) continue;
			PassiveSkills p = new PassiveSkills(this, skill);
			mPassiveList.Add(p);
			p.Install();
		}
	}

	protected override void setBattleObjectType()
	{
		battleObjectType = BattleObjectType.HERO;
	}

	public void AssignSuperSkill(SuperSkills skill)
	{
		mSuperSkillControl = skill;
	}

	#region SP

	/// <summary>
	/// Adds SP to the super skill gauge (public form used by the scene and by passives).
	/// </summary>
	public void GainSP(int value, bool addStat = true, bool withEffect = false)
	{
		GainSP(value, transform.position, addStat, withEffect);
	}

	protected virtual void GainSP(int value, Vector3 position, bool addStat, bool withEffect = false)
	{
		if (mSuperSkillControl == null || value == 0)
			return;
		mSuperSkillControl.GainSP(value);
		if (withEffect)
			attackEffectController.PlayEffect("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_sp_up", 1.5f, transform);
		if (BattleUIController.getInstance() != null)
			BattleUIController.getInstance().updateSp(this);
		checkSp = mSuperSkillControl.currentSP >= mSuperSkillControl.maxSP;
	}

	#endregion

	#region Turn

	public void setActioned(bool value)
	{
		actioned = value;
	}

	public override void StartSelfRound()
	{
		mRoundEnded = false;
		turnComboHitCount = 0;
		base.StartSelfRound();
	}

	public override void EndSelfRound()
	{
		base.EndSelfRound();
		UpdateHiddenCoinValues();
		mRoundEnded = true;
	}

	/// <summary>
	/// The hero is done for this round: marked as moved and its range hidden.
	/// </summary>
	public void SetEndAction()
	{
		actioned = true;
		moveAgain = false;
		if (displayController != null)
			displayController.HideCanAttack();
	}

	/// <summary>
	/// Ends the hero's turn at once (a skipped or stopped turn).
	/// </summary>
	public void StopSelfRound()
	{
		stopMove();
		SetEndAction();
		if (!mRoundEnded)
			EndSelfRound();
	}

	/// <summary>
	/// The hero's action is over: marked as moved; with endRound its round ends too (its
	/// statuses count down).
	/// </summary>
	public void EndAction(bool endRound = true)
	{
		SetEndAction();
		if (endRound && !mRoundEnded)
			EndSelfRound();
	}

	/// <summary>
	/// The hero passes its turn: its round still starts and ends (its statuses act and count
	/// down), and it counts as having moved.
	/// </summary>
	public void skipTurn()
	{
		if (mRoundEnded)
			StartSelfRound();
		StopSelfRound();
	}

	/// <summary>
	/// Whether the hero can be flicked now: alive, not yet moved and not stunned or frozen.
	/// </summary>
	public bool canAction()
	{
		return !isDie() && (!actioned || moveAgain) && !isActionBlockedByStatus();
	}

	#endregion

	#region Move

	/// <summary>
	/// The flick: direction and speed from the finger, scaled by FLICK_FORCE. A confused hero
	/// goes a random way.
	/// </summary>
	public override void ToMove(Vector2 direction, ObscuredFloat force, ObscuredFloat flickTime, ObscuredBool leftUp, bool holdFlick = false)
	{
		if (CheckContainStatus(CoinsStatus.status.Confusion))
			direction = StatusConfusion.RandomDirection();
		ToMove(direction.normalized, (float)force * FLICK_FORCE, true);
	}

	protected override void BeforeMove()
	{
		ResetLinkBuff();
		isCollideTarget.Clear();
		if (displayController != null)
			displayController.HideCanAttack();
	}

	protected override void AfterMove()
	{
		canFlyMod = false;
		updateZ();
		AfterMovePassive();
		CheckInWater();
	}

	/// <summary>
	/// Touching a teammate links it (link passives), touching a monster applies the enemy links,
	/// touching a prop holding a reward collects it.
	/// </summary>
	protected override void OnColiEffect(Collision2D coll)
	{
		base.OnColiEffect(coll);
		Props props = coll.gameObject.GetComponent<Props>();
		if (props != null && mBattleScene != null)
			mBattleScene.collectProps(props);
		Coins other = coll.gameObject.GetComponent<Coins>();
		if (other == null || other.isDie())
			return;
		if (other is Heros)
			LinkPassive(other);
		else if (other is Monster)
			LinkPassive_enemy(other);
	}

	#endregion

	#region Attack

	/// <summary>
	/// Monsters (and attackable props) inside the attack range, nearest angle first; a target
	/// deep in the range is listed again for each extra hit (see getBattleObjectInRange).
	/// </summary>
	public List<BattleObject> getTargetInRange()
	{
		List<BattleObject> candidates = mBattleScene != null ? mBattleScene.getCanAttackMonsterList() : new List<BattleObject>();
		List<BattleObject> inRange = new List<BattleObject>();
		foreach (BattleObject o in candidates)
		{
			if (o != null && o.gameObject.activeSelf && o.surival)
				inRange.Add(o);
		}
		return sortTargetAngle(transform, getBattleObjectInRange(inRange));
	}

	public List<Monster> getMonsterInRange()
	{
		List<Monster> list = new List<Monster>();
		if (mBattleScene == null)
			return list;
		foreach (Monster m in mBattleScene.monstersList)
		{
			if (m != null && m.gameObject.activeSelf && m.surival && Ranger.CheckInRange(this, m))
				list.Add(m);
		}
		return list;
	}

	/// <summary>
	/// The attack at the end of the hero's move: plays the attack on every target in range and
	/// deals the damage. Returns once every hit is reported.
	/// </summary>
	public virtual IEnumerator HeroAttack()
	{
		List<BattleObject> targets = getTargetInRange();
		BeforeAttack();
		int count = 0;
		if (targets.Count > 0 && tempAttackAnimator != null)
		{
			yield return StartCoroutine(tempAttackAnimator.PlayNormalAttack(this, targets));
			count = targets.Count;
		}
		AfterAttack(count);
	}

	/// <summary>Hits (in the team's hit count) after which a hero turns hyper.</summary>
	public const int HYPER_HIT_COUNT = 30;

	/// <summary>
	/// Damage bonus of a hyper hero: +20%.
	/// </summary>
	public float attackDamage_link(float damage)
	{
		if (isHyper)
			damage *= 1.2f;
		return damage;
	}

	/// <summary>
	/// Counts a hit: each one gives SP; at HYPER_HIT_COUNT hits the hero turns hyper.
	/// </summary>
	public void onAttackCount_hyper()
	{
		setHitCount(hitCount + 1, true, false, false);
		if (mBattleScene != null)
			mBattleScene.hunterScore_onAddHitCount(this, 1);
		GainSP(SP_PER_HIT, false, false);
	}

	/// <summary>
	/// Sets the hit count (also from a hunting sync); reaching HYPER_HIT_COUNT makes the hero
	/// hyper, with its effect when withEffect is set.
	/// </summary>
	public void setHitCount(int value, bool updateHyper = true, bool withEffect = false, bool isSync = false)
	{
		hitCount = value;
		if (!updateHyper)
			return;
		bool wasHyper = isHyper;
		isHyper = hitCount >= HYPER_HIT_COUNT;
		if (isHyper && !wasHyper && withEffect)
			attackEffectController.playHeroHyperDamageEffect(this);
	}

	/// <summary>
	/// Using a super skill ends the hyper state.
	/// </summary>
	public void resetHyperBeforeSkill()
	{
		isHyper = false;
		hitCount = 0;
	}

	public override void criPassive()
	{
		foreach (PassiveSkills p in passiveList)
		{
			Dictionary<string, object> param = (Dictionary<string, object>)p.param;
			if (param.ContainsKey("criBuff"))
			{
				Dictionary<string, object> cri = (Dictionary<string, object>)param["criBuff"];
				if (checkCanApplyPassive(this, cri))
					passiveBuff(cri, 1);
			}
		}
	}

	#endregion

	#region Team

	protected override List<Coins> GetTeamateInRange()
	{
		List<Coins> list = new List<Coins>();
		if (mBattleScene == null)
			return list;
		foreach (Heros h in mBattleScene.heroesList)
		{
			if (h != null && h != this && h.gameObject.activeSelf && h.surival && Ranger.CheckInRange(this, h))
				list.Add(h);
		}
		return list;
	}

	/// <summary>
	/// Living teammates within CHAIN_RANGE, nearest first.
	/// </summary>
	public List<Heros> GetTeamateInRangeChain()
	{
		List<Heros> list = new List<Heros>();
		if (mBattleScene == null)
			return list;
		foreach (Heros h in mBattleScene.heroesList)
		{
			if (h != null && h != this && h.gameObject.activeSelf && h.surival
				&& Ranger.Distance2D(transform.position, h.transform.position) <= CHAIN_RANGE)
				list.Add(h);
		}
		list.Sort((a, b) => Ranger.Distance2D(transform.position, a.transform.position).CompareTo(Ranger.Distance2D(transform.position, b.transform.position)));
		return list;
	}

	public override List<Coins> getTeamateInCircleRange(SuperSkillRange rangeSize)
	{
		float radius = GetSuperSkillRangeRadius(rangeSize);
		List<Coins> list = new List<Coins>();
		if (mBattleScene == null)
			return list;
		foreach (Heros h in mBattleScene.heroesList)
		{
			if (h != null && h.gameObject.activeSelf && h.surival
				&& Ranger.Distance2D(transform.position, h.transform.position) - (float)h.coinSize / 4f <= radius)
				list.Add(h);
		}
		return list;
	}

	/// <summary>
	/// Drops the captain (leader) bonus so the captain skill can be set up again.
	/// </summary>
	public void ResetCaptainBuff()
	{
		mCaptainBuffAtk = 1f;
	}

	public void SetCaptainBuff(float atkFactor)
	{
		mCaptainBuffAtk = atkFactor;
	}

	#endregion

	#region Skills that move others

	/// <summary>
	/// Pulls the monsters and bombs toward this hero (a stronger pull from further away).
	/// </summary>
	public IEnumerator pull(float delay, List<Monster> targets, List<Bomb> bombs, float force, bool withEffect = true)
	{
		yield return new WaitForSeconds(delay);
		if (withEffect)
			AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Boss Flower Skills/boss_skill_flower_pull");
		if (targets != null)
		{
			foreach (Monster m in targets)
			{
				if (m == null || m.isDie()) continue;
				Vector3 dir = transform.position - m.transform.position;
				float distance = dir.magnitude - (float)m.coinSize / 4f - (float)coinSize / 4f;
				m.KnockedBack(dir.normalized, Mathf.Max(0f, distance) * force);
			}
		}
		if (bombs != null)
		{
			foreach (Bomb b in bombs)
			{
				if (b == null || b.isDie()) continue;
				Vector3 dir = transform.position - b.transform.position;
				b.KnockedBack(dir.normalized, Mathf.Max(0f, dir.magnitude - 1f) * force);
			}
		}
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Pushes the monsters and bombs away from this hero: the nearer, the harder.
	/// </summary>
	public IEnumerator push(float delay, List<Monster> targets, List<Bomb> bombs)
	{
		yield return new WaitForSeconds(delay);
		float maxPower = 20f;
		if (targets != null)
		{
			foreach (Monster m in targets)
			{
				if (m == null || m.isDie()) continue;
				Vector3 dir = m.transform.position - transform.position;
				m.KnockedBack(dir.normalized, Mathf.Max(0f, maxPower - dir.magnitude));
			}
		}
		if (bombs != null)
		{
			foreach (Bomb b in bombs)
			{
				if (b == null || b.isDie()) continue;
				Vector3 dir = b.transform.position - transform.position;
				b.KnockedBack(dir.normalized, Mathf.Max(0f, maxPower - dir.magnitude));
			}
		}
		yield return new WaitForSeconds(0.5f);
	}

	#endregion

	#region Enter & die

	/// <summary>
	/// The hero (or summon) pops onto the field: it grows from nothing to its size.
	/// </summary>
	public virtual IEnumerator StartEffect()
	{
		Vector3 scale = Vector3.one;
		transform.localScale = Vector3.zero;
		gameObject.SetActive(true);
		float time = 0f;
		const float duration = 0.3f;
		while (time < duration)
		{
			time += Time.deltaTime;
			transform.localScale = scale * Mathf.Clamp01(time / duration);
			yield return null;
		}
		transform.localScale = scale;
		spawned = true;
		updateZ();
	}

	protected override void AfterKilled()
	{
		base.AfterKilled();
		AfterKilled2();
	}

	/// <summary>
	/// After a hero dies: its SP gauge goes empty and the scene counts the loss.
	/// </summary>
	protected virtual void AfterKilled2()
	{
		if (mSuperSkillControl != null)
			mSuperSkillControl.ResetSP();
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Number_Of_Died, 1);
	}

	#endregion

	#region Save & load

	public override BattleObjectData save()
	{
		BattleObjectData data = base.save();
		data.sp = mSuperSkillControl != null ? mSuperSkillControl.currentSP : 0;
		data.actioned = actioned;
		data.moveAgain = moveAgain;
		data.canFlyMod = canFlyMod;
		data.hitCount = hitCount;
		data.isHyper = isHyper;
		data.buffnextround = buffnextround;
		return data;
	}

	public override void load(BattleObjectData data)
	{
		base.load(data);
		actioned = data.actioned;
		moveAgain = data.moveAgain;
		canFlyMod = data.canFlyMod;
		hitCount = data.hitCount;
		isHyper = data.isHyper;
		buffnextround = data.buffnextround;
		if (mSuperSkillControl != null)
			mSuperSkillControl.setSP(data.sp);
	}

	#endregion
}
