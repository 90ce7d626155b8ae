using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A status on a battle unit (hero or monster): it is installed on its owner, acts at the start
/// of the owner's round, counts down at the end of each of the owner's rounds and is removed when
/// no round remains. The plain class carries a status without effect; the Status* classes (and
/// their MonsterStatus* variants) carry the effects.
/// </summary>
public class CoinsStatus
{
	/// <summary>
	/// Status ids as the server and the passive data send them.
	/// </summary>
	public enum status
	{
		no = 0,
		Posion = 1,
		Stunned = 2,
		Stopped = 3,
		AtkUp = 4,
		AtkDown = 5,
		DefUp = 6,
		DefDown = 7,
		FlowerPowder = 8,
		Bug = 9,
		ElementDamageDown = 10,
		ElementNoDamage = 11,
		Stopped_Dark = 12,
		Stopped_Light = 13,
		Frozen = 14,
		Fire = 15,
		AttackTypeDamageDown = 16,
		RaceDamageDown = 17,
		CriUp = 18,
		Marking = 19,
		MissAttack = 20,
		Bleeding = 21,
		HealSuckDown = 22,
		AttackNoDamage = 23,
		Confusion = 24,
		Taunt = 25,
		SkipSkill = 26,
		heartControl = 27,
	}

	/// <summary>
	/// Rounds at or above this count never run out (bosses use 99999 for a lasting guard).
	/// </summary>
	public const int PERMANENT = 9999;

	public status theStatus = status.no;
	public int remain;
	public int level = 1;
	/// <summary>Strength of the status (a fraction for factors, a number of points for damage).</summary>
	public float value;
	/// <summary>Second strength value (e.g. the attack type or race a reduction applies to).</summary>
	public float value2;
	public Nature.Element element = Nature.Element.NO;

	protected Coins mCoin;
	protected Coins mAdder;
	protected bool installed;

	public Coins coin
	{
		get { return mCoin; }
	}

	public Coins adder
	{
		get { return mAdder; }
		set { mAdder = value; }
	}

	public CoinsStatus()
	{
	}

	public CoinsStatus(Coins coin, status theStatus, int remain)
	{
		mCoin = coin;
		this.theStatus = theStatus;
		this.remain = remain;
	}

	public bool CheckIsStatus(status s)
	{
		return theStatus == s;
	}

	public bool isPermanent
	{
		get { return remain >= PERMANENT; }
	}

	/// <summary>
	/// Called by Coins.InstallStatus once the status is in the owner's list.
	/// </summary>
	public void Install(Coins owner)
	{
		if (owner != null)
			mCoin = owner;
		if (installed)
			return;
		installed = true;
		OnInstall();
	}

	/// <summary>
	/// Called by Coins.RemoveStatus once the status has left the owner's list.
	/// </summary>
	public void Uninstall()
	{
		if (!installed)
			return;
		installed = false;
		OnRemove();
	}

	protected virtual void OnInstall()
	{
	}

	protected virtual void OnRemove()
	{
	}

	/// <summary>
	/// The same status is added again while this one is on: by default the longer duration and
	/// the stronger value win.
	/// </summary>
	public virtual void Stack(CoinsStatus other)
	{
		if (other.remain > remain)
			remain = other.remain;
		if (Mathf.Abs(other.value) > Mathf.Abs(value))
		{
			bool wasInstalled = installed;
			if (wasInstalled) Uninstall();
			value = other.value;
			value2 = other.value2;
			if (wasInstalled) Install(mCoin);
		}
	}

	/// <summary>
	/// Start of the owner's round.
	/// </summary>
	public virtual void OnStartAction()
	{
	}

	/// <summary>
	/// End of the owner's round: one round passes; with none left the status goes.
	/// </summary>
	public virtual void OnEndSelfRound()
	{
		if (isPermanent)
			return;
		remain--;
		if (remain <= 0 && mCoin != null)
		{
			mCoin.RemoveStatus(this);
			if (mCoin.HpBar != null)
				mCoin.HpBar.UpdateCoinStatus(mCoin.statusList);
		}
	}

	/// <summary>
	/// A heal the owner receives passes every status in turn.
	/// </summary>
	public virtual float OnBeforeHeal(float healingValue)
	{
		return healingValue;
	}

	/// <summary>
	/// Last step of a hit the owner deals.
	/// </summary>
	public virtual float OnFinalizeDamage(BattleObject target, Coins source, float damage)
	{
		return damage;
	}

	/// <summary>
	/// A hit the owner receives, before its defence rules.
	/// </summary>
	public virtual float OnBeforeAttacked(Coins from, float attackPoint, Nature.Element fromElement)
	{
		return attackPoint;
	}

	/// <summary>
	/// The status was used up by a skill (a mark paid out): it goes at once.
	/// </summary>
	public virtual void UpdateStatus()
	{
		if (mCoin != null)
			mCoin.RemoveStatus(this);
	}

	/// <summary>
	/// Whether the owner can still act this round.
	/// </summary>
	public virtual bool blockAction
	{
		get { return false; }
	}

	public virtual CoinsStatusData save()
	{
		CoinsStatusData data = new CoinsStatusData();
		data.mStatus = theStatus;
		data.remain = remain;
		data.level = level;
		data.value = value;
		data.value2 = value2;
		data.element = (int)element;
		return data;
	}

	public virtual void load(CoinsStatusData data)
	{
		bool wasInstalled = installed;
		if (wasInstalled) Uninstall();
		theStatus = data.mStatus;
		remain = data.remain;
		level = data.level;
		value = data.value;
		value2 = data.value2;
		element = (Nature.Element)data.element;
		if (wasInstalled) Install(mCoin);
	}

	/// <summary>
	/// The status class for an id, in its hero or monster kind as the owner is.
	/// </summary>
	public static CoinsStatus Create(Coins coin, status id, int remain, float value, float value2, Nature.Element element)
	{
		bool isMonster = coin is Monster;
		CoinsStatus s;
		switch (id)
		{
			case status.Posion:
				s = isMonster ? new MonsterStatusPoison(coin, value, remain) : new StatusPoison(coin, value, remain); break;
			case status.Stunned:
				s = isMonster ? new MonsterStatusStun(coin, remain) : new StatusStun(coin, remain); break;
			case status.Stopped:
			case status.Stopped_Dark:
			case status.Stopped_Light:
				s = isMonster ? new MonsterStatusStopped(coin, remain) : new StatusStopped(coin, remain);
				s.theStatus = id;
				break;
			case status.AtkUp:
				s = isMonster ? new MonsterStatusAtkUpBuff(coin, value, remain) : new StatusAtkUpBuff(coin, value, remain); break;
			case status.AtkDown:
				s = isMonster ? new MonsterStatusAtkDownBuff(coin, value, remain) : new StatusAtkDownBuff(coin, value, remain); break;
			case status.DefUp:
				s = isMonster ? new MonsterStatusDefUpBuff(coin, value, remain) : new StatusDefUpBuff(coin, value, remain); break;
			case status.DefDown:
				s = isMonster ? new MonsterStatusDefDownBuff(coin, value, remain) : new StatusDefDownBuff(coin, value, remain); break;
			case status.ElementDamageDown:
				s = isMonster ? new MonsterStatusElementDeduction(coin, element, value, remain, false) : new StatusElementDeduction(coin, element, value, remain, false); break;
			case status.ElementNoDamage:
				s = isMonster ? new MonsterStatusElementDeduction(coin, element, 1f, remain, true) : new StatusElementDeduction(coin, element, 1f, remain, true); break;
			case status.Frozen:
				s = isMonster ? new MonsterStatusFrozen(coin, remain) : new StatusFrozen(coin, remain); break;
			case status.Fire:
				s = isMonster ? new MonsterStatusFire(coin, remain) : new StatusFire(coin, remain); break;
			case status.Marking:
				s = isMonster ? new MonsterStatusMarking(coin, element, value, remain) : new StatusMarking(coin, element, value, remain); break;
			case status.MissAttack:
				s = isMonster ? new MonsterStatusMissAttack(coin, value, remain) : new StatusMissAttack(coin, value, remain); break;
			case status.Bleeding:
				s = isMonster ? new MonsterStatusBleeding(coin, value, 1, remain) : new StatusBleeding(coin, value, 1, remain); break;
			case status.HealSuckDown:
				s = isMonster ? new MonsterStatusHealSuckDown(coin, value, remain) : new StatusHealSuckDown(coin, value, remain); break;
			case status.Confusion:
				s = isMonster ? new MonsterStatusConfusion(coin, remain) : new StatusConfusion(coin, remain); break;
			case status.heartControl:
				s = isMonster ? new MonsterStatusheartControl(coin, remain) : new StatusheartControl(coin, remain); break;
			case status.CriUp:
				s = new StatusCriUp(coin, value, remain); break;
			case status.AttackTypeDamageDown:
				s = new StatusAttackTypeDamageDown(coin, (Coins.AttackType)(int)value2, value, remain); break;
			case status.RaceDamageDown:
				s = new StatusRaceDamageDown(coin, (Coins.Race)(int)value2, value, remain); break;
			case status.FlowerPowder:
				s = new StatusFlowerPowder(coin, value, remain); break;
			case status.Bug:
				s = new StatusBug(coin, remain); break;
			default:
				// AttackNoDamage, Taunt, SkipSkill: their owner's code checks for them by id.
				s = new CoinsStatus(coin, id, remain);
				break;
		}
		s.value2 = value2;
		if (s.element == Nature.Element.NO)
			s.element = element;
		return s;
	}
}
