/*
 * Turns each unit's passive skills into combat effects. Each skill's settings sit in a nested
 * string-keyed dictionary in PassiveSkills.param, and each method reads only the keys it handles:
 * extra hits and damage bonuses when attacking, buffs for units in range, statuses and follow-up
 * hits after damage is reported, chain lightning between teammates, and buffs based on nearby
 * allies. Most effects first pass checkCanApplyPassive, which filters a unit by element, size,
 * race, attack type or character ID. Chance checks compare mBattleScene.getRandomValue with a
 * configured value. Chain damage keeps its visited units in passiveMonsterChainList or
 * passiveHeroChainList across recursive calls and empties them before returning.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract partial class Coins : BattleObject {
#region passive

	/// <summary>
	/// Runs this unit's attack-time passives against target and returns the damage to use. A target
	/// that is not Coins gets its damage back unchanged. Some passives deal a separate hit through
	/// target.Attacked. Others add to TotalPassiveSkillDuffDamge, a field on this object, instead
	/// of changing the returned value here.
	/// </summary>
	public float sourceAttackPassive(BattleObject target, Coins source, ObscuredFloat damage)
	{
		if (target is Coins)
		{
			float totalStatusDamge = 0;
            // Every passive is checked for every key, so several skills with the same key stack.
            foreach (PassiveSkills pskill in passiveList)
            {
				Dictionary<string, object> data = (Dictionary<string, object>)pskill.param;
				if (data.ContainsKey("lowerHpExtraAttack"))
				{
					Dictionary<string, object> ldict = (Dictionary<string, object>)data["lowerHpExtraAttack"];
					if (checkCanApplyPassive(this, ldict))
					{
						// lowerHp is a fraction of max HP and percentDamage a fraction of max HP,
						// both defaulting to 0.
						float lowerHp = JsonParse<float>(ldict.ContainsKey("lowerHp") ? ldict["lowerHp"] : (object)0);
						float percentDamage = JsonParse<float>(ldict.ContainsKey("percentDamage") ? ldict["percentDamage"] : (object)0);
						// Example: target at 250 of 1000 HP gives 0.25; with lowerHp 0.3 it
						// passes, and percentDamage 0.1 deals a separate hit of 100.
						if ((float)target.hP / (float)target.maxHP <= lowerHp)
						{
							float damagereplace = target.maxHP*percentDamage;
							target.Attacked(Nature.Element.NO, damagereplace, false, ((Coins)target).isBlock(), true);
						}
					}
				}
				if (data.ContainsKey("atkBuffByTargetStatusCount"))
				{
					Dictionary<string, object> statusCountdict = (Dictionary<string, object>)data["atkBuffByTargetStatusCount"];
					if (checkCanApplyPassive(this, statusCountdict))
					{
						// perbuff defaults to 1 when the skill gives no param.
						float perbuff = JsonParse<float>(statusCountdict.ContainsKey("param") ? statusCountdict["param"] : (object)1);
						// Only Monster targets count; a hero target adds nothing even when it has
						// statuses.
						if (target is Monster && (target as Monster).statusList.Count > 0)
						{
							// Adds perbuff once per status, so 3 statuses with perbuff 0.05 add
							// 0.15.
							for (int i = 0; i < (target as Monster).statusList.Count; i++)
							{
								TotalPassiveSkillDuffDamge += perbuff;
							}
						}
							
					}
				}

				if (data.ContainsKey("eleDamageBuff"))
				{
					Dictionary<string, object> eleDamageBuff = (Dictionary<string, object>)data["eleDamageBuff"];
					// This filter is checked against the target, not this unit, so the ele, race
					// and other filter fields here describe the enemy.
					if (checkCanApplyPassive((Coins)target as Coins, eleDamageBuff))
					{
						float perbuff = JsonParse<float>(eleDamageBuff.ContainsKey("buffPer") ? eleDamageBuff["buffPer"] : (object)0);
						TotalPassiveSkillDuffDamge += perbuff;
					}
				}
				if (data.ContainsKey("ignoreDefDmg"))
				{
					Dictionary<string, object> data_ignoreDefDmg = (Dictionary<string, object>)data["ignoreDefDmg"];
					if (checkCanApplyPassive(this, data_ignoreDefDmg))
					{
						// eleDmg has no default; the key must be present or the dictionary lookup
						// throws.
						Nature.Element enemyElement = (Nature.Element)JsonParse<int>(data_ignoreDefDmg["eleDmg"]);
						float ignoreDefDmg_chance = JsonParse<float>(data_ignoreDefDmg.ContainsKey("chance") ? data_ignoreDefDmg["chance"] : (object)0);
						float ignoreDefDmg_dmgPer = JsonParse<float>(data_ignoreDefDmg.ContainsKey("dmgPer") ? data_ignoreDefDmg["dmgPer"] : (object)0);
						if (mBattleScene.getRandomValue() <= ignoreDefDmg_chance)
						{
							float atk = getAtk(source);
							// Raises the attacker's value by dmgPer: getAtk 200 with dmgPer 0.5
							// gives a separate hit of 300 in the configured element.
							atk += atk * ignoreDefDmg_dmgPer;
							target.Attacked(enemyElement, atk, false, ((Coins)target).isBlock(), true);
						}
					}
				}
			}
			if (totalStatusDamge > 0)
			{
				damage = (float)damage + (float)damage * ((Monster)target).statusList.Count * totalStatusDamge;
			}
		}
		return damage;
	}

	/// <summary>
	/// Adds each buffTargetInRange passive of this hero to every living monster in the hero's
	/// range. The additions pile onto the monsters' round buff fields, and nothing here takes them
	/// back.
	/// </summary>
	public void inMonsterRangeBuffPassive(List<Monster> targets)
	{
        if (targets != null) {
		    foreach(Monster monster in targets)
            {
				// getMonsterInRange is read from this unit as a Heros, so membership is decided by
				// the hero's range, not the monster's.
				if((this as Heros).getMonsterInRange().Contains(monster) && !monster.isDie() && this is Heros)
                {
					foreach(PassiveSkills pskill in passiveList)
                    {
						Dictionary<string,object> data = (Dictionary<string,object>)pskill.param;
						if(data.ContainsKey("buffTargetInRange"))
                        {
							Dictionary<string, object> cdata = (Dictionary<string,object>) data["buffTargetInRange"];
							float buffAtk = cdata.ContainsKey("atk") ? JsonParse<float>(cdata["atk"]) : 0;
							float buffDef = cdata.ContainsKey("def") ? JsonParse<float>(cdata["def"]) : 0;
							float buffCri = cdata.ContainsKey("cri") ? JsonParse<float>(cdata["cri"]) : 0;
							float buffDeBlock = cdata.ContainsKey("deBlock") ? JsonParse<float>(cdata["deBlock"]) : 0;
							// Each call adds again with +=, so calling twice in one round applies
							// the buff twice.
							monster.blocknum += buffDeBlock;
							monster.mRoundPassiveBuffAtk += buffAtk;
							monster.mRoundPassiveBuffDef += buffDef;

							// cri is a fraction and the crit field is in percent: 0.15 becomes 15.
							monster.mRoundPassiveBuffCriticalChance += (buffCri*100);
							float buffAtkReal = cdata.ContainsKey("atkReal") ? JsonParse<float>(cdata["atkReal"]) : 0;
							float buffDefReal = cdata.ContainsKey("defReal") ? JsonParse<float>(cdata["defReal"]) : 0;
							monster.mRealNumAtk += buffAtkReal;
							monster.mRealNumDef += buffDefReal;
							// Two icon calls, the first for the flat atkReal and defReal amounts,
							// the second for the relative atk, def and cri amounts.
							monster.showStatusIcon(0, buffAtkReal, buffDefReal, 0, 0, 0, 0);
							//RCV cannnot apply in monster
							monster.showStatusIcon(0, buffAtk, buffDef, 0, buffCri, 0, 0);
						}
					}
                }
            }
        }
	}

	/// <summary>
	/// Single-monster version. Here range is checked from the monster's side, through
	/// target.getHeroInRange containing this unit.
	/// </summary>
	public void inMonsterRangeBuffPassive(Monster target)
	{
		if (target != null && target.getHeroInRange().Contains(this as Heros) && !target.isDie()&& target is Coins)
		{
			foreach (PassiveSkills pskill in passiveList)
			{
				Dictionary<string, object> data = (Dictionary<string, object>)pskill.param;
				if (data.ContainsKey("buffTargetInRange"))
				{
					Dictionary<string, object> cdata = (Dictionary<string, object>)data["buffTargetInRange"];
					float buffAtk = cdata.ContainsKey("atk") ? JsonParse<float>(cdata["atk"]) : 0;
					float buffDef = cdata.ContainsKey("def") ? JsonParse<float>(cdata["def"]) : 0;
					float buffCri = cdata.ContainsKey("cri") ? JsonParse<float>(cdata["cri"]) : 0;
					float buffDeBlock = cdata.ContainsKey("deBlock") ? JsonParse<float>(cdata["deBlock"]) : 0;
					target.blocknum += buffDeBlock;
					target.mRoundPassiveBuffAtk += buffAtk;
					target.mRoundPassiveBuffDef += buffDef;

					target.mRoundPassiveBuffCriticalChance += (buffCri * 100);
					float buffAtkReal = cdata.ContainsKey("atkReal") ? JsonParse<float>(cdata["atkReal"]) : 0;
					float buffDefReal = cdata.ContainsKey("defReal") ? JsonParse<float>(cdata["defReal"]) : 0;
					target.mRealNumAtk += buffAtkReal;
					target.mRealNumDef += buffDefReal;
					target.showStatusIcon(0, buffAtkReal, buffDefReal, 0, 0, 0, 0);
					//RCV cannnot apply in monster
					target.showStatusIcon(0, buffAtk, buffDef, 0, buffCri, 0, 0);
				}
			}
		}
	}

	/// <summary>
	/// Mirror case for a monster owner. Every spawned, living hero whose monster range contains
	/// this monster gets the buffTargetInRange values.
	/// </summary>
	public void inHeroRangeBuffPassive(List<Heros> heros)
	{
        if (heros != null)
        {
            foreach (Heros h in heros)
            {
                // Heroes not yet spawned are skipped even when they are in range.
                if (h != null && h.getMonsterInRange().Contains(this as Monster) && !h.isDie() && h.spawned)
                {
                    foreach (PassiveSkills pskill in passiveList)
                    {
                        Dictionary<string,object> data = (Dictionary<string,object>)pskill.param;
                        if (data.ContainsKey("buffTargetInRange"))
                        {
                            Dictionary<string,object> cdata = (Dictionary<string,object>) data["buffTargetInRange"];
							float buffAtk = cdata.ContainsKey("atk") ? JsonParse<float>(cdata["atk"]) : 0;
							float buffDef = cdata.ContainsKey("def") ? JsonParse<float>(cdata["def"]) : 0;
							float buffCri = cdata.ContainsKey("cri") ? JsonParse<float>(cdata["cri"]) : 0;
							float buffDeBlock = cdata.ContainsKey("deBlock") ? JsonParse<float>(cdata["deBlock"]) : 0;
							
							h.blocknum += buffDeBlock;
							h.mRoundPassiveBuffAtk += buffAtk;
							h.mRoundPassiveBuffDef += buffDef;

							h.mRoundPassiveBuffCriticalChance += (buffCri*100);
							float buffAtkReal = cdata.ContainsKey("atkReal")? JsonParse<float>(cdata["atkReal"]):0 ;
							float buffDefReal = cdata.ContainsKey("defReal")? JsonParse<float>(cdata["defReal"]):0 ;
							h.mRealNumAtk += buffAtkReal;
							h.mRealNumDef += buffDefReal;
							h.showStatusIcon(0, buffAtkReal, buffDefReal, 0, 0, 0, 0);
							h.showStatusIcon(0, buffAtk, buffDef, 0, buffCri, 0, 0);
						}
					}
                }
            }
        }
	}

	/// <summary>
	/// Single-hero version of the method above, with the same spawned, alive and range checks.
	/// </summary>
	public void inHeroRangeBuffPassive(Heros hero)
	{
		if (hero != null && hero.getMonsterInRange().Contains(this as Monster) && !hero.isDie() && hero.spawned)
		{
			foreach (PassiveSkills pskill in passiveList)
			{
				Dictionary<string, object> data = (Dictionary<string, object>)pskill.param;
				if (data.ContainsKey("buffTargetInRange"))
				{
					Dictionary<string, object> cdata = (Dictionary<string, object>)data["buffTargetInRange"];
					float buffAtk = cdata.ContainsKey("atk") ? JsonParse<float>(cdata["atk"]) : 0;
					float buffDef = cdata.ContainsKey("def") ? JsonParse<float>(cdata["def"]) : 0;
					float buffCri = cdata.ContainsKey("cri") ? JsonParse<float>(cdata["cri"]) : 0;
					float buffDeBlock = cdata.ContainsKey("deBlock") ? JsonParse<float>(cdata["deBlock"]) : 0;

					hero.blocknum += buffDeBlock;
					hero.mRoundPassiveBuffAtk += buffAtk;
					hero.mRoundPassiveBuffDef += buffDef;

					hero.mRoundPassiveBuffCriticalChance += (buffCri * 100);
					float buffAtkReal = cdata.ContainsKey("atkReal") ? JsonParse<float>(cdata["atkReal"]) : 0;
					float buffDefReal = cdata.ContainsKey("defReal") ? JsonParse<float>(cdata["defReal"]) : 0;
					hero.mRealNumAtk += buffAtkReal;
					hero.mRealNumDef += buffDefReal;
					hero.showStatusIcon(0, buffAtkReal, buffDefReal, 0, 0, 0, 0);
					hero.showStatusIcon(0, buffAtk, buffDef, 0, buffCri, 0, 0);
				}
			}

		}
	}

	/// <summary>
	/// Runs after this unit's hit on target is reported. It handles in order the flat attack reset,
	/// chance-based statuses, removal of the random attack buff, the three-hit crit shield, a
	/// splash hit, marking and a configured status.
	/// </summary>
	protected virtual void afterReportDoDamageOn(BattleObject target,bool isCri,bool isBlock)
    {
		// A positive flat attack bonus lasts for one reported hit and is zeroed here. A zero or
		// negative value is left as it is.
		if ((float)mRealNumAtk > 0) {
			
			mRealNumAtk = 0;
		}
		foreach (PassiveSkills pskill in passiveList)
		{
			Dictionary<string, object> data = (Dictionary<string, object>)pskill.param;
			if (data.ContainsKey("valueBuffAddStatus"))
			{
				Dictionary<string, object> extraDamgebydefenceddic = (Dictionary<string, object>)data["valueBuffAddStatus"];
				float factor = JsonParse<float>(extraDamgebydefenceddic.ContainsKey("factor")? extraDamgebydefenceddic["factor"]:(object)0);
				int status = JsonParse<int>(extraDamgebydefenceddic.ContainsKey("statusId") ? extraDamgebydefenceddic["statusId"] : (object)0);
				// The filter is checked against this unit, then the roll must be at most factor. A
				// missing factor defaults to 0.
				if (checkCanApplyPassive(this, extraDamgebydefenceddic) && mBattleScene.getRandomValue() <= factor)
				{
					(target as Coins).AddStatus(this, (CoinsStatus.status)status, 3);
				}
			}
		}
		// When the Heros flag weinrandatk is set, each randomAtkbuffPer passive subtracts its atk
		// value from mRoundPassiveBuffAtk, and the flag is cleared. The loop does not recheck the
		// flag, so several such passives each subtract.
		if(this is Heros && (this as Heros).weinrandatk)
        {
			foreach (PassiveSkills pskill in passiveList)
			{
				Dictionary<string, object> data = (Dictionary<string, object>)pskill.param;
				if (data.ContainsKey("randomAtkbuffPer"))
				{
					Dictionary<string, object> randomAtkbuffPerdic = (Dictionary<string, object>)data["randomAtkbuffPer"];

					float randomAtkbuffPerfactor = JsonParse<float>(randomAtkbuffPerdic.ContainsKey("atk")? randomAtkbuffPerdic["atk"]:(object)0);
					
					mRoundPassiveBuffAtk -= randomAtkbuffPerfactor;
					(this as Heros).weinrandatk = false;
				}
			}
		}
		foreach (PassiveSkills pskill in passiveList)
		{
			Dictionary<string, object> data = (Dictionary<string, object>)pskill.param;
			if (data.ContainsKey("threeHitShidel"))
			{
				Dictionary<string, object> threeHitShildeldic = (Dictionary<string, object>)data["threeHitShidel"];
				float factor = threeHitShildeldic.ContainsKey("factor")? JsonParse<float>(threeHitShildeldic["factor"]):1;

				
				// On a crit the shield arms once and sets threeCriDmgNull so later crits do
				// nothing more. Any non-crit hit clears threeCriDmgNull, so the next crit can arm
				// it again.
				if (IsThreeHit)
                {
					if (isCri)
                    {
						if (!threeCriDmgNull)
                        {
							threeCriDmgNull = true;
							threeHitArm = true;
							showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_spd_up");
						}
                    }
                    else
                    {
						threeCriDmgNull = false;
                    }
                }
			}

			if (data.ContainsKey("randomAttackInTargetRange"))
			{
				Dictionary<string, object> randomAttackInTargetRangedic = (Dictionary<string, object>)data["randomAttackInTargetRange"];
				if (checkCanApplyPassive(this, randomAttackInTargetRangedic))
				{
					float factor = randomAttackInTargetRangedic.ContainsKey("factor")? JsonParse<float>(randomAttackInTargetRangedic["factor"]):1;
					float atk = randomAttackInTargetRangedic.ContainsKey("atk")? JsonParse<float>(randomAttackInTargetRangedic["atk"]):1;
					
					// factor and atk default to 1 here, unlike most other passives in this file,
					// which default to 0.
					if (mBattleScene.getRandomValue() <= factor)
					{
						// Candidates are the target's own teammates in MIDDLE circle range. A
						// target that is not hero, monster or boss leaves the list empty.
						List<Coins> coinsNList = new List<Coins>();
						if(target.battleObjectType == BattleObject.BattleObjectType.HERO)
                        {
							coinsNList = (target as Heros).getTeamateInCircleRange(SuperSkillRange.MIDDLE);
						}else if(target.battleObjectType == BattleObject.BattleObjectType.MONSTER || target.battleObjectType == BattleObject.BattleObjectType.BOSS)
						{
							coinsNList = (target as Monster).getTeamateInCircleRange(SuperSkillRange.MIDDLE);
						}
						
						// The struck target is removed so the splash lands on a different unit.
						coinsNList.Remove(target as Coins);
						if (coinsNList.Count>0)
                        {
							Coins closest= coinsNList[0];
							// Chooses the candidate nearest to this attacker, not to the target,
							// using 2D distance between transforms.
							for (int i = 0; i < coinsNList.Count; i++)
							{
								float closestdis = Vector2.Distance(closest.transform.position, transform.position);
								float nextdis = Vector2.Distance(coinsNList[i].transform.position, transform.position);
								if(nextdis < closestdis)
                                {
									closest = coinsNList[i];
								}
							}
							// Splash damage is (attack × atk)² / (target.defence × 5), using the
							// original target's defence. Example: attack 100, atk 0.5 gives 50, so
							// 2500 / (50 × 5) = 10.
							float atkNew = attack * atk;
							AttackEffectController.getInstance().playEffectByPath("EffectsFX/Prefabs/BattleAttack/NormalAttack/Range/LongAttackLight_passive", closest.transform.position, 3f, null);
							closest.Attacked(Nature.Element.NO, atkNew * atkNew / (target.defence*5), false, false, true);
							// Adds the splashed unit to the battle camera's targets so it stays in
							// view.
							BattleFieldCamera.getInstance().addTarget(closest.transform);
						}
					}
				}
			}
			if (data.ContainsKey("percentCanMarking"))
			{
				Dictionary<string, object> percentCanMarkingdata = (Dictionary<string, object>)data["percentCanMarking"];

				float atkPercent = JsonParse<float>(percentCanMarkingdata.ContainsKey("atkPercent")? percentCanMarkingdata["atkPercent"]:0);
				float markingFactor = JsonParse<float>(percentCanMarkingdata.ContainsKey("markingFactor")? percentCanMarkingdata["markingFactor"]:0);
				int markingElement = JsonParse<int>(percentCanMarkingdata.ContainsKey("markingElement")? percentCanMarkingdata["markingElement"]:0);
				// The roll is compared with atkPercent directly. markingFactor and markingElement
				// go into the MARKING status placed on the target.
				if (checkCanApplyPassive(this, percentCanMarkingdata) && mBattleScene.getRandomValue() <= atkPercent)
				{
					((Coins)target).AddStatus(this, CoinsStatus.status.Marking, new SuperSkillStatus(SuperSkillStatusType.MARKING, 0, markingFactor, (Nature.Element)markingElement, 1f, string.Empty, 0f, 0f, 0, 0, 0, 0), Nature.Element.NO, false);
				}
			}
			if (data.ContainsKey("atkStatus"))
			{
				Dictionary<string, object> statusdata = (Dictionary<string, object>)data["atkStatus"];

				float factor = JsonParse<float>(statusdata.ContainsKey("factor") ? statusdata["factor"] : 0);
				CoinsStatus.status state = (CoinsStatus.status)JsonParse<int>(statusdata.ContainsKey("param1") ? statusdata["param1"] : 0);
				SuperSkillStatusType type = (SuperSkillStatusType)JsonParse<int>(statusdata.ContainsKey("param2") ? statusdata["param2"] : 0);
				int param3 = JsonParse<int>(statusdata.ContainsKey("param3") ? statusdata["param3"] : 0);
				float param4 = JsonParse<float>(statusdata.ContainsKey("param4") ? statusdata["param4"] : 0);
				// factor is given in percent, so 25 becomes a 0.25 chance. param4 is also divided
				// by 100 before it goes into the status.
				float rate = factor / 100f;
				float random = mBattleScene.getRandomValue();
                bool rateless = random <= rate;
				if (checkCanApplyPassive(this, statusdata) && rateless)
				{
					Coins coinsreget = (Coins)target;

					coinsreget.AddStatus(this, state, new SuperSkillStatus(type, param3, param4 / 100f, Nature.Element.NO, 0f, string.Empty, 0f, 0f, 0, 0, 0, 0), Nature.Element.NO, false);
				}
			}
		}

	}
#endregion


#region buffPassive random
	/// <summary>
	/// Lightning that hops between the target's teammates. Each hop deals damge × atk to the first
	/// chain-range teammate not yet hit, then recurses with that amount × buffDownNext as the new
	/// damge. Example: damge 100, atk 0.5, buffDownNext 0.8 gives hits of 50, 20 and 8.
	/// </summary>
	public void passiveChainDamage(BattleObject target,float atk ,float buffDownNext,float damge)
    {
		
		// A missing or non-surviving target ends the chain without a hit.
		if (target != null && target.surival)
        {
			if (target.battleObjectType == BattleObject.BattleObjectType.MONSTER || target.battleObjectType == BattleObject.BattleObjectType.BOSS)
			{
				Monster mtarget = null;
				List<Monster> monsterChainList = (target as Monster).GetTeamateInRangeChain();

				for (int i = 0; i < monsterChainList.Count; i++)
				{
					if (!passiveMonsterChainList.Contains(monsterChainList[i]))
					{
						mtarget = monsterChainList[i];
						break;
					}
				}
				// mtarget is set only to a unit not yet hit. If every unit in range is already in
				// the list, or none is in range, mtarget stays null.
				if (passiveMonsterChainList.Count < 4 && mtarget != null)
				{
					float chainDamage = damge * atk;
					mtarget.Attacked(Nature.Element.NO, chainDamage, false, false, true);
					attackEffectController.PlayEffect("EffectsFX/Prefabs/thunder_hit_passive", 0.5f, mtarget.transform);
					AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/PassiveSkill_lightening");
					chainDamage *= buffDownNext;
					passiveMonsterChainList.Add(mtarget);
					passiveChainDamage(mtarget, atk, buffDownNext, chainDamage);
				}

				// Each level reports the list to the camera and clears it after deeper hops
				// return, so the list is empty once the outermost call ends.
				BattleFieldCamera.getInstance().objectAttack(this, Common.convertMonsterToBattleObject(passiveMonsterChainList));
				passiveMonsterChainList.Clear();
			}
			else if (target.battleObjectType == BattleObject.BattleObjectType.HERO || target.battleObjectType == BattleObject.BattleObjectType.SUMMON)
			{
				Heros htarget = null;
				// Here htarget is set on every pass. The loop leaves it at the first hero not yet
				// hit, or at the last hero when all were hit, and the size comparison below takes
				// the place of a null check.
				List<Heros> heroChainList = (target as Heros).GetTeamateInRangeChain();

				for (int i = 0; i < heroChainList.Count; i++)
				{
					htarget = heroChainList[i];
					if (!passiveHeroChainList.Contains(htarget))
					{
						break;
					}
				}
				// Equal sizes, including an empty chain list with an empty visited list, stop the
				// chain.
				if (passiveHeroChainList.Count < 4 && heroChainList.Count != passiveHeroChainList.Count)
				{
					float chainDamage = damge * atk;
					htarget.Attacked(Nature.Element.NO, chainDamage, false, false, true);
					attackEffectController.PlayEffect("EffectsFX/Prefabs/thunder_hit_passive", 0.5f, htarget.transform);
					AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/PassiveSkill_lightening");
					chainDamage *= buffDownNext;
					passiveHeroChainList.Add(htarget);
					passiveChainDamage(htarget, atk, buffDownNext, chainDamage);
				}

				BattleFieldCamera.getInstance().objectAttack(this, Common.convertHeroToBattleObject(passiveHeroChainList));
				passiveHeroChainList.Clear();
			}
		}
		
	}


	/// <summary>
	/// Returns null at this level. afterReportDoDamageOn uses the result as a list right away, so
	/// it relies on the value returned by the Heros or Monster version.
	/// </summary>
	public virtual List<Coins> getTeamateInCircleRange(SuperSkillRange rangeSize)
    {
		return null;
    }

	/// <summary>
	/// Returns whether coin meets every filter present in data. No filter keys means true.
	/// </summary>
	public bool checkCanApplyPassive(Coins coin, Dictionary<string, object> data)
	{
		if (data.ContainsKey("ele"))
		{
			// An ele of 0 means any element. Otherwise the element must equal coin.element.
			Nature.Element e = (Nature.Element)JsonParse<int>(data["ele"]);
			if (e != 0 && e != coin.element)
			{
				return false;
			}
		}
		if (data.ContainsKey("size"))
		{
			// size has no wildcard; any size present must match coin.cSize exactly.
			int size = JsonParse<int>(data["size"]);
			if (size != (int)coin.cSize)
			{
				return false;
			}
		}
		if (data.ContainsKey("race"))
		{
			// race 0 means any race, as with element.
			Race race = (Race)JsonParse<int>(data["race"]);
			if (race != 0 && race != coin.race)
			{
				return false;
			}
		}
		if (data.ContainsKey("type"))
		{
			// AttackType.NO means any attack type.
			AttackType type = (AttackType)JsonParse<int>(data["type"]);
			if (type != AttackType.NO && type != coin.attackType)
			{
				return false;
			}
		}
		// ID is checked last, so earlier filters can still reject. A coin passes if its
		// mCharacterID is in the list, and an empty list rejects every coin.
		if (data.ContainsKey("ID"))
		{
			List<object>cid = (List<object>)data["ID"];
			foreach (object o in cid)
            {
				if (coin.mCharacterID == JsonParse<int>(o))
				{
					return true;
				}
			}
			return false;
		}
		return true;
	}
#endregion

#region Buff Passive

	/// <summary>
	/// Applies team-based passives using one list from GetTeamateInRange. In every branch this unit
	/// and null entries are skipped.
	/// </summary>
	public void checkTeamInRangeBuffPassive()
    {
		List<Coins> list = GetTeamateInRange();
		foreach (PassiveSkills pskill in passiveList)
		{
			Dictionary<string, object> data = (Dictionary<string, object>)pskill.param;
			if (data.ContainsKey("teamInRangeBuff"))
			{
				Dictionary<string, object> dcdata = (Dictionary<string, object>)data["teamInRangeBuff"];
				// Collects qualifying teammates so passiveBuff can scale by their count. It still
				// runs with a count of 0 when none qualify.
				List<Coins> coinInRange = new List<Coins>();
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != null && list[i] != this && checkCanApplyPassive(list[i], dcdata))
						coinInRange.Add(list[i]);
				}
				
				passiveBuff(dcdata, coinInRange.Count);
			}
			if (data.ContainsKey("buffTeamInRange"))
			{
				Dictionary<string, object> dcdata = (Dictionary<string, object>)data["buffTeamInRange"];
				for (int i = 0; i < list.Count; i++)
				{
					// Each teammate must pass the filter and Ranger.CheckInRange. Each then gets
					// passiveBuff with count 1, and SP only when this unit is a hero.
					if (list[i] != null && list[i] != this && checkCanApplyPassive(list[i], dcdata) && Ranger.CheckInRange(this, list[i]))
                    {
						int sp = JsonParse<int>(dcdata.ContainsKey("addSP") ? dcdata["addSP"] : (object)0);
						list[i].passiveBuff(dcdata, 1);
						if(this is Heros)
                        	(list[i] as Heros).GainSP(sp);
					}
				}
			}
			// Sums percentages of qualifying teammates' stats into one total, which then buffs
			// this unit's own passive atk and def.
			if (data.ContainsKey("getValueFromTeamate"))
			{
				Dictionary<string, object> dcdata = (Dictionary<string, object>)data["getValueFromTeamate"];

				float atk = JsonParse<float>(dcdata.ContainsKey("atk")? dcdata["atk"]:(object)0);
				float def = JsonParse<float>(dcdata.ContainsKey("def")?dcdata["def"]:(object)0);
				float rev = JsonParse<float>(dcdata.ContainsKey("rcv")?dcdata["rcv"]:(object)0);
				float hp = JsonParse<float>(dcdata.ContainsKey("hp")?dcdata["hp"]:(object)0);

				float atkBuff = JsonParse<float>(dcdata.ContainsKey("buffAtk")?dcdata["buffAtk"]:(object)0);
				float defBuff = JsonParse<float>(dcdata.ContainsKey("buffDef")?dcdata["buffDef"]:(object)0);
				float total = 0;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != null && list[i] != this && checkCanApplyPassive(list[i], dcdata) && Ranger.CheckInRange(this, list[i]))
					{
						
						// Only positive percentages count, and each is divided by 100: atk 10 with
						// teammates at 300 and 500 attack adds 30 + 50 = 80.
						if (atk > 0)
						{
							total += (float)list[i].attack * (atk / 100);
						}
						if (def > 0)
						{
							total += (float)list[i].defence * (def / 100);
						}
						if (rev > 0)
						{
							total += (float)list[i].recover * (rev / 100);
						}
						if (hp > 0)
						{
							total += (float)list[i].hP * (hp / 100);
						}
					}
				}
				// With total 80 and buffAtk 0.5, mPassiveBuffAtk grows by 40. A total of 0 leaves
				// stats unchanged and shows no icon.
				if (total != 0)
				{
					mPassiveBuffAtk += total * (atkBuff);
					mPassiveBuffDef += total * (defBuff);
					
					showStatusIcon(0, atkBuff, defBuff, 0, 0, 0, 0);
				}
			}

			// Reverse of the branch above: the total comes from this unit's own stats, is worked
			// out once, and is added to each qualifying teammate.
			if (data.ContainsKey("setValueToTeamate"))
			{
				Dictionary<string, object> dcdata = (Dictionary<string, object>)data["setValueToTeamate"];

				float atk = JsonParse<float>(dcdata.ContainsKey("atk") ? dcdata["atk"] : (object)0);
				float def = JsonParse<float>(dcdata.ContainsKey("def") ? dcdata["def"] : (object)0);
				float rev = JsonParse<float>(dcdata.ContainsKey("rcv") ? dcdata["rcv"] : (object)0);
				float hp = JsonParse<float>(dcdata.ContainsKey("hp") ? dcdata["hp"] : (object)0);

				float atkBuff = JsonParse<float>(dcdata.ContainsKey("buffAtk") ? dcdata["buffAtk"] : (object)0);
				float defBuff = JsonParse<float>(dcdata.ContainsKey("buffDef") ? dcdata["buffDef"] : (object)0);
				float total = 0;
				// Example: own defence 400 with def 25 gives total 100. buffDef 0.2 then adds 20
				// to each teammate's mPassiveBuffDef.
				if (atk > 0)
				{
					total += (float)attack * (atk / 100);
				}
				if (def > 0)
				{
					total += (float)defence * (def / 100);
				}
				if (rev > 0)
				{
					total += (float)recover * (rev / 100);
				}
				if (hp > 0)
				{
					total += (float)hP * (hp / 100);
				}
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != null && list[i] != this && checkCanApplyPassive(list[i], dcdata) && Ranger.CheckInRange(this, list[i]))
					{
						list[i].mPassiveBuffAtk += total * (atkBuff);
						list[i].mPassiveBuffDef += total * (defBuff);
						
						list[i].showStatusIcon(0, atkBuff, defBuff, 0, 0, 0, 0);
					}
				}
			}
		}
	}


	#endregion
}
