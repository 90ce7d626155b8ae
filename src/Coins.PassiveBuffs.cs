/*
 * Tracks a battle unit's passive-skill stat buffs and applies passive skill effects to hits it
 * takes and deals. Round buffs are reset to neutral values by resetRoundPassiveBuff and raised by
 * passiveBuff each time a passive fires. The lasting passive buffs are cleared by ResetPassiveBuff
 * and rebuilt by re-installing each entry of mPassiveList. HpAtkEffect and HpDefEffect turn
 * current HP, the SP check and the number of living heroes into attack and defence factors. Damage
 * scales incoming hits down before handing them to the base class, and AttackPassive walks every
 * skill's parameter dictionary on an outgoing hit to change the damage, add statuses, chain damage
 * and steal HP.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract partial class Coins : BattleObject
{
    /// <summary>
    /// Puts the round multipliers back to the neutral value 1 and zeroes the additive counters.
    /// Because it is virtual, subclasses can reset more state here.
    /// </summary>
    public virtual void resetRoundPassiveBuff()
    {
       
        mRoundPassiveBuffAtk = 1f;
        mRoundPassiveBuffDef = 1f;
        mRoundPassiveBuffRec = 1f;

        mRoundPassiveBuffRange = 1f;
        mRoundPassiveBuffRange2 = 1f;
        mRoundPassiveBuffCriticalChance = 1f;
        mRoundPassiveBuffCriticalDamage = 1f;
		Plinkdmgbuff = 0;
        blocknum = 0;
		mRealNumAtk = 0;
		mRealNumDef = 0;
		mRealNumRec = 0;

        // The entries are zeroed but the list keeps its length, so Damage's Count > 0 check still
        // passes and each element index stays valid for the next passiveBuff call.
        for (int i = 0; i < mRoundPassiveBuffDamageReduce.Count; i++)
        {
            mRoundPassiveBuffDamageReduce[i] = 0;
        }
    }

    /// <summary>
    /// 被動技能的buff(不含SP技)
    /// </summary>
    public void ResetPassiveBuff()
    {
        // The flat additions go back to 0. The percent fields below go back to 1, because code
        // such as MeInStatusDamageUp scales them in place and needs 1 as the neutral start.
        mPassiveBuffHP = 0f;
        mPassiveBuffAtk = 0f;
        mPassiveBuffDef = 0f;
        mPassiveBuffRec = 0f;
        mPassiveBuffRange = 0f;
        mPassiveBuffRange2 = 0f;
        mPassiveBuffCriticalChance = 0f;
        mPassiveBuffCriticalDamage = 0f;
        mPassiveAttackBounce = 0f;

        mPassiveBuffHPPercent = 1f;
        mPassiveBuffAtkPercent = 1f;
        mPassiveBuffDefPercent = 1f;
        mPassiveBuffRecPercent = 1f;
        mPassiveBuffRangePercent = 1f;
        mPassiveBuffRange2Percent = 1f;
        mPassiveBuffCriticalChancePercent = 1f;
        mPassiveBuffCriticalDamagePercent = 1f;
        mPassiveAttackBouncePercent = 1f;
			mPassiveAttackHitPercent = 1f;
			// mPassiveIgnoreAttackPercent is the one percent-style field reset to 0 rather than 1.
			mPassiveIgnoreAttackPercent = 0f;	

		// These are the same real-number counters that passiveBuff raises from atkReal and
		// defReal, so they are cleared here as well as in the round reset.
		mRealNumAtk = 0;
		mRealNumDef = 0;
		mRealNumRec = 0;
    }

    /// <summary>
    /// 被sp技能刷新buff時 , 先reset再install<para/>
    /// ex:史帝.buff
    /// </summary>
    public void ResetPassiveBuff_CallTeamSkill()
    {
        // The reset comes first so that whatever each Install writes starts from neutral values
        // and not from the totals of the previous install.
        ResetPassiveBuff();
        //檢查是否符合種族條件
        for(int i = 0; i < mPassiveList.Count; i++)
        {
            mPassiveList[i].Install();
        }
    }

    /// <summary>
    /// Resets the three after-kill multipliers to 1. None of these methods read them.
    /// </summary>
    public void ResetAfterKilledBuff()
    {
        mAfterKilledBuffAtk = 1f;
        mAfterKilledBuffDef = 1f;
        mAfterKilledBuffRcv = 1f;
    }

    /// <summary>
    /// 血量減少 攻擊 强化 OR 防禦 强化
    /// </summary>
    public ObscuredFloat HpAtkEffect()
    {
        // The result starts at 1. lostHpBuffAtk and maxSpBuff compound on the running result
        // (result += result * x), while the other branches add a flat amount. The else-if chain
        // lets each skill apply at most one of lowHPAtkBuff, maxHPAtkBuff, atkUpByHpp and
        // atkUpByHeroCount.
        float result = 1f;
        foreach (PassiveSkills skill in passiveList)
        {
            var _skillParam = skill.param as Dictionary<string, object>;
            if (_skillParam.ContainsKey("lostHpBuffAtk"))
            {
                var passiveValue = _skillParam["lostHpBuffAtk"] as Dictionary<string, object>;
                float down = Parser.JsonParse<float>(passiveValue.ContainsKey("HPDown") ? passiveValue["HPDown"] : 0);
                float atk = Parser.JsonParse<float>(passiveValue.ContainsKey("ATKPerUP") ? passiveValue["ATKPerUP"] : 0);
                float perHp = down;
                // Example: HPDown 0.1, ATKPerUP 0.05, maxHP 1000 and mHP 600 give 400 lost HP,
                // which is 0.4 of max. That is 4 steps of 0.1, times 0.05, so the factor is 0.2
                // and the result goes from 1 to 1.2.
                float nowLostHp = maxHP-(float)mHP;
                float nowLostHpPercent = nowLostHp / (float)maxHP;
                float howManyDown = nowLostHpPercent / perHp;
                float extraPercent = howManyDown * atk;
                result += result * extraPercent;
            }
            if (_skillParam.ContainsKey ("maxSpBuff")) {
                var passiveValue = _skillParam ["maxSpBuff"] as Dictionary<string, object>;
                float buffAtkP = Parser.JsonParse<float> (passiveValue.ContainsKey ("buffAtkP") ? passiveValue ["buffAtkP"] : 0);
				// The SP buff applies only while checkSp holds, and it compounds on earlier gains:
				// 1.2 with buffAtkP 0.1 becomes 1.32.
				if (checkSp) {
					result +=  result * buffAtkP;
				}
			}
            if (_skillParam.ContainsKey("lowHPAtkBuff"))
            {
                var passiveValue = _skillParam["lowHPAtkBuff"] as Dictionary<string, object>;
                float AtkUp = Parser.JsonParse<float>(passiveValue.ContainsKey("factor") ? passiveValue["factor"] : 0);
                float MaxHP = Parser.JsonParse<float>(passiveValue.ContainsKey("param1") ? passiveValue["param1"] : 0);
                float into = (float)hP / (float)maxHP;
                // param1 is an HP percentage threshold and factor is the percent added. With
                // param1 30 and factor 50, a unit at 25% HP gets +0.5, while a unit at exactly 30%
                // gets nothing because the test is strict.
                if (into < (MaxHP / 100f))
                {
                    result += (AtkUp / 100f);
                }
            }
            else if (_skillParam.ContainsKey("maxHPAtkBuff"))
            {
                var passiveValue = _skillParam["maxHPAtkBuff"] as Dictionary<string, object>;
                float AtkUp = Parser.JsonParse<float>(passiveValue.ContainsKey("factor") ? passiveValue["factor"] : 0);
                Race race2 = (Race)Parser.JsonParse<int>(passiveValue.ContainsKey("Race2") ? passiveValue["Race2"] : 0);
                //檢查條件
                if (checkCanApplyPassive(this, passiveValue) || mRace == race2)
                {
                    // Fires only at exactly full HP, and only after the skill's condition check
                    // passes or the unit's race equals Race2.
                    if (hP == maxHP)
                    {
                        result += (AtkUp / 100f);
                    }
                }
            }
            else if (_skillParam.ContainsKey("atkUpByHpp"))
            {
                var passiveValue = _skillParam["atkUpByHpp"] as Dictionary<string, object>;
                // The max value defaults to 100 and so caps at 1. The HP fraction itself is added:
                // with max 50 and 80% HP, the fraction is capped to 0.5 and +0.5 is added.
                float MaxValue = Parser.JsonParse<float>(passiveValue.ContainsKey("max") ? passiveValue["max"] : 100f) / 100f;
                float into = (float)hP / (float)maxHP;
                into = into > MaxValue ? MaxValue : into;
                result +=  into;
            }
            else if (_skillParam.ContainsKey("atkUpByHeroCount"))
            {
                var passiveValue = _skillParam["atkUpByHeroCount"] as Dictionary<string, object>;
                float MaxValue = Parser.JsonParse<float>(passiveValue.ContainsKey("max") ? passiveValue["max"] : 100f) / 100f;
                int nowAlive = 0;
                var listHero = mBattleScene.heroesList;
                for (int n = 0; n < listHero.Count; n++)
                {
                    if (listHero[n] != null && !listHero[n].isDie())
                    {
                        nowAlive++;
                    }
                }
                // The max fraction is split into fifths, one for each living hero, skipping null
                // and dead entries. With max 50 and 3 alive, 0.5 / 5 * 3 = +0.3, and five living
                // heroes give exactly the max.
                float muti = (float)MaxValue / 5f*nowAlive;
                result += muti;
            }
        }
        return result;
    }

    /// <summary>
    /// 血量滿 防禦力變大
    /// </summary>
    public ObscuredFloat HpDefEffect()
    {
        // Follows the same pattern as HpAtkEffect. maxSpBuff compounds, and each skill applies at
        // most one of lowHPDefBuff and maxHPDefBuff. Unlike the attack version, maxHPDefBuff has
        // no Race2 alternative.
        float result = 1f;
        foreach (PassiveSkills skill in passiveList)
        {
            var _skillParam = skill.param as Dictionary<string, object>;
            if (_skillParam.ContainsKey ("maxSpBuff")) {
                var passiveValue = _skillParam ["maxSpBuff"] as Dictionary<string, object>;
                float buffDefP = Parser.JsonParse<float> (passiveValue.ContainsKey ("buffDefP") ? passiveValue ["buffDefP"] : 0);
                if (checkSp) {
                    result += result * buffDefP;
                }
            }
            if (_skillParam.ContainsKey("lowHPDefBuff"))
            {
                var passiveValue = _skillParam["lowHPDefBuff"] as Dictionary<string, object>;
                float plusDef = Parser.JsonParse<float>(passiveValue.ContainsKey("factor") ? passiveValue["factor"] : 0);
                float hpThreshold = Parser.JsonParse<float>(passiveValue.ContainsKey("param1") ? passiveValue["param1"] : 0);
                float into = (float)hP / (float)maxHP;
                if (into < (hpThreshold/100f))
                {
                    result += (plusDef / 100f);
                }
            }
            else if (_skillParam.ContainsKey("maxHPDefBuff"))
            {
                var passiveValue = _skillParam["maxHPDefBuff"] as Dictionary<string, object>;
                float plusDef = Parser.JsonParse<float>(passiveValue.ContainsKey("factor") ? passiveValue["factor"] : 0);
                if (checkCanApplyPassive(this, passiveValue))
                {
                    // Equality means the bonus holds only at full HP. Any chip damage removes it
                    // until the unit is healed to max.
                    if (hP == maxHP)
                    {
                        result += (plusDef / 100f);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// With fixDamage set, the hit skips every reduction, the HP floor and the bounce, and goes
    /// straight to the base class.
    /// </summary>
    public override ObscuredInt Damage(ObscuredFloat attackPoint, DamageText.DamageType damageType = DamageText.DamageType.NORMAL, Nature.Element element = Nature.Element.NO, Coins from = null, bool countCombo = true, bool fixDamage = false)
    {
        if (fixDamage)
        {
            return base.Damage(attackPoint, damageType, element, from, countCombo, fixDamage);
        }
        float damage = attackPoint;
        // Reductions are looked up by the element's integer value. For any element other than NO,
        // the value at index 6 is added on top.
        float damageR = damageReduce[(int)element];  //傷害減傷
        if (element != Nature.Element.NO)  damageR += damageReduce[6];

        float rDamageR = 0;
        if (mRoundPassiveBuffDamageReduce != null && mRoundPassiveBuffDamageReduce.Count > 0)
        {
            // The round reduction list exists only after passiveBuff has filled it. When present,
            // the element's slot and slot 0 are summed.
            rDamageR = mRoundPassiveBuffDamageReduce[(int)element] + mRoundPassiveBuffDamageReduce[0];
        }

        // The three reductions multiply rather than add. For example, 1000 damage with 0.2, 0.1
        // and 0.1 becomes 1000 × 0.8 × 0.9 × 0.9 = 648.
        damage = damage * (1f - damageR) * (1f - mLinkDamageReduce) * (1 - rDamageR);

        foreach (PassiveSkills skill in passiveList)
        {
            var _skillParam = skill.param as Dictionary<string, object>;
            if (_skillParam.ContainsKey ("hpRemain1")) {
                var passiveValue = _skillParam ["hpRemain1"] as Dictionary<string, object>;
                float factor = Parser.JsonParse<float> (passiveValue.ContainsKey ("factor") ? passiveValue ["factor"] : 0);
                // hpRemain1 prevents a lethal hit while HP is at least factor% of max. With factor
                // 50, HP 600 of 1000 and 900 incoming, the damage becomes 599 and the unit is left
                // at 1 HP. A unit already at 1 HP is not protected.
                if (hP > 1 && (hP / (float)maxHP) >= (factor / 100) && hP < damage) {
                    damage = (float)hP - 1;
                }
            }
        }
		
        if (from != null && (mPassiveAttackBounce + mLinkAttackBounce) > 0)
        {
			// The bounce fractions are summed. That share is sent back to the attacker through
			// DirectDamage and the rest is taken. With 0.3 on 599, about 179.7 goes back and 419.3
			// is applied. The bounce works on the damage after the HP floor.
			from.DirectDamage(damage * (mPassiveAttackBounce + mLinkAttackBounce),true);
			damage = damage * (1 - (mPassiveAttackBounce + mLinkAttackBounce));	
            return base.Damage(damage, damageType, element, from, countCombo, false);
        }
        return base.Damage(damage, damageType, element, from, countCombo, false);
    }


    /// <summary>
    /// 固定吸血比率
    /// </summary>
    public float AttackPassive(BattleObject target, Coins source, ObscuredFloat damage)
    {
        // Sums bloodSuck ratios across skills, where -1 marks a blocked steal. The passive loop
        // runs only when the target is a Coins.
        float suckHpValue = 0.0f;
        if (target is Coins)
        {
            foreach (PassiveSkills skill in passiveList)
            {
                var _skillParam = skill.param as Dictionary<string, object>;
                if (_skillParam.ContainsKey("chainBuff"))
                {
                    var passiveValue = _skillParam["chainBuff"] as Dictionary<string, object>;
                    // The factor defaults to 1 and is compared to the random value as is. MissAtk
                    // does the same, while atkStatus2 divides by 100 first, so their table values
                    // use different scales.
                    float factor = passiveValue.ContainsKey("factor") ? Parser.JsonParse<float>(passiveValue["factor"]) : 1f;

                    float atk = passiveValue.ContainsKey("atk") ? Parser.JsonParse<float>(passiveValue["atk"]) : 0f;
                    float nextDown = passiveValue.ContainsKey("buffDownNext") ? Parser.JsonParse<float>(passiveValue["buffDownNext"]) : 0f;
                    if (checkCanApplyPassive(this, passiveValue) && mBattleScene.getRandomValue() <= factor)
                    {
                        // The chain uses the damage as it stands at this point in the loop, before
                        // later skills or keys change it.
                        passiveChainDamage(target, atk, nextDown, (float)damage);
                    }
                }

                if (_skillParam.ContainsKey("MissAtk"))
                {
                    var passiveValue = _skillParam["MissAtk"] as Dictionary<string, object>;
                    float factor = Parser.JsonParse<float>(passiveValue.ContainsKey("factor") ? passiveValue["factor"] : 0);
                    if (mBattleScene.getRandomValue() <= factor)
                    {
						// Later keys and skills in the same loop, such as ExtraFixDamageByDef and
						// wildHyperPassive, still act on the 1, so the order of passiveList
						// affects the final value.
						damage = 1;
                    }
                }

                if (_skillParam.ContainsKey("atkStatus2"))
                {
                    var passiveValue = _skillParam["atkStatus2"] as Dictionary<string, object>;
                    float factor = Parser.JsonParse<float>(passiveValue.ContainsKey("factor") ? passiveValue["factor"] : 0);
                    bool atkStatus2 = mBattleScene.getRandomValue() <= factor / 100f;
                    if (atkStatus2)
                    {
                        var atkStatus3 = Parser.JsonParse<List<object>>(passiveValue.ContainsKey("status") ? passiveValue["status"] : null);
                        Coins setCoin = target as Coins;
                        if(!checkCanApplyPassive(setCoin, passiveValue))
                        {
                            // This continue skips every remaining key of this skill, including
                            // bloodSuck, but only after the status roll has succeeded.
                            continue;
                        }
                        if (atkStatus3 != null)
                        {
                            for (int i = 0; i < atkStatus3.Count; i++)
                            {
                                var statusValue = atkStatus3[i] as Dictionary<string, object>;
                                // Each status entry supplies the status id, status type, an
                                // integer value and a base value that is divided by 100 when the
                                // status is built.
                                var skill_id = (CoinsStatus.status)Parser.JsonParse<int>(statusValue.ContainsKey("param1") ? statusValue["param1"] : 0);
                                var type_skill = (SuperSkillStatusType)Parser.JsonParse<int>(statusValue.ContainsKey("param2") ? statusValue["param2"] : 0);
                                var type_value = Parser.JsonParse<int>(statusValue.ContainsKey("param3") ? statusValue["param3"] : 0);
                                var base_value = Parser.JsonParse<float>(statusValue.ContainsKey("param4") ? statusValue["param4"] : 0);

                                setCoin.AddStatus(this, skill_id, new SuperSkillStatus(type_skill, type_value, base_value / 100f, Nature.Element.NO), Nature.Element.NO, false);
                            }
                        }
                    }
                }

                if (_skillParam.ContainsKey("bloodSuck"))
                {
                    var passiveValue = _skillParam["bloodSuck"] as Dictionary<string, object>;
                    // The steal is blocked if the target carries any of the three listed statuses,
                    // or if it is a boss or prop that currently cannot be attacked.
                    bool isBloodSuck = true;
                    if (target is Monster)
                    {
                        for (int i = 0; i < ((Monster)target).statusList.Count; i++)
                        {
                            if (((Monster)target).statusList[i].theStatus == CoinsStatus.status.AttackTypeDamageDown
                                || ((Monster)target).statusList[i].theStatus == CoinsStatus.status.ElementNoDamage
                                || ((Monster)target).statusList[i].theStatus == CoinsStatus.status.AttackNoDamage) {
								isBloodSuck = false;
							}
                        }
                    }
                    else if (target is Heros)
                    {
                        for (int i = 0; i < ((Heros)target).statusList.Count; i++)
                        {
                            if (((Heros)target).statusList[i].theStatus == CoinsStatus.status.AttackTypeDamageDown
                                || ((Heros)target).statusList[i].theStatus == CoinsStatus.status.ElementNoDamage
                                || ((Heros)target).statusList[i].theStatus == CoinsStatus.status.AttackNoDamage) {
								isBloodSuck = false;
							}
                        }
                    }

                    if (target is CommonBoss && !((CommonBoss)target).getCanAttack())
                    {
                        isBloodSuck = false;
                    }
                    else if (target is PropsHpObject && !((PropsHpObject)target).getCanAttack())
                    {
                        isBloodSuck = false;
                    }
                    if (checkCanApplyPassive(this, passiveValue))
                    {
                        float suckHpValue_t = Parser.JsonParse<float>(passiveValue.ContainsKey("factor") ? passiveValue["factor"] : 0);
                        if (isBloodSuck)
                        {
                            suckHpValue += suckHpValue_t / 100f;
                        }
                        else
                        {
                            // -1 marks a blocked steal. After the loop it is turned into a fixed
                            // 1-point steal.
                            suckHpValue = -1f;
                        }
                    }
                }
				if (_skillParam.ContainsKey("MeInStatusDamageUp")) {
					var passiveValue = _skillParam["MeInStatusDamageUp"] as Dictionary<string, object>;
					var statusValue = (CoinsStatus.status)Parser.JsonParse<int> (passiveValue.ContainsKey("status") ? passiveValue ["status"] : 0);
					var attackBuff = Parser.JsonParse<float> (passiveValue.ContainsKey("AtkP") ? passiveValue ["AtkP"] : 0);
					var criticalBuff = Parser.JsonParse<float> (passiveValue.ContainsKey("CriP") ? passiveValue ["CriP"] : 0);
					if (source.CheckStatus (statusValue)) {
						// The source's percent fields are scaled in place on each hit while the
						// status holds, so they compound: AtkP 0.1 takes 1 to 1.1 and then to
						// 1.21. They stay raised until ResetPassiveBuff sets them back to 1.
						source.mPassiveBuffAtkPercent += source.mPassiveBuffAtkPercent*attackBuff ;
						source.mPassiveBuffCriticalChancePercent += source.mPassiveBuffCriticalChancePercent*criticalBuff ;
					}
				}

				if (_skillParam.ContainsKey("ExtraFixDamageByDef")) {
					var passiveValue = _skillParam ["ExtraFixDamageByDef"] as Dictionary<string, object>;
					float percentDamage = Parser.JsonParse<float> (passiveValue.ContainsKey("percentDamage") ? passiveValue["percentDamage"] : 0);
					// Adds part of this unit's own defence. Def 500 with percentDamage 0.2 adds
					// 100.
					damage = damage + (float)mDef * percentDamage;
				}
				if (_skillParam.ContainsKey("wildHyperPassive")) {
					var passiveValue = _skillParam["wildHyperPassive"] as Dictionary<string, object>;
					float factor1 = Parser.JsonParse<float>(passiveValue.ContainsKey("factor1") ? passiveValue["factor1"] : 0);
					float factor2 = Parser.JsonParse<float>(passiveValue.ContainsKey("factor2") ? passiveValue["factor2"] : 0);
					// Multiplies the running damage by the factor that hyperPassive_wild returns
					// for this target.
					damage = damage*hyperPassive_wild (target, factor1, factor2);
				}

				if (_skillParam.ContainsKey("amAddStatus")) {
					var passiveValue = _skillParam ["amAddStatus"] as Dictionary<string, object>;
					// Needs both the amAddStatus flag and a successful chance roll before any
					// status is added.
					if (amAddStatus) {
						float chance = Parser.JsonParse<float>(passiveValue.ContainsKey("chance") ? passiveValue["chance"] : 0);
						var skill_id = (CoinsStatus.status)Parser.JsonParse<int>(passiveValue.ContainsKey("param1") ? passiveValue["param1"] : 0);
						var type_skill = (SuperSkillStatusType)Parser.JsonParse<int>(passiveValue.ContainsKey("param2") ? passiveValue["param2"] : 0);
						var type_value = Parser.JsonParse<int>(passiveValue.ContainsKey("param3") ? passiveValue["param3"] : 0);
						var base_value = Parser.JsonParse<float>(passiveValue.ContainsKey("param4") ? passiveValue["param4"] : 0);
						bool randomStatus = Parser.JsonParse<bool>(passiveValue.ContainsKey("randomStatus") ? passiveValue ["randomStatus"] : false);
						if (mBattleScene.getRandomValue () <= chance) {
							
							Coins setCoin = target as Coins;
							if (randomStatus) {
								// In the random branch, the status id comes from RandStatus and
								// the base value is a random 1–100 divided by 100. The type value
								// is 3 when the id is in the check list and 1 otherwise, and
								// param3 and param4 are ignored.
								int value = RandStatus ();
								int valueO = mBattleScene.getRandomRange (1, 100);
								int[] check = new int[]{ 1, 4, 5, 6, 7, 15, 20, 21, 22, 25, 26 };
								int type_skill2 = 1;
								for (int i = 0; i < check.Length; i++) {
									if (value == check [i]) {
										type_skill2 = 3;
									}
								}
								CoinsStatus.status skill_id2 = (CoinsStatus.status)value;
								setCoin.AddStatus (this, skill_id2, new SuperSkillStatus (type_skill, type_skill2, valueO / 100f, Nature.Element.NO), Nature.Element.NO, false);
							} else {
								setCoin.AddStatus (this, skill_id, new SuperSkillStatus (type_skill, type_value, base_value / 100f, Nature.Element.NO), Nature.Element.NO, false);
							}
						}
					}
				}
            }

            // The target's link cut reduces the hit once, whatever passive skills the attacker has.
            if ( (target as Coins).mLinkDamageDown != 0) {
                damage -= damage * (target as Coins).mLinkDamageDown;
            }
        }
        // The steal amount is capped at the target's current HP, scaled by the summed ratio, and
        // raised to 1 if it comes out at zero or below. For example, 800 damage against 500 HP at
        // a 0.2 ratio steals 100.
        if (suckHpValue > 0)
        {
            float suckAmount = (float)damage; // 初始化共傷為傷害値
            if (suckAmount > target.hP) // 如果共傷高於敵人hp
            {
                suckAmount = target.hP; // 行動共傷為敵人的hp
            }
            suckAmount *= suckHpValue; // 依照比率增加共傷
            // 如果共傷等於0
            if (suckAmount <= 0)
            {
                suckAmount = 1; // 共傷為1
            }
            // 如果是英雄打怪，且怪物中沒有此id
            if (this is Heros && (!(target as Monster).checkAttackId(source)))
            {
                suckAmount = 1;
            }
            suckHp(target.GetComponent<Coins>(), suckAmount);
        }
        else if (suckHpValue < 0)
        {
            suckHp(target.GetComponent<Coins>(), 1);
        }
        // Returns the damage after MissAtk, ExtraFixDamageByDef, wildHyperPassive and the link cut
        // have changed it. The caller applies this value.
        return damage;
    }

    public int RandStatus()
    {
        // Redraws recursively until the roll is none of the four excluded ids.
        int ans = mBattleScene.getRandomRange(1, 28);
        if (ans == 9 || ans == 8 || ans == 23 || ans == 27)
        {
            ans = RandStatus();
        }
        return ans;
    }

    /// <summary>
    /// An empty hook that subclasses can override.
    /// </summary>
    public virtual void criPassive()
    {
        return;
    }

    public bool passiveBuff(Dictionary<string, object> pSkill, int param = 1)
    {
		// Rolls the factor, which defaults to 1. On success it adds each stat scaled by param and
		// returns true. On failure it changes nothing and returns false.
		float factor = pSkill.ContainsKey("factor") ? Parser.JsonParse<float>(pSkill["factor"]) : 1f;
		
		if (mBattleScene.getRandomValue() <= factor)
		{
			float atk = (pSkill.ContainsKey("atk") ? Parser.JsonParse<float>(pSkill["atk"]) : 0f) * param;
			float def = (pSkill.ContainsKey("def") ? Parser.JsonParse<float>(pSkill["def"]) : 0f) * param;
			float rec = (pSkill.ContainsKey("rcv") ? Parser.JsonParse<float>(pSkill["rcv"]) : 0f) * param;
			float cri = (pSkill.ContainsKey("cri") ? Parser.JsonParse<float>(pSkill["cri"]) : 0f) * param;
			float criDamage = (pSkill.ContainsKey("criDamage") ? Parser.JsonParse<float>(pSkill["criDamage"]) : 0f) * param;
			float range = (pSkill.ContainsKey("range") ? Parser.JsonParse<float>(pSkill["range"]) : 0f) * param;
			float heal = (pSkill.ContainsKey("heal") ? Parser.JsonParse<float>(pSkill["heal"]) : 0f) * param;
			float healFix = (pSkill.ContainsKey("healFix") ? Parser.JsonParse<float>(pSkill["healFix"]) : 0f) * param;
			float damageDown = (pSkill.ContainsKey("damageDown") ? Parser.JsonParse<float>(pSkill["damageDown"]) : 0f) * param;
			float deBlock = (pSkill.ContainsKey("deBlock") ? Parser.JsonParse<float>(pSkill["deBlock"]) : 0f) * param;

			// atkReal and defReal are not multiplied by param, unlike the other stats.
			float atkReal = pSkill.ContainsKey("atkReal") ? Parser.JsonParse<float>(pSkill["atkReal"]) : 0f;
			float defReal = pSkill.ContainsKey("defReal") ? Parser.JsonParse<float>(pSkill["defReal"]) : 0f;

			mRealNumAtk += atkReal;
			mRealNumDef += defReal;

			// The first icon call shows the real-number additions. The second one below shows the
			// multiplier changes.
			showStatusIcon (0f, atkReal, defReal, 0f, 0f, 0f, 0f);



			mRoundPassiveBuffAtk += atk;
			mRoundPassiveBuffDef += def;
			mRoundPassiveBuffRec += rec;
			mRoundPassiveBuffRange += range;
			mRoundPassiveBuffRange2 += range;
			// Crit chance is stored on a ×100 scale, so cri 0.05 with param 2 adds 10. range is
			// added to both range fields.
			mRoundPassiveBuffCriticalChance += (cri * 100f);
			mRoundPassiveBuffCriticalDamage += criDamage;
            blocknum += deBlock;

            if (damageDown > 0)
            {
                // The six zero slots are created on first use. The element key defaults to 0 and
                // must lie between 0 and 5, since only six slots exist.
                if (mRoundPassiveBuffDamageReduce == null)
                {
                    mRoundPassiveBuffDamageReduce = new List<ObscuredFloat>();
                }
                if (mRoundPassiveBuffDamageReduce.Count == 0)
                {
                    for (int i = 0; i < 6; i++)
                    {
                        mRoundPassiveBuffDamageReduce.Add(0f);
                    }
                }
                int element = pSkill.ContainsKey("element") ? Parser.JsonParse<int>(pSkill["element"]) : 0;
                mRoundPassiveBuffDamageReduce[element] += damageDown;
            }
			showStatusIcon (0f, atk, def, rec, cri, criDamage, range);
            if (range != 0f)
            {
                // A range change refreshes the displayed range at once.
                UpdateDisplayRange();
            }
            if (heal > 0)
            {
                // heal is a ratio of recover and takes priority. healFix is a flat amount that is
                // used only when heal is not positive.
                ApplyHeal(heal * recover,true);
            }
            else if (healFix > 0)
            {
                ApplyHeal(healFix,true);
            }
            return true;
        }
        return false;
    }
}
