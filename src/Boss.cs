using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// A boss with a charged skill (base of GiantBubble, IcePellets and Isabella): on a skill turn it
/// shows its skill range (circle or fan, rangeFactor2 across) and charges; heroes still inside the
/// range when the skill bursts are hit and knocked back. Between skills it acts as a monster.
/// </summary>
public class Boss : Monster
{
	/// <summary>Charge effect, shown while the skill charges.</summary>
	public Transform BossSkillCharge;
	/// <summary>Ready mark, shown from the charge to the burst.</summary>
	public Transform BossSkillReady;
	/// <summary>Burst effect of the skill.</summary>
	public Transform BossSkillAction;

	public bool skillInCharge;
	/// <summary>While set, the heroes in the skill range stay aimed at.</summary>
	public bool skillLockHero;
	/// <summary>Direction (degrees, 0 = up) of a fan range.</summary>
	public float currentAngle;
	/// <summary>Opening (degrees) of a fan range.</summary>
	public float rangeAngle;
	public SuperSkillRangeType rangeType = SuperSkillRangeType.CIRCLE;

	protected Transform skillRangeObject;

	/// <summary>Push of the skill burst on each hero it hits.</summary>
	public const float SKILL_KNOCK_BACK = 15f;

	/// <summary>
	/// A boss turn: a charged skill bursts; a skill whose counter ran out starts charging; any
	/// other turn is a monster turn.
	/// </summary>
	protected override IEnumerator MonsterAction(bool isActionAgain = false)
	{
		BattleUIController.getInstance().setMonsterTurn(true);
		yield return new WaitForSeconds(0.5f);
		if (skillInCharge)
		{
			if (BossSkillCharge != null)
				BossSkillCharge.gameObject.SetActive(false);
			skillInCharge = false;
			yield return StartCoroutine(BurstSkill());
			yield break;
		}
		UpdateRemainSkillCD();
		if ((int)mRemainRound <= 0)
		{
			ResetRemainSkillCD();
			yield return new WaitForSeconds(MonsterSkillSetUp());
			yield break;
		}
		yield return StartCoroutine(base.MonsterAction(isActionAgain));
	}

	/// <summary>
	/// Starts the charge of the skill; returns how long the set-up plays.
	/// </summary>
	protected virtual ObscuredFloat MonsterSkillSetUp()
	{
		SetUpRangeDisplay(SuperSkillRangeType.CIRCLE, 0, 0);
		skillLockHero = true;
		skillInCharge = true;
		if (BossSkillReady != null)
			BossSkillReady.gameObject.SetActive(true);
		if (BossSkillCharge != null)
			BossSkillCharge.gameObject.SetActive(true);
		showSkillRange(true);
		StartCoroutine(SkillCDAction());
		return 1.5f;
	}

	/// <summary>
	/// The charge turn: aims at the heroes in range and ends the turn.
	/// </summary>
	protected virtual IEnumerator SkillCDAction()
	{
		List<BattleObject> aimed = CheckObjectInRange(GetHeroInBattleObject());
		foreach (BattleObject hero in aimed)
			hero.TargetLockMe(this);
		yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, aimed));
		yield return new WaitForSeconds(0.5f);
		EndSelfRound();
	}

	/// <summary>
	/// The burst: hits and pushes every hero still inside the range, then ends the turn.
	/// </summary>
	protected virtual IEnumerator BurstSkill()
	{
		List<BattleObject> attackList = CheckObjectInRange(GetHeroInBattleObject());
		yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList));
		showSkillRange(false);
		if (BossSkillAction != null)
			BossSkillAction.gameObject.SetActive(true);
		yield return StartCoroutine(DamageHero(0.2f, attackList));
		foreach (BattleObject target in attackList)
			knockBackHero(SKILL_KNOCK_BACK, false, false, target);
		yield return new WaitForSeconds(1f);
		if (BossSkillReady != null)
			BossSkillReady.gameObject.SetActive(false);
		if (BossSkillAction != null)
			BossSkillAction.gameObject.SetActive(false);
		ReleaseAllAim();
		skillLockHero = false;
		EndSelfRound();
	}

	/// <summary>
	/// Skill damage: the boss's attack with the element rule, halved on a block.
	/// </summary>
	protected virtual IEnumerator DamageHero(float delayTime, List<BattleObject> targetList)
	{
		yield return new WaitForSeconds(delayTime);
		for (int i = 0; i < targetList.Count; i++)
		{
			if (targetList[i] == null || !targetList[i].surival)
				continue;
			float damage = Nature.ElementEffectDamage(this, targetList[i], (float)attack);
			bool block = false;
			if (targetList[i] is Coins)
			{
				block = (targetList[i] as Coins).isBlock();
				if (block)
					damage *= 0.5f;
			}
			targetList[i].Attacked(this, damage, false, block, true);
		}
	}

	/// <summary>
	/// Whether a unit stands in the skill range.
	/// </summary>
	protected virtual ObscuredBool FindHeroInSkillRange(BattleObject theObject)
	{
		if (theObject == null || !theObject.surival)
			return false;
		if (rangeType == SuperSkillRangeType.FAN)
			return CheckObjectInRange_Fan(theObject);
		return Ranger.CheckInRange((float)rangeFactor2, transform.position, theObject.transform.position, (float)theObject.coinSize);
	}

	protected List<BattleObject> CheckObjectInRange(List<BattleObject> list)
	{
		List<BattleObject> result = new List<BattleObject>();
		foreach (BattleObject o in list)
		{
			if (FindHeroInSkillRange(o))
				result.Add(o);
		}
		return result;
	}

	#region Range

	/// <summary>
	/// Sets the shape of the skill range: a circle, or a fan of angleSize degrees turned to angle
	/// (degrees, 0 = up).
	/// </summary>
	protected void SetUpRangeDisplay(SuperSkillRangeType type, float angleSize, float angle)
	{
		rangeType = type;
		rangeAngle = angleSize;
		currentAngle = angle;
		if (skillRangeObject == null)
		{
			skillRangeObject = SceneResources.GetInstance().GetSkillRange_Monster(type);
			if (skillRangeObject != null)
			{
				skillRangeObject.SetParent(transform);
				skillRangeObject.localPosition = new Vector3(0, 0, 0.1f);
			}
		}
		if (skillRangeObject != null)
		{
			float scale = (float)rangeFactor2;
			skillRangeObject.localScale = new Vector3(scale, scale, 1f);
			skillRangeObject.localRotation = Quaternion.Euler(0, 0, angle);
		}
	}

	protected void showSkillRange(bool show)
	{
		if (skillRangeObject != null)
			skillRangeObject.gameObject.SetActive(show);
	}

	/// <summary>
	/// Whether a unit is inside the fan: within rangeFactor2 and within half the opening of the
	/// fan's direction.
	/// </summary>
	protected ObscuredBool CheckObjectInRange_Fan(BattleObject theObject)
	{
		if (theObject == null || !theObject.surival)
			return false;
		if (!Ranger.CheckInRange((float)rangeFactor2, transform.position, theObject.transform.position, (float)theObject.coinSize))
			return false;
		Vector3 dir = theObject.transform.position - transform.position;
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90f;
		float diff = Mathf.Abs(Mathf.DeltaAngle(angle, currentAngle));
		return diff <= rangeAngle / 2f;
	}

	protected List<BattleObject> CheckObjectInRange_Fan(List<BattleObject> list)
	{
		List<BattleObject> result = new List<BattleObject>();
		foreach (BattleObject o in list)
		{
			if (CheckObjectInRange_Fan(o))
				result.Add(o);
		}
		return result;
	}

	/// <summary>
	/// The units of the list inside the circle of rangeFactor2 around the boss.
	/// </summary>
	protected List<BattleObject> CheckObjectInRange_Circle(List<BattleObject> list)
	{
		List<BattleObject> result = new List<BattleObject>();
		foreach (BattleObject o in list)
		{
			if (o != null && o.surival && Ranger.CheckInRange((float)rangeFactor2, transform.position, o.transform.position, (float)o.coinSize))
				result.Add(o);
		}
		return result;
	}

	/// <summary>
	/// Drops the aim marks this boss put on the heroes.
	/// </summary>
	protected void ReleaseAllAim()
	{
		List<BattleObject> heroes = GetHeroInBattleObject();
		for (int i = 0; i < heroes.Count; i++)
			heroes[i].TargetUnlockMe(this);
	}

	#endregion

	#region Save & load

	/// <summary>
	/// The boss state goes in bossData[0]: b1 skill charging, b2 heroes locked, f1 fan angle, i1
	/// remaining rounds. Kinds of bosses add their own values in the free slots.
	/// </summary>
	public override BattleObjectData save()
	{
		BattleObjectData data = base.save();
		data.bossData = new List<BossData>();
		BossData bossData = new BossData();
		data.bossData.Add(bossData);
		data.skillInCharge = skillInCharge;
		data.skillLockHero = skillLockHero;
		data.currentAngle = currentAngle;
		bossData.i2 = (int)rangeType;
		bossData.f2 = rangeAngle;
		return data;
	}

	public override void load(BattleObjectData data)
	{
		base.load(data);
		skillInCharge = data.skillInCharge;
		skillLockHero = data.skillLockHero;
		currentAngle = data.currentAngle;
		if (data.bossData != null && data.bossData.Count > 0)
		{
			rangeType = (SuperSkillRangeType)data.bossData[0].i2;
			rangeAngle = data.bossData[0].f2;
		}
		if (skillInCharge)
		{
			SetUpRangeDisplay(rangeType, rangeAngle, currentAngle);
			showSkillRange(true);
			if (BossSkillReady != null)
				BossSkillReady.gameObject.SetActive(true);
		}
	}

	#endregion
}
