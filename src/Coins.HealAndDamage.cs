/*
 * Runs a unit's per-round upkeep and its main damage calculation: the lava check, healing, flat
 * attack buffs, status and passive hooks at the start and end of a round, combo gain, and
 * ReportDoDamageOn. Healing goes through ApplyHeal, which scales the amount, lets hero passives
 * turn overflow healing into a stored bonus-damage value, truncates it, and passes it through
 * every status's OnBeforeHeal before calling Heal. ReportDoDamageOn reads that stored value
 * (aaHealExtraDamageValue) when the same passive is present. ReportDoDamageOn builds a hit in
 * stages: dodge and miss checks that may return 0 early, a base value from attack squared over
 * defence, attack-type formulas, an additive passive multiplier held in
 * TotalPassiveSkillDuffDamge, a cap, crit, element, status and block adjustments, and finally
 * target.Attacked. TotalPassiveSkillDuffDamge is reset to 1 at the start and end of each call.
 */
using UnityEngine;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;
public abstract partial class Coins : BattleObject
{
    // return whether should continue.
    public virtual bool RoundEndCheckInLava()
    {
        // A unit in a MoveSceneController scene gets no tile lookup and is treated as not standing
        // on lava.
        if (mBattleScene is MoveSceneController)
            return false;

        // The tile is looked up at the unit's current world position through the
        // TempSceneController singleton's tile map, so the unit must already be at its
        // end-of-round position when this runs.
        int tileId = TempSceneController.GetInstance().mTileMap.GetTileIdAtPositionForSmartCity(transform.position);
        tk2dRuntime.TileMap.TileInfo tileInfo = TempSceneController.GetInstance().mTileMap.GetTileInfoForTileId(tileId);
        // If no tile info comes back, no damage is dealt, the burning effect is left as it is, and
        // false is returned.
        if (tileInfo != null)
        {
            if (tileInfo.type == Stage.TileType.LAVA)
            {
                // Only heroes add to the land-on-lava battle statistic, but every unit on lava
                // takes LavaDamage.
                if (this is Heros)
                    StatisticController.GetInstance().AddToBattleStat(BattleStatName.Land_On_Lava, 1);

                LavaDamage(Stage.LavaDamage);
                AttackEffectController.getInstance().playLavaEffect(transform.position);
                // The burning effect is created once and kept in burningEffect, and later lava
                // rounds only reactivate it. Example of the scale: a cSize of 2 gives 2 * 0.2 +
                // 0.6 = 1.0, and a cSize of 0 gives 0.6.
                if (burningEffect == null)
                {
                    Transform burningTransform = SceneResources.GetInstance().GetBurningEffect();
                    burningTransform.name = "Status_Burning";
                    float size = (int)cSize * 0.2f + 0.6f;
                    burningTransform.transform.parent = this.transform;
                    // The effect is parented to the unit so it follows it, and it sits one unit
                    // lower on z than the unit itself.
                    burningTransform.transform.localPosition = new Vector3(0, 0, -1);
                    burningTransform.transform.localScale = new Vector3(size, size, 1);
                    burningEffect = burningTransform.gameObject;
                }
                else
                {
                    burningEffect.SetActive(true);
                }
                return true;

            }
            else
            {
                // Leaving lava hides the cached effect instead of destroying it, so the next lava
                // round can reuse it.
                if (burningEffect != null) burningEffect.SetActive(false);
            }
        }
        return false;
    }

    /// <summary>
    /// 吸收目标兵的HP。
    /// </summary>
    public void suckHp(Coins target, float hp)
    {
        // With a null target nothing happens. This method only hands the HP value to the effect
        // controller and does not change any HP itself.
        if (target != null)
        {
            AttackEffectController.getInstance().playSuckHpEffect(target, this, hp);
        }
    }


    /// <summary>
    /// 恢复最大血量。
    /// </summary>
    public virtual void ApplyHealFullHp(bool withSoundEffect = true)
    {
        // A full heal still goes through ApplyHeal, so heal-reducing statuses and the OnBeforeHeal
        // hooks can leave the unit below maxHP.
        ApplyHeal(maxHP, withSoundEffect);
    }

    /// <summary>
    /// 恢复HP。
    /// </summary>
    public virtual void ApplyHeal(float healingValue, bool withSoundEffect = true)
    {
        // statusHealSuckDown acts as a multiplier, and 0 means no reduction rather than a blocked
        // heal. For example, 0.5 turns a 100 heal into 50.
        if (statusHealSuckDown != 0)
        {
            healingValue *= statusHealSuckDown;
        }

        if (battleObjectType == BattleObjectType.HERO)
        {
            // For each hero passive with aaHealExtraFixDamage, healing beyond the missing HP is
            // turned into stored damage. Example: maxHP 1000, mHP 900 and a heal of 250 give a
            // shortage of 100 and an overflow of 150, and a percent of 0.4 stores 60. This uses
            // the value after statusHealSuckDown but before truncation and BeforeHeal.
            foreach (var skill in passiveList)
            {
                var param = (Dictionary<string, object>)skill.param;
                if (param.ContainsKey("aaHealExtraFixDamage"))
                {
                    var aaHealExtraFixDamageParam = (Dictionary<string, object>)param["aaHealExtraFixDamage"];
                    var percent = Parser.JsonParse<float>(aaHealExtraFixDamageParam["percent"]);
                    var shortage = maxHP - mHP;
                    if (healingValue > shortage)
                    {
                        aaHealExtraDamageValue = (healingValue - shortage) * percent;
                    }
                    else
                    {
                        aaHealExtraDamageValue = 0f;
                    }
                    // The normal attack runs as a coroutine, so it proceeds after this method
                    // returns. Each matching passive overwrites aaHealExtraDamageValue and starts
                    // one more attack, and ReportDoDamageOn deals that stored value in place of
                    // normal damage.
                    StartCoroutine((this as Heros).tempAttackAnimator.PlayNormalAttack(this, (this as Heros).getTargetInRange()));
                }
            }
        }

        // Truncates toward zero, so 99.9 becomes 99 before the status hooks see it.
        healingValue = (int)healingValue;
        healingValue = BeforeHeal(healingValue);
        // When the status hooks reduce the heal to exactly 0, neither the heal nor its effect is
        // played. No further rounding is applied to the value BeforeHeal returns.
        if (healingValue == 0)
        {
            return;
        }
        Heal(healingValue);
        AttackEffectController.getInstance().playHealEffect(transform.position);
    }



    /// <summary>
    /// 攻击力BUFF
    /// </summary>
    public virtual void ApplyAtk(float AtkBuffValue, bool withSoundEffect = true)
    {
        // Attack buffs add up: each call increases mPropsBuffAtk further.
        mPropsBuffAtk += AtkBuffValue;
        AttackEffectController.getInstance().playInAtkCircleEffect(transform.position);
    }
    
    /// <summary>
    /// 在收到恢复时的恢复量缩减（回复量变少）处理。
    /// </summary>
    protected virtual ObscuredFloat BeforeHeal(float healingValue)
    {
        // Statuses are chained in list order, and each one receives the previous status's output.
        // The result is returned as the anti-cheat ObscuredFloat and converts back to float in
        // ApplyHeal.
        float val = healingValue;
        for (int i = 0; i < mStatusList.Count; i++)
        {
            val = mStatusList[i].OnBeforeHeal(val);
        }
        return val;
    }

    /// <summary>
    /// 处理回合开始前各种状态问题。
    /// </summary>
    public virtual void StartSelfRound()
    {
        // Dead or inactive units skip all start-of-round processing, including the hero
        // noAttackBuff pass below.
        if (!surival || !gameObject.activeSelf)
        {
            return;
        }
        // The loop runs over a copy so that OnStartAction can add or remove statuses in statusList
        // without breaking the enumeration, which a List does not allow during foreach.
        List<CoinsStatus> copyStatusList = new List<CoinsStatus>();
        copyStatusList.AddRange(statusList);
        foreach (CoinsStatus statusItem in copyStatusList)
        {
            statusItem.OnStartAction();
        }

        // When any hero starts its round, every active hero with buffnextround set is checked, not
        // only this one. The flag is cleared only when checkCanApplyPassive allows the
        // noAttackBuff, so a refused buff is tried again on a later round.
        if (this is Heros)
        {
            foreach (Heros hero in mBattleScene.getActiveHeroList())
            {
                if (hero.buffnextround == true)
                {
                    foreach (PassiveSkills passiveSkillservantPassiveItem in hero.passiveList)
                    {
                        var servantPassiveParam = (Dictionary<string, object>)passiveSkillservantPassiveItem.param;
                        if (servantPassiveParam.ContainsKey("noAttackBuff"))
                        {
                            var noAttackBuff = (Dictionary<string, object>)servantPassiveParam["noAttackBuff"];
                            if (checkCanApplyPassive(hero, noAttackBuff))
                            {
                                hero.passiveBuff(noAttackBuff, 1);
                                hero.buffnextround = false;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 回合结束后各种状态处理。
    /// </summary>
    public virtual void EndSelfRound()
    {
        foreach (var skill in passiveList)
        {
            var param = (Dictionary<string, object>)skill.param;
            if (param.ContainsKey("atkMeStatus"))
            {
                var atkMeStatus = (Dictionary<string, object>)param["atkMeStatus"];
                // Missing keys default to 0. factor is a percent: 30 becomes a 0.3 probability,
                // and a roll of 0.25 then adds the status.
                var factor = Parser.JsonParse<float>(atkMeStatus.ContainsKey("factor") ? atkMeStatus["factor"] : 0);
                var st1 = (CoinsStatus.status)Parser.JsonParse<int>(atkMeStatus.ContainsKey("param1") ? atkMeStatus["param1"] : 0);

                //状态类型固定为super skill
                var st2 = (SuperSkillStatusType)Parser.JsonParse<int>(atkMeStatus.ContainsKey("param2") ? atkMeStatus["param2"] : 0);
                var lastRounds = (int)Parser.JsonParse<int>(atkMeStatus.ContainsKey("param3") ? atkMeStatus["param3"] : 0);
                // param4 is a percent too, and it is divided by 100 before it goes into the
                // SuperSkillStatus.
                var st3 = Parser.JsonParse<float>(atkMeStatus.ContainsKey("param4") ? atkMeStatus["param4"] : 0);

                var skillProb = factor / 100f;
                var roll = mBattleScene.getRandomValue();

                // 发动被动技能
                {
                    var addStatus = roll <= skillProb;
                    if (addStatus)
                    {
                        // The status is put on this unit, with this unit as its source and no
                        // element.
                        AddStatus(this, st1, new SuperSkillStatus(st2, lastRounds, st3 / 100f, Nature.Element.NO), Nature.Element.NO);
                    }
                }

            }

            // findLowHpHeroHeal heals the healPeople active heroes that have the lowest current
            // HP. The count is clamped to the number of active heroes.
            if (param.ContainsKey("findLowHpHeroHeal"))
            {
                var heroHealByHp = (Dictionary<string, object>)param["findLowHpHeroHeal"];
                var healPerByHp = Parser.JsonParse<float>(heroHealByHp.ContainsKey("healPerByHp") ? heroHealByHp["healPerByHp"] : 0);
                var healPeople = Parser.JsonParse<int>(heroHealByHp.ContainsKey("healPeople") ? heroHealByHp["healPeople"] : 0);
                var heroList = TempSceneController.GetInstance().getActiveHeroList();
                var heroCount = heroList.Count;
         
                if (healPeople > heroCount)
                {
                    healPeople = heroCount;
                }
                // The heroes' current HP values are copied into an array and sorted ascending by
                // selection sort. For example, [500, 200, 800] becomes [200, 500, 800], so the
                // first healPeople entries are the lowest HP values.
                var healHeroArray = new float[heroCount];
                var healed = new bool[heroCount];
                for (var i = 0; i < healHeroArray.Length; i++) 
                    healHeroArray[i] = heroList[i].mHP;

                for (int i = 0; i < healHeroArray.Length - 1; i++)
                {
                    int k = i;
                    for (int j = i + 1; j < healHeroArray.Length; j++)
                        if (healHeroArray[k] > healHeroArray[j]) k = j;
                    if (k != i)
                    {
                        float temp = healHeroArray[k];
                        healHeroArray[k] = healHeroArray[i];
                        healHeroArray[i] = temp;
                    }
                }
                
                // Heroes are matched back by equal HP. Each hero is healed at most once, so when
                // several heroes share an HP value the first unhealed one in list order is chosen.
                for (int j = 0; j < healPeople; j++)
                {
                    for (int n = 0; n < healHeroArray.Length; n++)
                    {
                        if (healHeroArray[j] == heroList[n].mHP)
                        {
                            if (!healed[n])
                            {
                                healed[n] = true;
                                // The heal amount is the sum of both units' recover times
                                // healPerByHp percent. Example: 40 + 60 with healPerByHp 50 gives
                                // 50. Heal is called directly, so ApplyHeal's reductions,
                                // truncation and status hooks do not apply.
                                var healHp = ((heroList[n] as Coins).recover + this.recover) * (healPerByHp / 100f);
                                attackEffectController.PlayEffect("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Circle/SkillLightAssign_Recovery", 1.5f, heroList[n].transform);
                                heroList[n].Heal(healHp);
                                break;
                            }
                        }
                    }
                }
                


            }
        }

        // End-of-round status hooks run after the passive effects above, over a copy so they can
        // change statusList while it is being enumerated.
        List<CoinsStatus> copyStatusList = new List<CoinsStatus>();
        copyStatusList.AddRange(statusList);
        foreach (CoinsStatus statusItem in copyStatusList)
        {
            statusItem.OnEndSelfRound();
        }

        // The passive objects' own end-of-round hooks run last, after the statuses.
        for (int i = 0; i < mPassiveList.Count; i++)
        {
            mPassiveList[i].OnEndSelfRound();
        }
        
        // amAddStatus is cleared at the end of every round, after all hooks have run.
        amAddStatus = false;
    }
    
    /// <summary>
    /// 增加Combo值。
    /// </summary>
    public void applyCombo(int combo, BattleObject target = null)
    {
        // When the scene is not counting combos, neither the target's roundComboCount nor the
        // scene's combo changes.
        if (!mBattleScene.countCombo)
        {
            return;
        }

        if (target != null)
        {
            // A null target adds only to the scene-wide combo, and no per-target count is kept.
            target.roundComboCount += combo;
        }
        mBattleScene.gainCombo(combo, target);
    }

	/// <summary>
	/// This is an override point for the attack value used in ReportDoDamageOn. The base version
	/// returns the source's attack.
	/// </summary>
	protected virtual float getAtk(Coins source){
		return (float)source.attack;
	}

    /// <summary>
    /// 核心攻击计算点，非物理性技能
    /// </summary>
    public virtual int ReportDoDamageOn(BattleObject target, Coins source, int isDoubleHit, bool isDoubleHitFirstHit, bool checkHyperAttackSkill = false, bool isFirst = false)
    {
        // The early returns below skip the reset at the end of this method, so this reset is what
        // makes every call start from a multiplier of 1. Passive bonuses are added to it, and 0.2
        // means +20%.
        TotalPassiveSkillDuffDamge = 1f;
        // The randomAtkbuffPer bonus is added to this unit's mRoundPassiveBuffAtk on every call
        // while weinrandatk is set, so it piles up across hits.
        if (source is Heros && (source as Heros).weinrandatk)
        {

            foreach (var servantPassiveItem in source.passiveList)
            {
                var param = (Dictionary<string, object>)servantPassiveItem.param;
                if (param.ContainsKey("randomAtkbuffPer"))
                {
                    var randomAtkBuffPer = (Dictionary<string, object>)param["randomAtkbuffPer"];
                    var number = Parser.JsonParse<float>(randomAtkBuffPer.ContainsKey("atk") ? randomAtkBuffPer["atk"] : 0);
                    mRoundPassiveBuffAtk += number;
                }
            }
        }

        foreach (PassiveSkills passiveItem in passiveList)
        {
            var param = (Dictionary<string, object>)passiveItem.param;
            // The percent is compared directly with the random value, so it is a fraction. A dodge
            // returns 0 before any combo is counted.
            if (param.ContainsKey("ISMEmissAttacked"))//几率闪避
            {
                var emissPer = (Dictionary<string, object>)param["ISMEmissAttacked"];
                float percent = Parser.JsonParse<float>(emissPer.ContainsKey("percent") ? emissPer["percent"] : 0);
                // 根据概率命中
                if (mBattleScene.getRandomValue() < percent)
                {
                    attackEffectController.playMissEffect(target.transform,0);
                    return 0;
                }
            }
        }

        // miss check
        if (target is Coins)
        {
            // A hit rate below 1 gives a miss chance of 1 minus that rate. For example, 0.85
            // misses 15% of the time.
            float hitPercent = mPassiveAttackHitPercent;
            // 根据概率命中
            if (hitPercent < 1f && mBattleScene.getRandomValue() < (1f - hitPercent))
            {
                attackEffectController.playMissEffect(target.transform,0);
                return 0;
            }

            // miss 被动技能
            if (target is Coins)
            {
                foreach (PassiveSkills passiveItem in (target as Coins).passiveList)
                {
                    var param = (Dictionary<string, object>)passiveItem.param;
                    // missAttacked on the target's passives lets the target dodge, and may also
                    // let it counter this unit.
                    if (param.ContainsKey("missAttacked"))
                    {
                        var missAttackedPer = (Dictionary<string, object>)param["missAttacked"];
                        float percent = Parser.JsonParse<float>(missAttackedPer.ContainsKey("percent") ? missAttackedPer["percent"] : 0);

                        if (checkCanApplyPassive((target as Coins), missAttackedPer) && mBattleScene.getRandomValue() < percent)
                        {
                            attackEffectController.playMissEffect(target.transform,0);
                            //miss发动反击
                            bool ignoreReturn = missAttackedPer.ContainsKey("ignoreReturn") ? Parser.JsonParse<bool>(missAttackedPer["ignoreReturn"]) : false;
                            // The counter runs only when ignoreReturn is true. returnP defaults to
                            // a chance of 1 and returnDmg to a factor of 0.
                            if (ignoreReturn)
                            {
                                var returnSkillProb = missAttackedPer.ContainsKey("returnP") ? Parser.JsonParse<float>(missAttackedPer["returnP"]) : 1f;
                                var returnSkillValue = missAttackedPer.ContainsKey("returnDmg") ? Parser.JsonParse<float>(missAttackedPer["returnDmg"]) : 0f;
                                var roll = mBattleScene.getRandomValue();
                                if (roll <= returnSkillProb)
                                {
                                    // Counter damage is a = target attack * returnDmg, then a² /
                                    // (5 * this unit's defence), capped at a. Example: attack 200
                                    // and returnDmg 0.5 give a = 100, and a defence of 50 gives
                                    // 10000 / 250 = 40. The result is adjusted for element and
                                    // then applied to this unit.
                                    float returnAtk = (target as Coins).attack * returnSkillValue;
                                    returnAtk = returnAtk * returnAtk / (defence * 5f);
                                    if (returnAtk > (target as Coins).attack * returnSkillValue)
                                    {
                                        returnAtk = (target as Coins).attack * returnSkillValue;
                                    }
                                    returnAtk = Nature.elementEffectDamage(target.element, element, returnAtk);
                                    Attacked(target.element, returnAtk, false, isBlock());
                                    attackEffectController.playMissReturn(transform,0.2f);
                                }
                            }
                            // A dodge returns 0 whether or not the counter fired.
                            return 0;
                        }
                    }
                }
            }

            // 根据机率提升自身攻击力
            foreach (PassiveSkills passiveItem in source.passiveList)
            {
                var param = (Dictionary<string, object>)passiveItem.param;
                if (param.ContainsKey("chanceAtkBuff"))
                {
                    var chanceAtkBuff = (Dictionary<string, object>)param["chanceAtkBuff"];
                    float Chance = Parser.JsonParse<float>(chanceAtkBuff.ContainsKey("Chance") ? chanceAtkBuff["Chance"] : 0);
                    float BuffATK = Parser.JsonParse<float>(chanceAtkBuff.ContainsKey("BuffATK") ? chanceAtkBuff["BuffATK"] : 0);

                    // The chanceAtkBuff entries are read from the source's passives, but the
                    // check, passiveBuff and the mRealNumAtk increase all use this unit. This
                    // happens only for Coins targets, and Chance is compared as a fraction.
                    if (checkCanApplyPassive(this, chanceAtkBuff) && mBattleScene.getRandomValue() <= Chance)
                    {
                        passiveBuff(chanceAtkBuff, 1);
                        mRealNumAtk += BuffATK;
                    }
                }
            }
        }

        // Hero attacks on anything other than PROPS count one combo and one hyper attack before
        // any damage is known, so a missed hit after this point would still count.
        if (source is Heros && target.battleObjectType != BattleObjectType.PROPS)
        {
            var hero = source as Heros;
            hero.applyCombo(1, target);
            hero.onAttackCount_hyper();

            // 添加回复技能对特定敌人的额外伤害。
            foreach (var skill in passiveList)
            {
                var param = (Dictionary<string, object>)skill.param;
                if (param.ContainsKey("aaHealExtraFixDamage"))
                {
                    // When aaHealExtraFixDamage is present, the value stored by ApplyHeal is dealt
                    // as it is, with no defence, crit or element applied, and it replaces the
                    // normal damage. The value is 0 if the last heal did not overflow.
                    target.Attacked(this, aaHealExtraDamageValue, false, false);
                    return 0;
                }
            }
        }

		// defApplied scales the target's defence. Mage attacks use 0.8, and each defIgnore
		// multiplies it by factor/100, so a mage with factor 50 ends at 0.4. The last matching
		// defIgnore decides boolblock.
		float defApplied = 1f;
        bool boolblock = false;
        //魔法系额外降低防御力
		if(source.attackType == AttackType.MAGE){
			defApplied *= 0.8f;
		}
        foreach (PassiveSkills passiveItem in passiveList)
        {
            var param = (Dictionary<string, object>)passiveItem.param;
            if (checkCanApplyPassive(this, param) && param.ContainsKey("defIgnore"))
            {
                var defIgnore = (Dictionary<string, object>)param["defIgnore"];
                float factor = Parser.JsonParse<float>(defIgnore.ContainsKey("factor") ? defIgnore["factor"] : 0);
                bool typeBlock = defIgnore.ContainsKey("boolblock") ? Parser.JsonParse<bool>(defIgnore["boolblock"]) : false;
				defApplied *= factor / 100f;

                boolblock = typeBlock;
            }
        }

        var atk = getAtk(source);
        atk = sourceAttackPassive(target, source, atk);
        // Base damage is atk² / (5 * effective defence), capped at this unit's attack. Example:
        // atk 300 and defence 100 give 90000 / 500 = 180. With defence 40 it would be 450, which
        // is capped to 300.
        float damage = atk * atk / (5f * (target.defence * defApplied));

        if (damage > attack)
        {
            damage = attack;
        }

        // Attack bonus for hero hyper hit, heavy hit and rush hit
        if (source is Heros)
        {
            Heros tempSource = source as Heros;
            damage = tempSource.attackDamage_link(damage);
        }
        if (source.attackType == AttackType.MELEE)
        {
            foreach (PassiveSkills passiveItem in passiveList)
            {
                var param = (Dictionary<string, object>)passiveItem.param;

                // atkBuffOnOneHitCount applies when isDoubleHit is not 2. Its missing param
                // defaults to 1, which adds a full +100%.
                if (isDoubleHit != 2 && param.ContainsKey("atkBuffOnOneHitCount"))
                {
                    var atkBuffOnOneHitCount = (Dictionary<string, object>)param["atkBuffOnOneHitCount"];
                    if (checkCanApplyPassive(this, atkBuffOnOneHitCount))
                    {
                        var value = Parser.JsonParse<float>(atkBuffOnOneHitCount.ContainsKey("param") ? atkBuffOnOneHitCount["param"] : 1);
                        TotalPassiveSkillDuffDamge += value;
                    }
                }
                // 1hit effect
                if (this is Heros)
                {
                    // atkBuffOnOneTarget applies when exactly one target is in range, or two
                    // during a double hit (isDoubleHit == 2).
                    if ((this as Heros).getTargetInRange().Count == 1 || (isDoubleHit == 2 && (this as Heros).getTargetInRange().Count == 2))
                    {
                        if (param.ContainsKey("atkBuffOnOneTarget"))
                        {
                            var atkBuffOnOneTarget = (Dictionary<string, object>)param["atkBuffOnOneTarget"];
                            if (checkCanApplyPassive(this, atkBuffOnOneTarget))
                            {
                                var value = Parser.JsonParse<float>(atkBuffOnOneTarget.ContainsKey("param") ? atkBuffOnOneTarget["param"] : 0);
                                TotalPassiveSkillDuffDamge += value;
                            }
                        }
                    }

                }
            }
            // The 1.3 first-hit bonus is applied after the melee formula.
            damage = CaluateMeleeDamage(target, source, damage);
            if (isFirst)
            {
                damage *= 1.3f;
            }  
        }
        else if (source.attackType == AttackType.RANGE)
        {
            // rangeCritical is cleared before each range calculation so a value from an earlier
            // hit does not carry over.
            rangeCritical = 0;
            damage = CaluateRangeDamage(target, source, damage);
        }
        else if (source.attackType == AttackType.MAGE)
        {
            damage = CaluateMageDamage(target, source, damage, numOfAttackEnemies);
        }
         //克制控制状态增伤BUFF
        foreach (PassiveSkills passiveItem in passiveList)
        {
            var param = (Dictionary<string, object>)passiveItem.param;
            // Each of up to three configured statuses present on the target adds its param / 100.
            // Example: param 20 and param2 10 with both statuses present adds 0.3. Missing status
            // keys default to status 0.
            if (param.ContainsKey("targetInStatusDamageUp"))
            {
                var targetInStatusDamageUp = (Dictionary<string, object>)param["targetInStatusDamageUp"];
                var st = (CoinsStatus.status)Parser.JsonParse<int>(targetInStatusDamageUp.ContainsKey("status") ? targetInStatusDamageUp["status"] : 0);
                var st2 = (CoinsStatus.status)Parser.JsonParse<int>(targetInStatusDamageUp.ContainsKey("status2") ? targetInStatusDamageUp["status2"] : 0);
                var st3 = (CoinsStatus.status)Parser.JsonParse<int>(targetInStatusDamageUp.ContainsKey("status3") ? targetInStatusDamageUp["status3"] : 0);
                if (target is Coins)
                {
                    var user = target as Coins;
                    if (user.CheckStatus(st))
                    {
                        var additionalDamageUp = Parser.JsonParse<float>(targetInStatusDamageUp.ContainsKey("param") ? targetInStatusDamageUp["param"] : 0);
                        TotalPassiveSkillDuffDamge += (additionalDamageUp / 100f);
                    }
                    if (user.CheckStatus(st2))
                    {
                        var additionalDamageUp = Parser.JsonParse<float>(targetInStatusDamageUp.ContainsKey("param2") ? targetInStatusDamageUp["param2"] : 0);
                        TotalPassiveSkillDuffDamge += (additionalDamageUp / 100f);
                    }
                    if (user.CheckStatus(st3))
                    {
                        var additionalDamageUp = Parser.JsonParse<float>(targetInStatusDamageUp.ContainsKey("param3") ? targetInStatusDamageUp["param3"] : 0);
                        TotalPassiveSkillDuffDamge += (additionalDamageUp / 100f);
                    }
                }
            }
        }
        //多伤害倍率技能修改
        foreach (PassiveSkills passiveItem in passiveList)
        {
            var passive = (Dictionary<string, object>)passiveItem.param;
            Dictionary<string, object> param = null;
            // A type-specific entry is chosen first, but AllHitDamage overrides it when present.
            // param1 is used for single hits and param2 for multi-hits, and both are added without
            // dividing by 100.
            if (source.attackType == AttackType.MELEE && passive.ContainsKey("MeleeHitDamage"))
            {
                param = (Dictionary<string, object>)passive["MeleeHitDamage"];
            }
            else if (source.attackType == AttackType.RANGE && passive.ContainsKey("RangeHitDamage"))
            {
                param = (Dictionary<string, object>)passive["RangeHitDamage"];
            }
            else if (source.attackType == AttackType.MAGE && passive.ContainsKey("MageHitDamage"))
            {
                param = (Dictionary<string, object>)passive["MageHitDamage"];
            }
            if (passive.ContainsKey("AllHitDamage"))
            {
                param = (Dictionary<string, object>)passive["AllHitDamage"];
            }
            if (param != null)
            {
                float withNoneAAHitDamagePercent = param.ContainsKey("param1") ? Parser.JsonParse<float>(param["param1"]) : 0;
                float withAAHitDamagePercent = param.ContainsKey("param2") ? Parser.JsonParse<float>(param["param2"]) : 0;
                if (isDoubleHit > 1)
                {
                    TotalPassiveSkillDuffDamge += withAAHitDamagePercent;
                }
                else{
                    TotalPassiveSkillDuffDamge += withNoneAAHitDamagePercent;
                }
            }
        }
        //echo反弹
        foreach (PassiveSkills passiveItem in passiveList)
        {
            var param = (Dictionary<string, object>)passiveItem.param;
            // circlebounceDamage splashes damage onto the target's teammates in range. It casts
            // the target to Monster, so it expects a monster target. The splash is based on damage
            // before the multiplier, crit and element steps.
            if (param.ContainsKey("circlebounceDamage"))
            {
                var circlebounceDamageper = (Dictionary<string, object>)param["circlebounceDamage"];
                float atkP = Parser.JsonParse<float>(circlebounceDamageper.ContainsKey("atkP") ? circlebounceDamageper["atkP"] : 0);
                float getrange = Parser.JsonParse<float>(circlebounceDamageper.ContainsKey("getrange") ? circlebounceDamageper["getrange"] : 5);
                float closeDmg = Parser.JsonParse<float>(circlebounceDamageper.ContainsKey("closeDmg") ? circlebounceDamageper["closeDmg"] : 1);
                if (checkCanApplyPassive(this, circlebounceDamageper))
                {
                    float dmg = damage * atkP;
                    attackEffectController.PlayEffect("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/6starSkill/SkillFireCircle6star", -1, target.transform);
                    List<Coins> teamerList = ((target as Monster).GetTeamateInRange() as List<Coins>);
                    List<Monster> team = new List<Monster>();
                    foreach (var item in teamerList)
                    {
                        team.Add(item as Monster);
                    }
                    for (int i = 0; i < team.Count; i++)
                    {
                        //计算比例系数
                        float x = getrange / 2 + (float)team[i].coinSize / 4f;
                        Vector2 p1 = new Vector2(team[i].transform.position.x, team[i].transform.position.y);
                        Vector2 p2 = new Vector2(target.transform.position.x, target.transform.position.y);
                        float d = Vector2.Distance(p1, p2);
                        float n = (x - d) / x * (closeDmg - 0.5f) + 0.5f;
                        float dd = dmg * n;
                        dd = Nature.elementEffectDamage(this.element, team[i].element, dd);//元素伤害计算
                        bool tempBool = false;
                        if (team[i] is Monster)
                        {
                            tempBool = team[i].isBlock();
                        }
                        team[i].Attacked(this, dd, false, tempBool);
                    }
                }
            }
        }
        //敌对角色为五星花色女仆
        if (target is Coins)
        {
            foreach (PassiveSkills passiveItem in (target as Coins).passiveList)
            {
                var param = (Dictionary<string, object>)passiveItem.param;
                // returnEleDmg on the target reflects atkDmgPer times the current damage back onto
                // this unit, in the configured element, when the roll is at or under chance.
                if (param.ContainsKey("returnEleDmg"))
                {
                    var missAttackedPer = (Dictionary<string, object>)param["returnEleDmg"];
                    if (checkCanApplyPassive(this, missAttackedPer))
                    {
                        float chance = Parser.JsonParse<float>(missAttackedPer.ContainsKey("chance") ? missAttackedPer["chance"] : 0);
                        if (mBattleScene.getRandomValue() <= chance)
                        {
                            float atkDmgPer = Parser.JsonParse<float>(missAttackedPer.ContainsKey("atkDmgPer") ? missAttackedPer["atkDmgPer"] : 0);
                            Nature.Element returnElement = (Nature.Element)Parser.JsonParse<int>(missAttackedPer["returnEle"]);
                            float returnDmg = damage;
                            returnDmg *= atkDmgPer;
                            returnDmg = Nature.elementEffectDamage(returnElement, this.element, returnDmg);//元素伤害计算
                            Attacked(returnElement, returnDmg, false, this.isBlock());
                        }
                    }
                }
            }
        }
        //如果自己是六星女仆
        if (target is Coins && this is Heros && damagenull)
        {
            // When damagenull is set on an attacking hero, sixDamageUp is added to the multiplier.
            TotalPassiveSkillDuffDamge += sixDamageUp;
        }

        if (source.Plinkdmgbuff != 0)
        {
            TotalPassiveSkillDuffDamge += source.Plinkdmgbuff;
        }
        // The multiplier is applied with a cap of 5 times this unit's attack. Example: damage 200
        // with multiplier 1.5 gives 300, but with attack 100 a multiplier of 4 would give 800,
        // which is capped to 500.
        if ((TotalPassiveSkillDuffDamge * damage) >= attack * 5)
        {
            damage = attack * 5;
        }
        else
        {
            damage *= TotalPassiveSkillDuffDamge;
        }
        // Crit, element and this unit's status hooks all run after the cap, so the final value can
        // exceed 5 times attack.
        bool isCritial = isCriticalHit(source);
        if (isCritial)
        {
            damage = CriticalHit(damage);
            criPassive();
        }
        damage = Nature.ElementEffectDamage(source, target, damage);

        for (int i = 0; i < statusList.Count; i++)
        {
            damage = statusList[i].OnFinalizeDamage(target, source, damage);
        }

        // A defIgnore passive with boolblock set stops the target from blocking.
        bool isTargetBlock = false;
        if (target is Coins)
        {
            if (boolblock)
            {
                isTargetBlock = false;
            }
            else
            {
                isTargetBlock = (target as Coins).isBlock();
            }
        }

        if (isTargetBlock && target is Coins)
        {
            // A block halves the damage. An eleBlock return is d = target defence * defDmgPer /
            // 100, then d² / (5 * this unit's defence) capped at d, adjusted for element and
            // applied to this unit.
            damage *= 0.5f;
            
            foreach (PassiveSkills passiveItem in (target as Coins).passiveList)
            {
                var param = (Dictionary<string, object>)passiveItem.param;
                if (param.ContainsKey("eleBlock"))
                {
                    var eleBlock = (Dictionary<string, object>)param["eleBlock"];
                    if (checkCanApplyPassive(target as Coins, eleBlock))
                    {
                        float isReturnPer = Parser.JsonParse<float>(eleBlock.ContainsKey("isReturnPer") ? eleBlock["isReturnPer"] : 0);
                        float defDmgPer = Parser.JsonParse<float>(eleBlock.ContainsKey("defDmgPer") ? eleBlock["defDmgPer"] : 0);
                        int dmgEle = Parser.JsonParse<int>(eleBlock.ContainsKey("dmgEle") ? eleBlock["dmgEle"] : 0);
                        if (mBattleScene.getRandomValue() <= isReturnPer / 100f)
                        {
                            float returnDmg = target.defence * (defDmgPer / 100f);
                            returnDmg = returnDmg * returnDmg / (defence * 5f);
                            if (returnDmg > target.defence * (defDmgPer / 100f))
                            {
                                returnDmg = target.defence * (defDmgPer / 100f);
                            }
                            returnDmg = Nature.elementEffectDamage((Nature.Element)dmgEle, element,returnDmg);//元素伤害计算
                            Attacked((Nature.Element)dmgEle, returnDmg, false, isBlock());
                        }
                    }
                }
            }
        }
        // 损伤最小值为1
        if (damage < 1)
        {
            // The minimum of 1 is applied before AttackPassive and the later adjustments, and
            // those can still bring the damage below 1, down to 0 with threeHitArm.
            damage = (ObscuredFloat)1;
        }

        damage = AttackPassive(target, source, damage);

        // Double-hit buffs trigger only on the first hit of a multi-hit. The melee buff needs
        // turnComboHitCount to have just reached 1.
        if (isDoubleHit > 1 && isDoubleHitFirstHit)
        {
            turnComboHitCount++;

            foreach (PassiveSkills passiveItem in passiveList)
            {
                var passive = (Dictionary<string, object>)passiveItem.param;
                Dictionary<string, object> doubleHitBuffAttack = null;

                if (source.attackType == AttackType.MELEE && passive.ContainsKey("meleeDoubleHitBuff"))
                {
                    if (turnComboHitCount == 1)
                    {
                        doubleHitBuffAttack = (Dictionary<string, object>)passive["meleeDoubleHitBuff"];
                    }
                }
                else if (passive.ContainsKey("rangeDoubleHitBuff"))
                {
                    doubleHitBuffAttack = (Dictionary<string, object>)passive["rangeDoubleHitBuff"];
                }
                else if (passive.ContainsKey("mageDoubleHitBuff"))
                {
                    doubleHitBuffAttack = (Dictionary<string, object>)passive["mageDoubleHitBuff"];
                }

                if (doubleHitBuffAttack != null)
                {
                    if (checkCanApplyPassive(this, doubleHitBuffAttack)
                        && passiveBuff(doubleHitBuffAttack, 1))
                    {
                        var moveAgain = doubleHitBuffAttack.ContainsKey("moveAgain") ? Parser.JsonParse<bool>(doubleHitBuffAttack["moveAgain"]) : false;
                        if (moveAgain)
                        {
                            // moveAgain is granted only when it is this hero's team's turn and
                            // ReportMoveAgain approves it.
                            if (this is Heros && mBattleScene.currentHeroID == (this as Heros).teamID)
                            {
								if (mBattleScene.ReportMoveAgain(false))
									(this as Heros).moveAgain = true;
							}
						}
                    }
                }
            }
        }

        // threeHitArm on a hero target cancels this hit and clears both flags, so the shield works
        // once.
        if (target is Heros && (target as Coins).threeHitArm == true)
        {
            damage = 0;
            (target as Coins).threeHitArm = false;
            (target as Coins).threeCriDmgNull = false;
        }

        // The onAttack passives see the damage before the SmartTarget bonus and the damagenull
        // reduction.
        PassiveSkill_onAttack(target, damage, isCritial, isDoubleHit > 1, isDoubleHitFirstHit);
        if (this is Heros && (this as Heros).SmartTarget != null)
        {
            for (int i = 0; i < (this as Heros).SmartTarget.Count; i++)
            {
                if (target == (this as Heros).SmartTarget[i])
                {
                    // Each SmartTarget entry equal to the target adds 10% to the damage so far, so
                    // a target listed twice gets 1.21 times the damage. Hyper heroes also set
                    // hitCount to 30.
                    if ((this as Heros).isHyper)
                    {
                        (this as Heros).hitCount = 30;
                    }
                    damage += damage * 0.1f;
                }
            }
        }
        
		if (target is Heros && (target as Coins).damagenull == true){
			// sixDamageDown is a fraction taken off the damage. For example, 0.3 leaves 70%.
			damage *= (1-((target as Coins).sixDamageDown));
		}

		// The method returns the value from target.Attacked, and afterReportDoDamageOn runs only
		// for Coins targets.
		int cri = target.Attacked(this, damage, isCritial, isTargetBlock);
        if (target is Coins)
        {
            afterReportDoDamageOn(target, isCritial, isTargetBlock);
        }

        TotalPassiveSkillDuffDamge = 1f;

        return cri;
    }
}
