using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The status members of Coins (add, remove, check and count down statuses), block and critical
/// rolls, the damage rules of the three attack types, the buffed stat values shared by heroes and
/// monsters, and knock-back.
/// </summary>
public abstract partial class Coins : BattleObject
{
	/// <summary>Block chance of a unit with no block modifier.</summary>
	public const float BASE_BLOCK_CHANCE = 0.1f;
	/// <summary>Critical damage multiplier of a unit with no critical damage bonus.</summary>
	public const float BASE_CRITICAL_DAMAGE = 1.5f;

	#region Status

	/// <summary>
	/// Adds a status of the given id for remain rounds, with its default strength.
	/// </summary>
	public virtual void AddStatus(Coins Adder, CoinsStatus.status statuID, int remain = 3)
	{
		float value = defaultStatusValue(Adder, statuID, 0f);
		CoinsStatus s = CoinsStatus.Create(this, statuID, remain, value, 0f, Adder != null ? Adder.element : Nature.Element.NO);
		s.adder = Adder;
		InstallStatus(s);
	}

	/// <summary>
	/// Adds a status described by a skill entry: rounds from its remain, strength from its param
	/// (a fraction), the element from the entry (or the given one when the entry has none).
	/// </summary>
	public virtual void AddStatus(Coins Adder, CoinsStatus.status statuID, SuperSkillStatus superSkillStatus, Nature.Element element = Nature.Element.NO, bool ignoreEffect = false)
	{
		if (superSkillStatus == null)
		{
			AddStatus(Adder, statuID);
			return;
		}
		Nature.Element statusElement = superSkillStatus.element != Nature.Element.NO ? superSkillStatus.element : element;
		float value = defaultStatusValue(Adder, statuID, superSkillStatus.param);
		CoinsStatus s = CoinsStatus.Create(this, statuID, superSkillStatus.remain, value, superSkillStatus.param2, statusElement);
		s.adder = Adder;
		InstallStatus(s, !ignoreEffect);
	}

	/// <summary>
	/// Rebuilds a saved status (load). index -1 appends it, any other index puts it at that place
	/// of the list.
	/// </summary>
	public virtual void AddStatus(CoinsStatusData data, int index = -1)
	{
		if (data == null)
			return;
		if (mStatusList == null)
			mStatusList = new List<CoinsStatus>();
		CoinsStatus s = CoinsStatus.Create(this, data.mStatus, data.remain, data.value, data.value2, (Nature.Element)data.element);
		s.load(data);
		if (index < 0 || index >= mStatusList.Count)
			mStatusList.Add(s);
		else
			mStatusList.Insert(index, s);
		s.Install(this);
	}

	/// <summary>
	/// Strength of a status when the adder gives none: poison hurts by a share of the adder's
	/// attack, buffs and cuts use a half.
	/// </summary>
	protected float defaultStatusValue(Coins Adder, CoinsStatus.status statuID, float param)
	{
		switch (statuID)
		{
			case CoinsStatus.status.Posion:
				{
					float atk = Adder != null ? (float)Adder.attack : (float)attack;
					return atk * (param > 0 ? param : 1f);
				}
			case CoinsStatus.status.Bleeding:
				return param > 0 ? param * 100f : 2f;
			case CoinsStatus.status.Marking:
				return param;
		}
		return param > 0 ? param : 0.5f;
	}

	/// <summary>
	/// Puts a status on this unit. A status of the same id already there is stacked (its rounds
	/// and strength renewed) instead of doubled; AtkUp and AtkDown (DefUp and DefDown) cancel each
	/// other.
	/// </summary>
	public void InstallStatus(CoinsStatus newStatus, bool showEffect = true)
	{
		// A bare CoinsStatus without an id carries nothing.
		if (newStatus == null || newStatus.theStatus == CoinsStatus.status.no)
			return;
		if (mStatusList == null)
			mStatusList = new List<CoinsStatus>();
		if (isDie() && newStatus.theStatus != CoinsStatus.status.AttackNoDamage)
			return;

		CoinsStatus.status opposite = oppositeStatus(newStatus.theStatus);
		if (opposite != CoinsStatus.status.no)
			RemoveStatus(opposite);

		CoinsStatus existing = getStatus(newStatus.theStatus);
		if (existing != null && newStatus.GetType() == existing.GetType())
		{
			existing.Stack(newStatus);
		}
		else
		{
			if (existing != null)
				RemoveStatus(existing);
			mStatusList.Add(newStatus);
			newStatus.Install(this);
		}

		if (showEffect)
			showStatusIcon(newStatus.theStatus);
		if (HpBar != null)
			HpBar.UpdateCoinStatus(mStatusList);
	}

	static CoinsStatus.status oppositeStatus(CoinsStatus.status s)
	{
		switch (s)
		{
			case CoinsStatus.status.AtkUp: return CoinsStatus.status.AtkDown;
			case CoinsStatus.status.AtkDown: return CoinsStatus.status.AtkUp;
			case CoinsStatus.status.DefUp: return CoinsStatus.status.DefDown;
			case CoinsStatus.status.DefDown: return CoinsStatus.status.DefUp;
		}
		return CoinsStatus.status.no;
	}

	/// <summary>
	/// Removes every status of the given id.
	/// </summary>
	public void RemoveStatus(CoinsStatus.status statusID)
	{
		if (mStatusList == null)
			return;
		for (int i = mStatusList.Count - 1; i >= 0; i--)
		{
			if (i < mStatusList.Count && mStatusList[i].theStatus == statusID)
				RemoveStatus(mStatusList[i]);
		}
	}

	public void RemoveStatus(CoinsStatus coinsStatus)
	{
		if (mStatusList == null || coinsStatus == null)
			return;
		if (mStatusList.Remove(coinsStatus))
			coinsStatus.Uninstall();
	}

	/// <summary>
	/// Whether a status of the id is on this unit and still has rounds left.
	/// </summary>
	public bool CheckStatus(CoinsStatus.status statusID)
	{
		if (mStatusList == null)
			return false;
		for (int i = 0; i < mStatusList.Count; i++)
		{
			if (mStatusList[i].theStatus == statusID && (mStatusList[i].remain > 0 || mStatusList[i].theStatus == CoinsStatus.status.Marking))
				return true;
		}
		return false;
	}

	/// <summary>
	/// Whether the list holds a status of the id at all.
	/// </summary>
	public ObscuredBool CheckContainStatus(CoinsStatus.status statusID)
	{
		return getStatus(statusID) != null;
	}

	public CoinsStatus getStatus(CoinsStatus.status statusID)
	{
		if (mStatusList == null)
			return null;
		for (int i = 0; i < mStatusList.Count; i++)
		{
			if (mStatusList[i].theStatus == statusID)
				return mStatusList[i];
		}
		return null;
	}

	/// <summary>
	/// Whether a status forbids this unit to act this round (stunned, frozen).
	/// </summary>
	public bool isActionBlockedByStatus()
	{
		if (mStatusList == null)
			return false;
		for (int i = 0; i < mStatusList.Count; i++)
		{
			if (mStatusList[i].blockAction)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Sums the factor statuses again: attack, defence and critical factors start at 1 and move
	/// by each AtkUp/AtkDown (DefUp/DefDown, CriUp) value; a heal cut sets statusHealSuckDown to
	/// the share of a heal that is left (0 means no cut).
	/// </summary>
	public void RecalculateStatusFactors()
	{
		float atk = 1f, def = 1f, cri = 1f, heal = 1f;
		bool healCut = false;
		if (mStatusList != null)
		{
			foreach (CoinsStatus s in mStatusList)
			{
				switch (s.theStatus)
				{
					case CoinsStatus.status.AtkUp: atk += s.value; break;
					case CoinsStatus.status.AtkDown: atk -= s.value; break;
					case CoinsStatus.status.DefUp: def += s.value; break;
					case CoinsStatus.status.DefDown: def -= s.value; break;
					case CoinsStatus.status.CriUp: cri += s.value; break;
					case CoinsStatus.status.HealSuckDown: heal -= s.value; healCut = true; break;
				}
			}
		}
		statusAttackFactor = Mathf.Max(0.1f, atk);
		statusDefenceFactor = Mathf.Max(0.1f, def);
		statusCriFactor = Mathf.Max(0f, cri);
		statusHealSuckDown = healCut ? Mathf.Max(0.01f, heal) : 0f;
	}

	/// <summary>
	/// Every status gets a say on a hit this unit receives (mark, attack type and race cuts).
	/// </summary>
	protected override ObscuredFloat BeforeAttacked(Coins from, ObscuredFloat attackPoint, bool isSuperSkill = false, Nature.Element element = Nature.Element.FLAME)
	{
		float point = attackPoint;
		if (mStatusList != null)
		{
			CoinsStatus[] copy = mStatusList.ToArray();
			for (int i = 0; i < copy.Length; i++)
				point = copy[i].OnBeforeAttacked(from, point, element);
		}
		return point;
	}

	/// <summary>
	/// Every damage-reduction slot (one per element, 6 for all elements) goes back to 0.
	/// </summary>
	public void ResetReduce()
	{
		if (damageReduce == null)
			damageReduce = new List<float>(7);
		damageReduce.Clear();
		for (int i = 0; i < 7; i++)
			damageReduce.Add(0f);
		if (mRoundPassiveBuffDamageReduce == null)
			mRoundPassiveBuffDamageReduce = new List<ObscuredFloat>();
	}

	#endregion

	#region Block & critical

	/// <summary>
	/// A block halves a hit: BASE_BLOCK_CHANCE, lowered by deBlock buffs (blocknum).
	/// </summary>
	public bool isBlock()
	{
		float chance = BASE_BLOCK_CHANCE - (float)blocknum;
		if (chance <= 0f)
			return false;
		return mBattleScene != null && mBattleScene.getRandomValue() < chance;
	}

	/// <summary>
	/// Critical chance is kept in percent: a roll under it is a critical hit. Range attackers add
	/// the bonus of a far target (rangeCritical).
	/// </summary>
	public bool isCriticalHit(Coins source)
	{
		if (source == null)
			return false;
		float chance = (float)source.criticalChance + source.rangeCritical * 100f;
		if (chance <= 0f)
			return false;
		return mBattleScene.getRandomValue() * 100f < chance;
	}

	public float CriticalHit(float damage)
	{
		float factor = (float)criticalDamage;
		if (factor < 1f)
			factor = BASE_CRITICAL_DAMAGE;
		return damage * factor;
	}

	#endregion

	#region Attack types

	/// <summary>
	/// Melee: the deeper the target stands in the range, the harder the hit (+10% per step of
	/// sweet distance).
	/// </summary>
	public float CaluateMeleeDamage(BattleObject target, Coins source, float damage)
	{
		int sweet = Ranger.CheckInSweetDistance(source, target);
		if (sweet > 1)
			damage *= 1f + 0.1f * (sweet - 1);
		return damage;
	}

	/// <summary>
	/// Range: a far target takes more (up to +20% at the edge of the range) and raises the
	/// critical chance of the hit by the same share (rangeCritical).
	/// </summary>
	public float CaluateRangeDamage(BattleObject target, Coins source, float damage)
	{
		float radius = (float)source.rangeFactor / 2f;
		if (radius <= 0f)
			return damage;
		float distance = Ranger.Distance2D(source.transform.position, target.transform.position);
		float share = Mathf.Clamp01(distance / radius);
		source.rangeCritical = 0.2f * share;
		return damage * (1f + 0.2f * share);
	}

	/// <summary>
	/// Mage: the spell is shared by everyone it hits, 10% less for each target after the first,
	/// never below half.
	/// </summary>
	public float CaluateMageDamage(BattleObject target, Coins source, float damage, int enemyCount)
	{
		if (enemyCount > 1)
			damage *= Mathf.Max(0.5f, 1f - 0.1f * (enemyCount - 1));
		return damage;
	}

	#endregion

	#region Buffed stats

	protected float hiddenValue(int kind)
	{
		float total = 0f;
		if (hiddenCoinValueList == null)
			return total;
		foreach (HiddenCoinValue h in hiddenCoinValueList)
		{
			if (!h.installed)
				continue;
			switch (kind)
			{
				case 0: total += h.atk; break;
				case 1: total += h.def; break;
				case 2: total += h.rcv; break;
				case 3: total += h.hp; break;
			}
		}
		return total;
	}

	protected float buffedMaxHP()
	{
		float hp = ((float)mMaxHP + (float)mEquipHp + (float)mPassiveBuffHP + hiddenValue(3)) * (float)mPassiveBuffHPPercent * (float)mLinkBuffHP * inStatusValueUp_hpp();
		return Mathf.Max(1f, hp);
	}

	protected float buffedAttack()
	{
		float atk = (float)mAtk + (float)mEquipAtk + (float)mPassiveBuffAtk + (float)mPropsBuffAtk + (float)mMagicCircleBuffAtk + (float)mRealNumAtk + hiddenValue(0);
		atk *= (float)mPassiveBuffAtkPercent * (float)mRoundPassiveBuffAtk * (float)mLinkBuffAtk * (float)mPropsBuffAtkp * (float)mFPAtk * (float)mAfterKilledBuffAtk;
		atk *= (float)statusAttackFactor * (float)HpAtkEffect() * inStatusValueUp_atkp();
		return Mathf.Max(0f, atk);
	}

	protected float buffedDefence()
	{
		float def = (float)mDef + (float)mEquipDef + (float)mPassiveBuffDef + (float)mPropsBuffDef + (float)mRealNumDef + hiddenValue(1);
		def *= (float)mPassiveBuffDefPercent * (float)mRoundPassiveBuffDef * (float)mLinkBuffDef * (float)mPropsBuffDefp * (float)mFPDef * (float)mAfterKilledBuffDef;
		def *= (float)statusDefenceFactor * (float)HpDefEffect() * inStatusValueUp_defp();
		return Mathf.Max(1f, def);
	}

	protected float buffedRecover()
	{
		float rcv = (float)mRec + (float)mEquipRcv + (float)mPassiveBuffRec + (float)mPropsBuffRcv + (float)mRealNumRec + hiddenValue(2);
		rcv *= (float)mPassiveBuffRecPercent * (float)mRoundPassiveBuffRec * (float)mLinkBuffRec * (float)mPropsBuffRcvp * (float)mFPRec * (float)mAfterKilledBuffRcv;
		rcv *= inStatusValueUp_rcvp();
		return Mathf.Max(0f, rcv);
	}

	protected float buffedRange()
	{
		float range = ((float)mRangeFactor + (float)mPassiveBuffRange + (float)mMagicCircleBuffRange);
		range *= (float)mPassiveBuffRangePercent * (float)mRoundPassiveBuffRange * (float)mLinkBuffRange * (float)mPropsBuffRange1p * inStatusValueUp_rangep();
		return Mathf.Max(0f, range);
	}

	protected float buffedRange2()
	{
		float range = ((float)mRangeFactor2 + (float)mPassiveBuffRange2 + (float)mMagicCircleBuffRange2);
		range *= (float)mPassiveBuffRange2Percent * (float)mRoundPassiveBuffRange2 * (float)mLinkBuffRange2 * (float)mPropsBuffRange2p * inStatusValueUp_rangep();
		return Mathf.Max(0f, range);
	}

	/// <summary>Critical chance in percent.</summary>
	protected float buffedCriticalChance()
	{
		float cri = (float)mCriticalChance + (float)mEquipCriticalChance + (float)mPassiveBuffCriticalChance + (float)mPropsBuffCri + ((float)mRoundPassiveBuffCriticalChance - 1f);
		cri *= (float)mPassiveBuffCriticalChancePercent * (float)mLinkBuffCriticalChance * (float)mPropsBuffCrip * (float)statusCriFactor;
		cri += (inStatusValueUp_cri() - 1f) * 100f;
		return Mathf.Max(0f, cri);
	}

	protected float buffedCriticalDamage()
	{
		float cd = BASE_CRITICAL_DAMAGE + (float)mCriticalDamage + (float)mPassiveBuffCriticalDamage + (float)mPropsBuffCriDamage + ((float)mRoundPassiveBuffCriticalDamage - 1f) + (inStatusValueUp_criDamage() - 1f);
		cd *= (float)mPassiveBuffCriticalDamagePercent * (float)mLinkBuffCriticalDamage * (float)mPropsBuffCriDamagep;
		return Mathf.Max(1f, cd);
	}

	/// <summary>
	/// Every per-unit multiplier at its neutral value (used when a unit is set up).
	/// </summary>
	protected void ResetAllBuffs()
	{
		ResetPassiveBuff();
		ResetAfterKilledBuff();
		mRoundPassiveBuffDamageReduce = new List<ObscuredFloat>();
		resetRoundPassiveBuff();
		mLinkBuffHP = 1; mLinkBuffAtk = 1; mLinkBuffDef = 1; mLinkBuffRec = 1;
		mLinkBuffRange = 1; mLinkBuffRange2 = 1; mLinkBuffCriticalChance = 1; mLinkBuffCriticalDamage = 1;
		mLinkDamageReduce = 0; mLinkAttackBounce = 0; mLinkStatus = false; mLinkDamageDown = 0f;
		statusAttackFactor = 1f; statusDefenceFactor = 1f; statusCriFactor = 1f; statusHealSuckDown = 0f;
		if (hiddenCoinValueList == null)
			hiddenCoinValueList = new List<HiddenCoinValue>();
	}

	#endregion

	#region Range display & targets

	/// <summary>
	/// Redraws the range circles after a range change.
	/// </summary>
	public void UpdateDisplayRange()
	{
		if (displayController != null)
			displayController.SetRange((float)rangeFactor, (float)rangeFactor2);
	}

	public List<BattleObject> GetHeroInBattleObject()
	{
		List<BattleObject> list = new List<BattleObject>();
		if (mBattleScene == null)
			return list;
		foreach (Heros hero in mBattleScene.heroesList)
		{
			if (hero != null && hero.gameObject.activeSelf && hero.surival)
				list.Add(hero);
		}
		return list;
	}

	public List<BattleObject> GetMonsterInBattleObject()
	{
		List<BattleObject> list = new List<BattleObject>();
		if (mBattleScene == null)
			return list;
		foreach (Monster monster in mBattleScene.monstersList)
		{
			if (monster != null && monster.gameObject.activeSelf && monster.surival)
				list.Add(monster);
		}
		return list;
	}

	/// <summary>
	/// The living units of the list inside this unit's attack range.
	/// </summary>
	protected List<BattleObject> getInRange(List<BattleObject> candidates)
	{
		List<BattleObject> list = new List<BattleObject>();
		foreach (BattleObject o in candidates)
		{
			if (o != null && o != this && o.gameObject.activeSelf && o.surival && Ranger.CheckInRange(this, o))
				list.Add(o);
		}
		return list;
	}

	/// <summary>
	/// Radius of a super skill range size: small 2, middle 3.5, large 5 units.
	/// </summary>
	public static float GetSuperSkillRangeRadius(SuperSkillRange rangeSize)
	{
		return 2f + 1.5f * (int)rangeSize;
	}

	#endregion

	/// <summary>
	/// Pushes this unit along direction with the given power (a pull when direction points to the
	/// puller). A stopped unit does not move.
	/// </summary>
	public void KnockedBack(Vector3 direction, float power)
	{
		if (isDie() || mRigiBody == null)
			return;
		if ((bool)CheckContainStatus(CoinsStatus.status.Stopped) || (bool)CheckContainStatus(CoinsStatus.status.Stopped_Dark) || (bool)CheckContainStatus(CoinsStatus.status.Stopped_Light))
			return;
		if (power <= 0f)
			return;
		mRigiBody.velocity = new Vector2(direction.x, direction.y).normalized * power;
		KnockBacked();
	}

	/// <summary>
	/// Round bookkeeping of the hidden values: one round passes on each, a used-up value is
	/// taken off the list.
	/// </summary>
	protected void UpdateHiddenCoinValues()
	{
		if (hiddenCoinValueList == null)
			return;
		for (int i = hiddenCoinValueList.Count - 1; i >= 0; i--)
		{
			if (hiddenCoinValueList[i].passRound())
				hiddenCoinValueList.RemoveAt(i);
		}
	}
}
