/*
 * Applies a coin's passive skills at key points in a battle: after it moves, when it collides,
 * when it links with allies or enemies, and when it is hurt, killed or bound. Each passive keeps
 * its settings in a dictionary keyed by effect name, and every method scans passiveList for the
 * keys it handles. Most effects add to the mLinkBuff* multipliers or other link fields.
 * ResetLinkBuff puts these back to their base values, so a buff lasts only until the next reset.
 * The rest of the file handles hurt faces, death clean-up, the exploding death passive, status
 * removal, the bind effect and sorting targets by angle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract partial class Coins : BattleObject
{
    /// <summary>
    /// Adds up every after-move effect across all passives first and applies heal, attack, defence
    /// and range once at the end. This means each stat gets only one heal call and one status icon,
    /// however many passives add to it.
    /// </summary>
    public virtual void AfterMovePassive()
    {
        // Heal amount in HP points; the buff sums below are fractions added to multipliers that
        // ResetLinkBuff sets to 1.
        float healHp = 0;
        float buffAtk = 0;
        float buffDef = 0;
        float buffRange = 0;
        foreach (PassiveSkills skills in passiveList)
        {
            Dictionary<string, object> skillParam = (Dictionary<string, object>)skills.param;
            if (skillParam.ContainsKey("amHpRatio"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amHpRatio"];
                // Factors are percentages, and a missing factor counts as 0. For example, maxHP
                // 1000 with factor 10 adds 100 HP to the heal.
                float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                healHp += maxHP * (factor / 100);
            }
            if (skillParam.ContainsKey("amBuff"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amBuff"];
                if (checkCanApplyPassive(this, param))
                {
                    passiveBuff(param, 1);
                }
            }
            if (skillParam.ContainsKey("amHpRcv"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amHpRcv"];
                float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                // This heal scales with the coin's own recover stat rather than its max HP. For
                // example, recover 200 with factor 25 adds 50.
                healHp += recover * (factor / 100);
            }
            if (skillParam.ContainsKey("amAtkBuff"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amAtkBuff"];
                if (checkCanApplyPassive(this, param))
                {
                    float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                    // A factor of 20 adds 0.2 here. Once applied to the reset multiplier of 1,
                    // that gives 1.2 times attack.
                    buffAtk += (factor / 100);
                }
            }
            if (skillParam.ContainsKey("amDefBuff"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amDefBuff"];
                if (checkCanApplyPassive(this, param))
                {
                    float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                    buffDef += (factor / 100);
                }
            }
            if (skillParam.ContainsKey("amRangeBuff"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amRangeBuff"];
                float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                // Unlike the attack and defence buffs, the range buff has no checkCanApplyPassive
                // gate.
                buffRange += (factor / 100);
            }
            // Buffs every teammate returned by GetTeamateInRange. These values are used as given
            // and are not divided by 100, unlike the am* factors above.
            if (skillParam.ContainsKey("stopMoveRange"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["stopMoveRange"];
                float factorHeal = 0;
                float factorHp = 0;
                float factorAtk = 0;
                float factorDef = 0;
                float factorRec = 0;
                float factorCri = 0;
                float factorCriDamage = 0;
                float factorRange1 = 0;
                float factorRange2 = 0;
              
                if (param.ContainsKey("heal"))
                {
                    factorHeal += Parser.JsonParse<float>(param["heal"]);
                }
                if (param.ContainsKey("hp"))
                {
                    factorHp += Parser.JsonParse<float>(param["hp"]);
                }
                if (param.ContainsKey("atk"))
                {
                    factorAtk += Parser.JsonParse<float>(param["atk"]);
                }
                if (param.ContainsKey("def"))
                {
                    factorDef += Parser.JsonParse<float>(param["def"]);
                }
                if (param.ContainsKey("rcv"))
                {
                    factorRec += Parser.JsonParse<float>(param["rcv"]);
                }
                if (param.ContainsKey("cri"))
                {
                    factorCri += Parser.JsonParse<float>(param["cri"]);
                }
                if (param.ContainsKey("criDamage"))
                {
                    factorCriDamage += Parser.JsonParse<float>(param["criDamage"]);
                }
                // A plain "range" entry raises both range multipliers at once, while "range1" and
                // "range2" each raise only their own.
                if (param.ContainsKey("range"))
                {
                    float factor = Parser.JsonParse<float>(param["range"]);
                    factorRange1 += factor;
                    factorRange2 += factor;
                }
                if (param.ContainsKey("range1"))
                {
                    factorRange1 += Parser.JsonParse<float>(param["range1"]);
                }
                if (param.ContainsKey("range2"))
                {
                    factorRange2 += Parser.JsonParse<float>(param["range2"]);
                }
                // The base GetTeamateInRange returns null and this loop iterates its result, so a
                // coin type that uses stopMoveRange needs an override that returns a list.
                // getBattleObjectInRange can list the same ally up to three times, so a list built
                // from it may apply the buff more than once.
                List<Coins> list = GetTeamateInRange();
                foreach (Coins coin in list)
                {
                    if (coin != null)
                    {
                        coin.mLinkBuffHP += factorHp;
                        coin.mLinkBuffAtk += factorAtk;
                        coin.mLinkBuffDef += factorDef;
                        coin.mLinkBuffRec += factorRec;
                        coin.mLinkBuffCriticalChance += factorCri;
                        coin.mLinkBuffCriticalDamage += factorCriDamage;
                        coin.mLinkBuffRange += factorRange1;
                        coin.mLinkBuffRange2 += factorRange2;
                        if (factorHeal > 0)
                        {
                            // The heal combines both coins' recover stats before the raw factor is
                            // applied. For example, (100 + 60) × 0.5 gives 80.
                            float totalHeal = (recover + coin.recover) * factorHeal;
                            coin.ApplyHeal(totalHeal, true);
                        }
                    }
                }
            }
            if (skillParam.ContainsKey("randomHeroUpValue"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["randomHeroUpValue"];
                int count = Parser.JsonParse<int>(param.ContainsKey("count") ? param["count"] : (object)0);
                List<Heros> attackList = new List<Heros>();
                // Only heroes that are non-null, alive and active can be picked. The list goes
                // through BattleObject because that is the type the Common random helper works on.
                for (int i = 0; i < mBattleScene.heroesList.Count; i++)
                {
                    if (mBattleScene.heroesList[i] != null && !mBattleScene.heroesList[i].isDie() && mBattleScene.heroesList[i].gameObject.activeSelf)
                    {
                        attackList.Add(mBattleScene.heroesList[i]);
                    }
                }
                List<BattleObject> randomList = Common.convertHeroToBattleObject(attackList);
                randomList = Common.getRandomBattleObject(randomList, count);
                attackList = Common.convertBattleObjectToHero(randomList);

                foreach (Heros target in attackList)
                {
                    if (target == null)
                        continue;
                    // checkCanApplyPassive is given each picked hero as the target, so the
                    // condition is checked against that hero and not against this coin.
                    if (checkCanApplyPassive(target, param))
                    {
                        target.passiveBuff(param, 1);
                    }
                }
            }
            if (skillParam.ContainsKey("amStatus"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amStatus"];
                CoinsStatus.status status = (CoinsStatus.status)Parser.JsonParse<int>(param.ContainsKey("status") ? param["status"] : (object)0);
                // Sets only the link flag. The parsed status value is not stored.
                mLinkStatus = true;
            }

            if (skillParam.ContainsKey("amAddStatus"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amAddStatus"];
                amAddStatus = true;
            }
            
            if (skillParam.ContainsKey("amDamageDown"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["amDamageDown"];
                // The default is 1 when DownP is absent. The field is assigned, not added to, so
                // the last passive with this key sets the value.
                float DownP = Parser.JsonParse<float>(param.ContainsKey("DownP") ? param["DownP"] : (object)1);
                mLinkDamageDown = DownP;
            }
        }
        if (healHp > 0)
        {
            Heal(healHp, true);
        }
        // Buffs that cancel out to exactly 0 show no icon and leave the multiplier unchanged.
        if (buffAtk != 0)
        {
            if(buffAtk > 0)
                showStatusIcon(CoinsStatus.status.AtkUp);
            else
                showStatusIcon(CoinsStatus.status.AtkDown);
            mLinkBuffAtk += buffAtk;
        }
        if (buffDef != 0)
        {
            if(buffDef > 0)
                showStatusIcon(CoinsStatus.status.DefUp);
            else
                showStatusIcon(CoinsStatus.status.DefDown);
            mLinkBuffDef += buffDef;
        }
        if (buffRange != 0)
        {
            // A range icon appears only for a positive buff, but a negative sum is still added.
            // UpdateDisplayRange then redraws the range to match.
            if(buffRange > 0)
                showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_range_up");
            mLinkBuffRange += buffRange;
            UpdateDisplayRange();
        }
    }
    /// <summary>
    /// Base collision handling runs first, and then the collision passives fire once for each
    /// collision.
    /// </summary>
    protected override void OnColiEffect(Collision2D coll)
    {
        base.OnColiEffect(coll);
        linkAllPassive();
    }

    /// <summary>
    /// 记录步数 碰撞buff
    /// </summary>
    public void linkAllPassive()
    {
        // allCollisionBuff applies only when this coin is a hero and the round is in the hero
        // action state. In any other case a collision grants nothing.
        foreach (PassiveSkills skills in passiveList)
        {
            Dictionary<string, object> skillParam = (Dictionary<string, object>)skills.param;
            if (battleObjectType == BattleObjectType.HERO && mBattleScene.roundState == BattleProcess.RoundStates.HEROINACTION)
            {
                if (skillParam.ContainsKey("allCollisionBuff"))
                {
                    Dictionary<string, object> param = (Dictionary<string, object>)skillParam["allCollisionBuff"];
                    passiveBuff(param, 1);
                }
            }
        }
    }
    /// <summary>
    /// Applies this coin's linkEnemy passives to the given enemy coin. Unlike LinkPassive, each
    /// passive is applied right away instead of being summed first, so the enemy can get one icon
    /// per passive.
    /// </summary>
    public void LinkPassive_enemy(Coins coin)
    {
        foreach (PassiveSkills skills in passiveList)
        {
            Dictionary<string, object> skillParam = (Dictionary<string, object>)skills.param;
            if (skillParam.ContainsKey("linkEnemy"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["linkEnemy"];
                float atk = Parser.JsonParse<float>(param.ContainsKey("atk") ? param["atk"] : (object)0);
                float def = Parser.JsonParse<float>(param.ContainsKey("def") ? param["def"] : (object)0);
                // The list of chance-based statuses to add is null when the key is absent, and the
                // status block below is then skipped.
                List<object> status = Parser.JsonParse<List<object>>(param.ContainsKey("status") ? param["status"] : null);
                if (atk != 0)
                {
                    if(atk > 0)	
                        coin.showStatusIcon(CoinsStatus.status.AtkUp);
                    else
                        coin.showStatusIcon(CoinsStatus.status.AtkDown);
                    // atk and def are added to the enemy's multipliers as given, not divided by
                    // 100. A value of -0.1 lowers the enemy's attack multiplier by 0.1.
                    coin.mLinkBuffAtk += atk;
                }
                if (def != 0)
                {
                    if(def > 0)	
                        coin.showStatusIcon(CoinsStatus.status.DefUp);
                    else
                        coin.showStatusIcon(CoinsStatus.status.DefDown);
                    coin.mLinkBuffDef += def;
                }
                if (status != null)
                {
                    for (int i = 0; i < status.Count; i++)
                    {
                        // Each status entry is a dictionary. param1 is the status, param2 the
                        // skill status type, param3 an integer value and param4 a percentage, so
                        // param4 30 is passed as 0.3.
                        Dictionary<string, object> obj = (Dictionary<string, object>)status[i];
                        float factor = Parser.JsonParse<float>(obj.ContainsKey("factor") ? obj["factor"] : (object)0);
                        CoinsStatus.status theStatus = (CoinsStatus.status)Parser.JsonParse<int>(obj.ContainsKey("param1") ? obj["param1"] : (object)0);
                        SuperSkillStatusType statusType = (SuperSkillStatusType)Parser.JsonParse<int>(obj.ContainsKey("param2") ? obj["param2"] : (object)0);
                        int customValue = Parser.JsonParse<int>(obj.ContainsKey("param3") ? obj["param3"] : (object)0);
                        float value = Parser.JsonParse<float>(obj.ContainsKey("param4") ? obj["param4"] : (object)0);
                        
                        // Each entry rolls its own chance. For example, factor 30 succeeds when
                        // the random value is at most 0.3, so the enemy may end up with several of
                        // the listed statuses, one or none.
                        bool rate = mBattleScene.getRandomValue() <= factor / 100;
                        if (rate)
                        {
                            Coins c = coin;
                            c.AddStatus(this, theStatus, new SuperSkillStatus(statusType, customValue, value /100), Nature.Element.NO);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 范围内的victim
    /// </summary>
    /// <param name="coin"></param>
    public void LinkPassive(Coins coin)
    {
        // Sums heal, attack, defence, damage reduction and bounce over all passives, then applies
        // each one once to the linked coin.
        float healHp = 0;
        float buffAtk = 0;
        float buffDef = 0;
        float damagreReduce = 0;
        float bounce = 0;
        foreach (PassiveSkills skills in passiveList)
        {
            Dictionary<string, object> skillParam = (Dictionary<string, object>)skills.param;
            if (skillParam.ContainsKey("linkHpRcv"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["linkHpRcv"];
                float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                // Both coins' recover stats are added together before the percentage is applied.
                // For example, (120 + 80) × 25% gives 50, or 100 if Removestatus is set.
                float healThisrun= (coin.recover + recover) * (factor / 100);
                // Within one passive, linkHpRcv is read before linkRmStatus. So a status removed
                // by this same passive doubles only heals computed later, from later passives or
                // later calls while Removestatus is still true.
                if(Removestatus)
                {
                    healThisrun *= 2;
                }
                healHp += healThisrun;
            }

            if (skillParam.ContainsKey("linkRmStatus"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["linkRmStatus"];
                CoinsStatus.status status = (CoinsStatus.status)Parser.JsonParse<int>(param.ContainsKey("param1") ? param["param1"] : (object)0);
                bool healDouble = param.ContainsKey("HealDouble") ? Parser.JsonParse<bool>(param["HealDouble"]) : false;
                // Asking to remove any one of the three Stopped variants removes all three, if the
                // coin has them. Any other status removes only itself.
                if (status == CoinsStatus.status.Stopped || status == CoinsStatus.status.Stopped_Dark || status == CoinsStatus.status.Stopped_Light)
                {
                    if (coin.CheckContainStatus(CoinsStatus.status.Stopped))
                    {
                        coin.RemoveStatus(CoinsStatus.status.Stopped);
                        if(healDouble)
                        {
                            Removestatus = true;
                        }
                    }
                    if (coin.CheckContainStatus(CoinsStatus.status.Stopped_Dark))
                    {
                        coin.RemoveStatus(CoinsStatus.status.Stopped_Dark);
                         if(healDouble)
                        {
                            Removestatus = true;
                        }
                    }
                    if (coin.CheckContainStatus(CoinsStatus.status.Stopped_Light)){
                        coin.RemoveStatus(CoinsStatus.status.Stopped_Light);
                         if(healDouble)
                        {
                            Removestatus = true;
                        }
                    }
                }
                else
                {
                    if (coin.CheckContainStatus(status))
                    {
                        coin.RemoveStatus(status);
                         if(healDouble)
                        {
                            Removestatus = true;
                        }
                    }
                }
            }
            if (skillParam.ContainsKey("linkAtkBuff"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["linkAtkBuff"];
                float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                // This checks checkCanApplyPassive against this coin, not the linked coin, even
                // though the buff goes to the linked coin.
                if (checkCanApplyPassive(this, param))
                {
                    buffAtk += factor / 100;
                }
            }
            if (skillParam.ContainsKey("linkDefBuff"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["linkDefBuff"];
                float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                if (checkCanApplyPassive(this, param))
                {
                    buffDef += factor / 100;
                }
            }
            if (skillParam.ContainsKey("linkDamReduce"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["linkDamReduce"];
                float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                if (checkCanApplyPassive(this, param))
                {
                    // A factor of 15 adds 0.15. The total is stored on this coin's own
                    // mLinkDamageReduce further down, not on the linked coin.
                    damagreReduce += factor / 100;
                }
            }
            if (skillParam.ContainsKey("linkAtkBounce"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["linkAtkBounce"];
                float factor = Parser.JsonParse<float>(param.ContainsKey("factor") ? param["factor"] : (object)0);
                if (checkCanApplyPassive(this, param))
                {
                    bounce += factor / 100;
                }
            }
            if (skillParam.ContainsKey("upRangeBuff"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["upRangeBuff"];
                // The range value is used as given and raises both range multipliers of the linked
                // coin. The condition check here uses the linked coin as the target.
                float range = param.ContainsKey("range") ? Parser.JsonParse<float>(param["range"]) : 0 ;
                if(checkCanApplyPassive(coin, param))
                {
                    coin.mLinkBuffRange += range;
                    coin.mLinkBuffRange2 += range;
                    // Calls the numeric showStatusIcon overload with only the last argument,
                    // range, set. The same overload is used after a kill with atk, def and rcv in
                    // their own positions.
                    coin.showStatusIcon(0, 0, 0, 0, 0, 0, range);
                    if (range != 0)
                    {
                        coin.UpdateDisplayRange();
                    }
                }
            }
        }
        if (healHp > 0)
        {
            coin.Heal(healHp, true);
        }
        if (buffAtk != 0)
        {
            if(buffAtk > 0)	
                coin.showStatusIcon(CoinsStatus.status.AtkUp);
            else
                coin.showStatusIcon(CoinsStatus.status.AtkDown);
            coin.mLinkBuffAtk += buffAtk;
        }
        if (buffDef != 0)
        {
            if(buffDef > 0)	
                coin.showStatusIcon(CoinsStatus.status.DefUp);
            else
                coin.showStatusIcon(CoinsStatus.status.DefDown);
            coin.mLinkBuffDef += buffDef;
        }
        // Assigned instead of added to, so the value from this call replaces any earlier
        // reduction. Only positive totals are written.
        if (damagreReduce > 0)
        {
            mLinkDamageReduce = damagreReduce;
        }
        if (bounce > 0)
        {
            coin.showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_dmg_up");
            // The bounce sum goes to the linked coin's Plinkdmgbuff, along with a damage-up icon.
            coin.Plinkdmgbuff += bounce;
        }
    }

    /// <summary>
    /// Returns null in this class, so callers that iterate the result depend on an override.
    /// </summary>
    protected virtual List<Coins> GetTeamateInRange()
    {
        return null;
    }

    /// <summary>
    /// Returns each target in range once, twice when CheckInSweetDistance gives more than 1, and
    /// three times when it gives more than 2. Callers that act on every entry therefore hit closer
    /// targets more times.
    /// </summary>
    protected virtual List<BattleObject> getBattleObjectInRange(List<BattleObject> targetList)
    {
        List<BattleObject> teammateList = new List<BattleObject>();
        for (int i = 0; i < targetList.Count; i++)
        {
            if (Ranger.CheckInRange(this, targetList[i]))
            {
                teammateList.Add(targetList[i]);
                int sweetDis = Ranger.CheckInSweetDistance(this, targetList[i]);
                if(sweetDis > 1)
                {
                    teammateList.Add(targetList[i]);
                    if (sweetDis > 2)
                    {
                        teammateList.Add(targetList[i]);
                    }
                }
            }
        }
        return teammateList;
    }
    /// <summary>
    /// Puts the link multipliers back to 1 and the additive link values to 0, then redraws the
    /// range display so it no longer shows the removed range buff.
    /// </summary>
    public void ResetLinkBuff()
    {
        mLinkBuffHP = 1;
        mLinkBuffAtk = 1;
        mLinkBuffDef = 1;
        mLinkBuffRec = 1;

        mLinkBuffRange = 1;
        mLinkBuffRange2 = 1;
        mLinkBuffCriticalChance = 1;
        mLinkBuffCriticalDamage = 1;
        mLinkDamageReduce = 0;
        mLinkAttackBounce = 0;

        mLinkStatus = false;
        mLinkDamageDown = 0f;

        UpdateDisplayRange();
        // Counts down the after-kill buff. For example, with cdCount 2 set by a kill, the first
        // reset makes it 1, the second makes it 0, and the third calls ResetAfterKilledBuff.
        if (passiveBuffCd > 0)
        {
            passiveBuffCd--;
        }
        else
        {
            ResetAfterKilledBuff();
        }
    }    
    public virtual void actionAgain()
    {
    }
    #region Hurt animation and faces
    public virtual void PlayHurtAnimation()
    {
        SetHurtFace();
        tempAttackAnimator.PlayHurtAnim();
    }

    /// <summary>
    /// Stops any face coroutine already running, so a new hit restarts the one-second timer instead
    /// of two timers overlapping. It starts the coroutine only while the object is active, because
    /// Unity cannot run coroutines on an inactive object.
    /// </summary>
    public void SetHurtFace()
    {
        StopCoroutine("_SetHurtFace");
        if(gameObject.activeSelf)
            StartCoroutine("_SetHurtFace");
    }

    IEnumerator _SetHurtFace()
    {
        CoinsDisplayControl coinDisCon = GetComponent<Coins>().displayController;
        coinDisCon.SetFace(CoinsDisplayControl.FaceType.HURT);
        // The face goes back to normal only if nothing else changed it during the wait. Only then
        // is AfterHurt started.
        yield return new WaitForSeconds(1f);
        if (coinDisCon.currentFaceType == CoinsDisplayControl.FaceType.HURT)
        {
            coinDisCon.SetFace(CoinsDisplayControl.FaceType.NORMAL);
            StartCoroutine(AfterHurt());
        }
    }

    /// <summary>
    /// The base version waits one frame and does nothing else.
    /// </summary>
    protected virtual IEnumerator AfterHurt()
    {
        yield return 0;
    }
    #endregion
    #region Attacked & Killed & AfterAttacked & BeforeAttacked functions

    protected override void OnAttacked(Coins from, bool isCri, bool isBlock)
    {
        PlayHurtAnimation();
    }

    protected override void AfterAttacked(Coins from, float damage, float fromHp)
    {
        // isDieAfterAttacked makes sure the killer's buffAfterKilled passives fire only once per
        // death, even if more hits land at 0 HP or below.
        if(hP <= 0 && !isDieAfterAttacked){
            if(from.passiveList != null){
                foreach(PassiveSkills skills in from.passiveList){
                    Dictionary<string, object> skillParam = (Dictionary<string, object>)skills.param;
                    if (skillParam.ContainsKey("buffAfterKilled"))
                    {
                        Dictionary<string, object> param = (Dictionary<string, object>)skillParam["buffAfterKilled"];
                        // cdCount defaults to 1 and is assigned, not added to, so the latest kill
                        // sets how many ResetLinkBuff calls the after-kill buff lasts.
                        int cdCount = Parser.JsonParse<int>(param.ContainsKey("cdCount") ? param["cdCount"] : (object)1);
                        float atk = Parser.JsonParse<float>(param.ContainsKey("atk") ? param["atk"] : (object)0);
                        float def = Parser.JsonParse<float>(param.ContainsKey("def") ? param["def"] : (object)0);
                        float rcv = Parser.JsonParse<float>(param.ContainsKey("rcv") ? param["rcv"] : (object)0);
                        if(from.checkCanApplyPassive(this, param))
                        {
                            // These are added, so kills made before the countdown ends stack their
                            // atk, def and rcv.
                            from.mAfterKilledBuffAtk += atk;
                            from.mAfterKilledBuffDef += def;
                            from.mAfterKilledBuffRcv += rcv;
                            from.passiveBuffCd = cdCount;
                            from.showStatusIcon(0, atk, def, rcv, 0, 0, 0);
                        }
                    }
                }
            }
            isDieAfterAttacked = true;
        }
    }
    public override void Attacked(Nature.Element element, CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat attackPoint, bool isCri = false, bool isBlock = false, bool countCombo = true)
    {
        // The hurt animation starts before the base class handles the damage.
        PlayHurtAnimation();
        base.Attacked( element,  attackPoint,  isCri,  isBlock,  countCombo);
    }
    protected override void BeforeKilled()
    {
        // Statuses are cleared before base.BeforeKilled runs. The death position is recorded now,
        // while the transform is still in place.
        removeAllStatus();
        mSurival = false;
        PropsController.getInstance().coinsDie(this);
        mWhereIDied = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_die");
        StartCoroutine("DieAnim");
        if (HpBar != null){
            HpBar.gameObject.SetActive(false);
            HpBar.HideBugHpBar();
        }
        // The explode passive runs as a coroutine, so the code after it and base.BeforeKilled run
        // before the explosion's damage lands.
        StartCoroutine(beforeKilledPassive());
        base.BeforeKilled();
    }

    public override CodeStage.AntiCheat.ObscuredTypes.ObscuredInt _Damage(CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat attackPoint, DamageText.DamageType damageType = DamageText.DamageType.NORMAL,
        Nature.Element fromElement = Nature.Element.EARTH, Coins from = null, bool countCombo = true, bool ignoreStatus = false)
    {
        // While the coin has AttackNoDamage, incoming damage becomes 0 unless ignoreStatus is set.
        // ignoreStatus is not passed on to the base call.
        if (CheckStatus(CoinsStatus.status.AttackNoDamage) && !ignoreStatus)
        {
            attackPoint = 0;
        }

        return base._Damage(attackPoint, damageType, fromElement, from, countCombo);
    }

    IEnumerator beforeKilledPassive()
    {
        foreach (PassiveSkills skill in passiveList)
        {
            Dictionary<string, object> skillParam = (Dictionary<string, object>)skill.param;
            if (skillParam.ContainsKey("ExplodeAfterDie"))
            {
                Dictionary<string, object> param = (Dictionary<string, object>)skillParam["ExplodeAfterDie"];
                // atk is parsed as an integer and then widened, so a fraction in the data would be
                // lost.
                float atk = (int)Parser.JsonParse<int>(param.ContainsKey("atk") ? param["atk"] : (object)0);
                // Targets come from getBattleObjectInRange, so a target at the closer sweet
                // distances appears two or three times and takes the explosion damage that many
                // times.
                List<BattleObject> attackList = getBattleObjectInRange(mBattleScene.getAllActiveCoins());
                if (attackList.Count > 0)
                    yield return new WaitForSeconds(BattleFieldCamera.getInstance().objectAttack(this, attackList));
                foreach (BattleObject target in attackList)
                {
                    target.DirectDamage(atk, false);
                }
            }
        }
    }
    #endregion

    public void removeAllStatusV2()
    {
        List<CoinsStatus> tempstatusList = statusList;
        // Walks backwards so that each RemoveStatus call does not shift entries that have not been
        // visited yet. AtkUp and DefUp are kept.
        for (int i = statusList.Count - 1; i >= 0; i--)
        {
            if(statusList[i].theStatus == CoinsStatus.status.AtkUp || statusList[i].theStatus == CoinsStatus.status.DefUp)
            {
                continue;
            }
            RemoveStatus(statusList[i]);
        }

        HpBar.UpdateCoinStatus(statusList);
    }
    /// <summary>
    /// 删除所有状态（不管有多少）
    /// </summary>
    public void removeAllStatus()
    {
        // Walks backwards for the same index reason as above. The Clear afterwards leaves the list
        // empty whatever RemoveStatus did. The HP bar is updated only if one exists.
        for (int i = statusList.Count - 1; i >= 0; i--)
        {
            RemoveStatus(statusList[i]);
        }
        statusList.Clear();

        if (HpBar != null)
            HpBar.UpdateCoinStatus(statusList);
    }

    #region BIND
    /// <summary>
    /// Reuses an existing child named Status_Bind if there is one. Otherwise it takes a bind effect
    /// from SceneResources and names it Status_Bind so that later Find calls locate it.
    /// </summary>
    public void AddBind()
    {
        inAim = true;
        Transform mBind = this.transform.Find("Status_Bind");
        if(mBind != null)
        {
            mBind.gameObject.SetActive(true);
        }
        else{
            Transform obj = SceneResources.GetInstance().GetBindEffect();
            obj.name = "Status_Bind";
            // Scale grows with the integer value of cSize. For example, 2 gives 2 × 0.2 + 0.6 =
            // 1.0, and 0 gives 0.6.
            float localScale = ((int)cSize) * 0.2f + 0.6f; //fix resize to fit
            obj.parent = this.transform;
            // A z of -1 places the effect in front of the coin in local space.
            obj.localPosition = new Vector3(0, 0, -1.0f);
            obj.localScale = new Vector3(localScale, localScale, 1);
        }
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Boss Flower Skills/boss_skill_flower_green_connect");
    }

    /// <summary>
    /// Only hides the bind child and clears inAim. The object is kept, so AddBind can show it
    /// again.
    /// </summary>
    public void RemoveBind()
    {
        inAim = false;
        Transform mBind = this.transform.Find("Status_Bind");
        if(mBind != null)
        {
            mBind.gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Orders targets by the angle of the vector from each target to Obj, smallest first, in the
    /// Atan2 range of -180 to 180 degrees. For example, targets at 30, -90 and 150 degrees come out
    /// as -90, 30, 150. This empties targetList, which is the caller's own list.
    /// </summary>
    protected List<BattleObject> sortTargetAngle(Transform Obj, List<BattleObject> targetList)
    {
        List<BattleObject> newTargerList = new List<BattleObject>();
        BattleObject cloestTarget = null;
        float cloest = 0;
        if(targetList.Count > 0)
        {
            cloestTarget = targetList[0];
            cloest = Vector2.Distance(transform.position, targetList[0].transform.position);
        }
        while (targetList.Count > 0)
        {
            // Each pass is a selection step over what is left. Because the scan runs downwards
            // with <=, the lowest-index target wins when angles are equal.
            BattleObject momentTarget = targetList[targetList.Count - 1];
            for (int i = targetList.Count - 1; i >= 0; i--)
            {
                Vector3 hwwW1 = (Obj.position - targetList[i].transform.position).normalized;
                float angleW1 = (Mathf.Atan2(hwwW1.y, hwwW1.x)) * Mathf.Rad2Deg;

                Vector3 hwwW2 = (Obj.position - momentTarget.transform.position).normalized;
                float angleW2 = (Mathf.Atan2(hwwW2.y, hwwW2.x)) * Mathf.Rad2Deg;

                if (angleW1 <= angleW2)
                {
                    momentTarget = targetList[i];
                }
            }
            float momentDistance = Vector2.Distance(transform.position, momentTarget.transform.position);
            // Melee attackers also track the target nearest to this coin's own transform, starting
            // from the first target's distance.
            if (attackType == Coins.AttackType.MELEE && momentDistance < cloest)
            {
                cloestTarget = momentTarget;
                cloest = momentDistance;
            }
            newTargerList.Add(momentTarget);
            targetList.Remove(momentTarget);
        }
        if (newTargerList.Count > 0 && attackType == Coins.AttackType.MELEE)//把最近的放前面
        {
            List<BattleObject> cloestTargetList = new List<BattleObject>();
            // Moves the nearest target to the front. The loop stops before index 0, which is
            // already the front position.
            for (int i = newTargerList.Count - 1; i > 0; i--)
            {
                if(newTargerList[i] == cloestTarget)
                {
                    cloestTargetList.Add(cloestTarget);
                    newTargerList.Remove(cloestTarget);
                }
            }
            newTargerList.InsertRange(0, cloestTargetList);
        }
        return newTargerList;
    }
    /// <summary>
    /// Does the same angle sort as the BattleObject version, without the melee nearest-first step.
    /// It also empties the list it is given.
    /// </summary>
    protected List<Coins> sortTargetAngle(Transform Obj, List<Coins> targetList)
    {
        List<Coins> newTargerList = new List<Coins>();
        while (targetList.Count > 0)
        {
            Coins momentTarget = targetList[targetList.Count - 1];
            for (int i = targetList.Count - 1; i >= 0; i--)
            {
                Vector3 hwwW1 = (Obj.position - targetList[i].transform.position).normalized;
                float angleW1 = (Mathf.Atan2(hwwW1.y, hwwW1.x)) * Mathf.Rad2Deg;

                Vector3 hwwW2 = (Obj.position - momentTarget.transform.position).normalized;
                float angleW2 = (Mathf.Atan2(hwwW2.y, hwwW2.x)) * Mathf.Rad2Deg;

                if (angleW1 <= angleW2)
                {
                    momentTarget = targetList[i];
                }
            }
            newTargerList.Add(momentTarget);
            targetList.Remove(momentTarget);
        }
        return newTargerList;
    }
}
