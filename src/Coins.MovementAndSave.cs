/*
 * Handles a battle coin's motion and persistence: it orders hero targets by angle, spreads Fire
 * status on contact, stops motion, runs scripted flights and teleports, computes passive-skill
 * stat factors, tears the object down, and saves and restores its buff fields and statuses. fly
 * and teleport are coroutines that must be started with StartCoroutine. Both turn the collider
 * off, tell the props controller, and turn the collider back on when they finish. Fire spreading
 * shares infectedFireCoinList between OnCollisionEnter2D, canInfectFire and clearInfectFireList,
 * which empties it one frame after the latest infection. save and load must use the same
 * BattleObjectData slot for each field.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public abstract partial class Coins : BattleObject
{

    /// <summary>
    /// Orders targets by the angle, in degrees from -180 to 180, of the vector pointing from each
    /// target to Obj, smallest first. It is a selection sort that recomputes both angles on every
    /// comparison. targetList is emptied as each pick is removed, so the caller's list loses its
    /// contents, and an empty list returns an empty result. Example with Obj at (0,0): a target at
    /// (0,1) gives vector (0,-1) and -90°, and one at (1,0) gives (-1,0) and 180°, so (0,1) comes
    /// first.
    /// </summary>
    protected List<Heros> sortTargetAngle(Transform Obj, List<Heros> targetList)
    {
        List<Heros> SortList = new List<Heros>();

        while (targetList.Count > 0)
        {
            // Starting candidate. Because the scan runs downward and uses <=, the lowest index
            // wins among equal angles.
            Heros bestTarget = targetList[targetList.Count - 1];

            for (int i = targetList.Count - 1; i >= 0; i--)
            {
                Vector3 TargetVec = (Obj.position - targetList[i].transform.position).normalized;
                float TargetAngle = Mathf.Atan2(TargetVec.y, TargetVec.x) * Mathf.Rad2Deg;
                Vector3 bestVec = (Obj.position - bestTarget.transform.position).normalized;
                float bestAngle = Mathf.Atan2(bestVec.y, bestVec.x) * Mathf.Rad2Deg;
                if (TargetAngle <= bestAngle)
                {
                    bestTarget = targetList[i];
                }
            }

            SortList.Add(bestTarget);
            // Remove takes the first matching entry, so a hero listed twice still shrinks the list
            // by one each pass and the loop ends.
            targetList.Remove(bestTarget);
        }

        return SortList;

    }

    /// <summary>
    /// When contact ends while the body is still moving, MoveFrictionTrace runs first. The battle
    /// scene hears of the end in every case.
    /// </summary>
    protected virtual void OnCollisionExit2D(Collision2D coll)
    {
        if (mRigiBody.velocity.magnitude != 0)
        {
            MoveFrictionTrace();
        }
        mBattleScene.reportCoinsCollisionEnd(this);
    }

    protected override void OnCollisionEnter2D(Collision2D coll)
    {
        // The base handler runs before the checks below read coin.
        base.OnCollisionEnter2D(coll);
        if (coin is Heros || coin is Monster) // 若撞到的是Hero或Monster
        {
            if (!(coin is Ghost)) // 不被鬼魂影響
            {
                if (CheckStatus(CoinsStatus.status.Fire)) // 若自己身上有Fire Status
                {
                    // The other coin decides, and it refuses a coin it has itself just infected,
                    // so the pair cannot trade Fire back and forth in one contact. Trace: A with
                    // Fire hits B. B's list lacks A, so B gets Fire and joins A's list. If B's
                    // handler then fires against A, A's list holds B and the infection is refused.
                    if (coin.canInfectFire(this))
                    {
                        SuperSkillStatus superSkillStatus = new SuperSkillStatus(SuperSkillStatusType.ATKDOWN, 3, 0, Nature.Element.NO, 0, "", 0, 0);
                        coin.AddStatus(coin, CoinsStatus.status.Fire, superSkillStatus, Nature.Element.NO, false); // 使對方產生Fire Status
                        infectedFireCoinList.Add(coin);
                        // Restarting the coroutine by name means the list is cleared one frame
                        // after the latest infection, not the first.
                        StopCoroutine("clearInfectFireList");
                        StartCoroutine("clearInfectFireList");
                    }
                }

            }

        }
    }

    /// <summary>
    /// Zeroes linear and angular velocity now and again one frame later, so motion reintroduced
    /// before the next frame is also cancelled. The coroutine is started only on an active object,
    /// since Unity cannot start coroutines on an inactive one.
    /// </summary>
    public void stopMove()
    {
        mRigiBody.angularVelocity = 0f;
        mRigiBody.velocity = Vector3.zero;
        if (gameObject.activeSelf)
        {
            StartCoroutine(_stopMove());
        }
    }

    private IEnumerator _stopMove()
    {
        // Yielding a plain value resumes on the next frame.
        yield return (int)0;
        mRigiBody.angularVelocity = 0f;
        mRigiBody.velocity = Vector3.zero;
    }

    /// <summary>
    /// Returns false when coin is already in this coin's infected list, or when this coin's own
    /// Fire status has exactly 3 turns remaining. With no Fire status, only the list check applies.
    /// </summary>
    public virtual bool canInfectFire(Coins coin)
    {
        bool canInfect = !infectedFireCoinList.Contains(coin);
        if (canInfect)
        {
            CoinsStatus coinsStatus = getStatus(CoinsStatus.status.Fire);
            if (coinsStatus != null)
            {
                canInfect = (coinsStatus.remain != 3);
            }
        }
        return canInfect;
    }

    protected IEnumerator clearInfectFireList()
    {
        yield return (int)0;
        infectedFireCoinList.Clear();
    }

    /// <summary>
    /// Builds and plays a legacy clip on the skillFireStraight6star child. Over flyTime, x and y
    /// scale rise from the current scale to finalScale by 40%, hold until 75%, then settle to 1;
    /// local z moves from -20 to 0 and z scale stays 1. The cast to Heros means it works only on a
    /// hero, and fly calls it only then. Example: flyTime 0.51 and scale 1 give 0.51/0.51*0.8+1.4 =
    /// 2.2.
    /// </summary>
    public void sixStarsaim(float flyTime, float scale = 1)
    {
        int ChildNum1;
        ChildNum1 = (this as Heros).mSuperSkillControl.CheckTransformChild("skillFireStraight6star");
        Animation monster = transform.GetChild(ChildNum1).GetComponent<Animation>();
        float startScale = monster.transform.localScale.x;
        float finalScale = flyTime / 0.51f * 0.8000001f + 1.4f; //0.51 is aim's  first animation, 0.8000001f is aim's  second animation, 1.4f is interval time
        finalScale = finalScale * scale;
        float finalScaleZ = 1;
        float finalScaleZ2 = 0;

        AnimationCurve cScale = new AnimationCurve();
        cScale.AddKey(0, startScale);
        cScale.AddKey(flyTime * 0.4f, finalScale);
        cScale.AddKey(flyTime * 0.75f, finalScale);
        cScale.AddKey(flyTime, 1);

        AnimationCurve cScaleZ = new AnimationCurve();
        cScaleZ.AddKey(0, -20);
        cScaleZ.AddKey(flyTime, finalScaleZ2);

        AnimationCurve cScaleZ2 = new AnimationCurve();
        cScaleZ2.AddKey(0, finalScaleZ);
        cScaleZ2.AddKey(flyTime, finalScaleZ);

        // The clip must be legacy to play through the Animation component.
        AnimationClip dClip = new AnimationClip();
        dClip.legacy = true;
        dClip.SetCurve("", typeof(Transform), "localScale.x", cScale);
        dClip.SetCurve("", typeof(Transform), "localScale.y", cScale);
        dClip.SetCurve("", typeof(Transform), "localScale.z", cScaleZ2);
        dClip.SetCurve("", typeof(Transform), "localPosition.z", cScaleZ);
        dClip.name = "ff";
        monster.AddClip(dClip, "ff");
        monster.Play("ff");
    }

    /// <summary>
    /// 飛行
    /// </summary>
    /// <param name="toPos"></param>
    /// <param name="timePerUnit">每格飛行時間</param> 
    public IEnumerator fly(Vector3 toPos, float timePerUnit, bool checkInSideMap = false, bool removeStatusAfterFly =false, int brokenRemain = 3)
    {
        // The collider stays off for the whole flight, including the beast wait at the end, so the
        // coin passes through others. Both the normal end and the edge stop turn it back on.
        mCollider.enabled = false;

        if (mBattleScene.propsController != null)
        {
            mBattleScene.propsController.afterDisableCollider(this);
        }
        Vector3 fromPos = transform.position;
        float distance = Vector2.Distance(fromPos, toPos);
        // Example: 4 units at 0.1 per unit gives 0.4 s. A zero distance or speed gives totalTime
        // 0, so the loop is skipped and nothing is divided by it.
        float totalTime = distance * timePerUnit;
        float time = 0;
        float _x = toPos.x - fromPos.x;
        float _y = toPos.y - fromPos.y;
        if (removeStatusAfterFly)
        {
            RemoveStatus(CoinsStatus.status.AttackNoDamage);
        }

        if (this is Heros && (this as Heros).mSuperSkillControl.SIXFLY)
        {
            float skillAimScale = 1;
            sixStarsaim(totalTime, skillAimScale);
        }

        while (time < totalTime)
        {
            // Progress fraction in [0,1). Position is a straight-line lerp with z zeroed, and
            // updateZ then sets the depth.
            float _time = (time / totalTime);
            Vector3 nextPos = new Vector3(fromPos.x + _x * _time, fromPos.y + _y * _time, 0);
            if (checkInSideMap)
            {
				// A box a sixth of mSize wide is tested against the map edge. Leaving the edge, or
				// coming within 3 units of a prop, ends the flight where the coin last stood.
				Bounds bounds = new Bounds(nextPos, new Vector3(mSize / 6, mSize / 6, 0));
                if (!TempSceneController.GetInstance().InsideEdge(TempSceneController.GetInstance().mTileMapEdge.points, bounds) || TempSceneController.GetInstance().positionCloseToProps(nextPos, 3f, true))
                {
                    updateZ();
                    mCollider.enabled = true;
                    // If the status was not already removed at the start, hitting the edge clears
                    // AttackNoDamage and stuns for brokenRemain+1, which is 4 by default. This
                    // exit skips the beast effect and the final snap.
                    if(!removeStatusAfterFly)
                    {
                        RemoveStatus(CoinsStatus.status.AttackNoDamage);
                        AddStatus(this, CoinsStatus.status.Stunned, brokenRemain+1);
                    }
                    yield break;
                }
            }
            transform.position = nextPos;
            updateZ();
            yield return (int)0;
            // Time advances after the yield, so the first frame always draws the start point.
            time += Time.deltaTime;
        }


        if (this is Heros && (this as Heros).mSuperSkillControl.SIXFLY)
        {
            // CheckTransformChild returning 0 is read as no Beast child yet, so the effect is
            // spawned. Otherwise the existing child is reactivated.
            if (((this as Heros).mSuperSkillControl.CheckTransformChild("Beast")) == 0)
            {
                (this as Heros).mSuperSkillControl.PlaySkillEffect("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/6starSkill/Beast", transform, -1);
            }
            else
            {
                (transform.gameObject.transform.GetChild((this as Heros).mSuperSkillControl.CheckTransformChild("Beast"))).gameObject.SetActive(true);
            }
            int ChildNum1 = (this as Heros).mSuperSkillControl.CheckTransformChild("Beast");
            Transform mon1 = transform.GetChild(ChildNum1);
            mon1.transform.position = new Vector3(transform.position.x, transform.position.y + 1, transform.position.z);
            Animation monster1 = transform.GetChild(ChildNum1).GetComponent<Animation>();
            monster1.Play("beastgodown");
            // Holds the coroutine for 1.5 s while the beast animation plays, then hides it again.
            yield return new WaitForSeconds(1.5f);

            if ((this as Heros).mSuperSkillControl.CheckTransformChild("Beast") != 0)
            {
                (transform.GetChild((this as Heros).mSuperSkillControl.CheckTransformChild("Beast"))).gameObject.SetActive(false);
                (transform.GetChild((this as Heros).mSuperSkillControl.CheckTransformChild("Beast"))).transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            }

        }

        // The loop stops short of a fraction of 1, so the coin is snapped to toPos unless it is
        // already at least that far from the start.
        if (Vector2.Distance(fromPos, transform.position) < distance)
            transform.position = toPos;
        updateZ();

        mCollider.enabled = true;
    }

    /// <summary>
    /// 以傳送動畫瞬間到該點
    /// </summary>
    /// <param name="toPos"></param>
    /// <returns></returns>
    public IEnumerator teleport(Vector3 toPos, bool skipAnim = false)
    {
        // isTeleporting stays true from here to the end, across every wait.
        isTeleporting = true;
        CircleCollider2D collider = GetComponent<CircleCollider2D>();
        collider.enabled = false;
        if (mBattleScene.propsController != null)
        {
            mBattleScene.propsController.afterDisableCollider(this);
        }
        if (displayController is HeroDisplayControl)
        {
            (displayController as HeroDisplayControl).StopDust();
        }
        else if (displayController is MonsterDisplayControl)
        {
            (displayController as MonsterDisplayControl).StopDust();
        }

        // The Animation is needed, and added, only when the animation is not skipped. With
        // skipAnim it may stay null.
        Animation anim = GetComponent<Animation>();
        if (!skipAnim)
        {
            if (anim == null)
            {
                anim = gameObject.AddComponent<Animation>();
            }

            // Clips are built once and cached on the Animation under their names, so later
            // teleports reuse them.
            AnimationClip hideClip = anim.GetClip("teleportHide");
            if (hideClip == null)
            {
                // Over 0.25 s, x and z shrink to 0 while y stretches to 3, squeezing the coin into
                // a thin vertical streak.
                float hideTime = 0.25f;
                AnimationCurve curveScaleX = new AnimationCurve();
                AnimationCurve curveScaleY = new AnimationCurve();
                AnimationCurve curveScaleZ = new AnimationCurve();
                curveScaleX.AddKey(0f, 1f);
                curveScaleX.AddKey(hideTime, 0f);
                curveScaleY.AddKey(0f, 1f);
                curveScaleY.AddKey(hideTime, 3f);
                curveScaleZ.AddKey(0f, 1f);
                curveScaleZ.AddKey(hideTime, 0f);

                hideClip = new AnimationClip();
                hideClip.legacy = true;
                hideClip.SetCurve("", typeof(RectTransform), "localScale.x", curveScaleX);
                hideClip.SetCurve("", typeof(RectTransform), "localScale.y", curveScaleY);
                hideClip.SetCurve("", typeof(RectTransform), "localScale.z", curveScaleX);

                anim.AddClip(hideClip, "teleportHide");
            }

            anim.Play("teleportHide");

            AttackEffectController.getInstance().playTeleportEffect(transform.position);

            // 等待隱藏動畫結束
            yield return new WaitForSeconds(hideClip.length);
        }

        // The scene supplies the depth for the new spot before the move.
        toPos.z = mBattleScene.GetDepth(toPos);
        transform.localPosition = toPos;
        // With animation, the timing is 0.25 s hide, this 0.1 s, 0.4 s after the second effect,
        // then 0.25 s show, about 1 s in all. With skipAnim, only this 0.1 s wait remains.
        yield return new WaitForSeconds(0.1f);

        if (!skipAnim)
        {
            AttackEffectController.getInstance().playTeleportEffect(transform.position);
            yield return new WaitForSeconds(0.4f);
            AnimationClip showClip = anim.GetClip("teleportShow");
            if (showClip == null)
            {
                float showTime = 0.25f;
                AnimationCurve curveScaleX = new AnimationCurve();
                AnimationCurve curveScaleY = new AnimationCurve();
                AnimationCurve curveScaleZ = new AnimationCurve();
                // Mirror of the hide clip: it goes from a 0-wide, 3-tall streak back to scale 1.
                curveScaleX.AddKey(0f, 0f);
                curveScaleX.AddKey(showTime, 1f);
                curveScaleY.AddKey(0f, 3f);
                curveScaleY.AddKey(showTime, 1f);
                curveScaleZ.AddKey(0f, 0f);
                curveScaleZ.AddKey(showTime, 1f);

                showClip = new AnimationClip();
                showClip.legacy = true;
                showClip.SetCurve("", typeof(RectTransform), "localScale.x", curveScaleX);
                showClip.SetCurve("", typeof(RectTransform), "localScale.y", curveScaleY);
                showClip.SetCurve("", typeof(RectTransform), "localScale.z", curveScaleX);

                anim.AddClip(showClip, "teleportShow");
            }

            anim.Play("teleportShow");

            // 等待顯示動畫結束
            yield return new WaitForSeconds(showClip.length);
        }
        // The collider, dust and flag come back only after the show animation has finished.
        collider.enabled = true;

        if (displayController is HeroDisplayControl)
        {
            (displayController as HeroDisplayControl).StartDust();
        }
        else if (displayController is MonsterDisplayControl)
        {
            (displayController as MonsterDisplayControl).StartDust();
        }
        isTeleporting = false;
    }
    

    /// <summary>
    /// The hurt animation plays only when the base kill succeeds, and the result passes through
    /// unchanged.
    /// </summary>
    public override bool forceKill()
    {
        if (base.forceKill())
        {
            PlayHurtAnimation();
            return true;
        }
        return false;
    }


    /// <summary>
    /// Returns 1 plus the key's bonus from every passive whose inStatusValueUp entry names a status
    /// this coin currently has. Example: two matching passives with atkp 0.2 and 0.1 give 1.3 for
    /// "atkp". A null passiveList, no match, or an absent key gives 1. Each passive's param must be
    /// a string-keyed dictionary, and the status is read as an int.
    /// </summary>
    private float inStatusValueUp(string key)
    {
        float value = 1f;
        if (passiveList != null)
        {
            foreach (PassiveSkills passive in passiveList)
            {
                Dictionary<string, object> param = (Dictionary<string, object>)passive.param;
                if (param.ContainsKey("inStatusValueUp"))
                {
                    Dictionary<string, object> item = (Dictionary<string, object>)param["inStatusValueUp"];
                    CoinsStatus.status targetStatus = ((CoinsStatus.status)(Parser.JsonParse<int>(item["status"])));
                    if (CheckStatus(targetStatus) && item.ContainsKey(key))
                    {
                        value += Parser.JsonParse<float>(item[key]);
                    }
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Each wrapper below passes one fixed key to inStatusValueUp.
    /// </summary>
    protected float inStatusValueUp_atkp()
    {
        return inStatusValueUp("atkp");
    }
    protected float inStatusValueUp_defp()
    {
        return inStatusValueUp("defp");
    }
    protected float inStatusValueUp_rcvp()
    {
        return inStatusValueUp("rcvp");
    }
    protected float inStatusValueUp_hpp()
    {
        return inStatusValueUp("hpp");
    }
    protected float inStatusValueUp_cri()
    {
        return inStatusValueUp("cri");
    }
    protected float inStatusValueUp_criDamage()
    {
        return inStatusValueUp("criDamage");
    }
    protected float inStatusValueUp_rangep()
    {
        return inStatusValueUp("rangep");
    }


    // 最低狂暴倍數為1
    // factor1的影響系數, factor2為敵方的影響系數
    protected float hyperPassive_wild(BattleObject target, float factor1, float factor2)
    {
        // Each side's factor grows with its share of missing HP. Example: own HP 25/100 with
        // factor1 2 gives 1+0.75*2 = 2.5, and a target at 50/100 with factor2 1 gives 1.5, so the
        // result is 3.75. Both sides at full HP give 1.
        float bonus_atk = ((1f - (float)hP / (float)maxHP) * factor1) + 1f;
        float bonus_target = ((1f - (float)target.hP / (float)target.maxHP) * factor2) + 1f;
        return bonus_atk * bonus_target;
    }

    /// <summary>
    /// Children from index 3 up are detached to the scene root and survive, while the first three
    /// are destroyed with the GameObject. The loop runs backward because each detach shrinks
    /// childCount.
    /// </summary>
    public virtual void safeDestroy()
    {
        // Unity's null comparison also reports true for an already destroyed object, so a call
        // after destruction skips the body.
        if (this != null)
        {
            if (gameObject != null)
            {
                    for (int i = transform.childCount - 1; i >= 3; i--)
                    {
                        Transform child = transform.GetChild(i);
                            child.parent = null;
                    }
                    Destroy(gameObject);
            }
            Destroy(this);
        }
    }

    /// <summary>
    /// Writes each buff field into a numbered BattleObjectData slot after the base data. load reads
    /// the same slots, so a field's slot must match in both methods. hiddenCoinValueList must not
    /// be null here.
    /// </summary>
    public override BattleObjectData save()
    {
        BattleObjectData data = base.save();

        data.cf1 = mPropsBuffAtk;
        data.cf2 = mPropsBuffDef;
        data.cf3 = mPropsBuffRcv;
        data.cf4 = mPropsBuffCri;
        data.cf5 = mPropsBuffCriDamage;
        data.cf6 = mPropsBuffAtkp;
        data.cf7 = mPropsBuffDefp;
        data.cf8 = mPropsBuffRcvp;
        data.cf9 = mPropsBuffRange1p;
        data.cf10 = mPropsBuffRange2p;
        data.cf11 = mPropsBuffCrip;
        data.cf12 = mPropsBuffCriDamagep;
        data.cf13 = mFPAtk;
        data.cf14 = mFPDef;
        data.cf15 = mFPRec;
        data.cf16 = mFPBug;
        data.cf17 = statusAttackFactor;
        data.cf18 = statusDefenceFactor;
        data.cf19 = statusCriFactor;
        data.cf20 = rangeCritical;
        data.cfList1 = damageReduce;

        //PASSIVE BUFF
        data.cf22 = mPassiveBuffHP;
        data.cf23 = mPassiveBuffAtk;
        data.cf24 = mPassiveBuffDef;
        data.cf25 = mPassiveBuffRec;
        data.cf26 = mPassiveBuffRange;
        data.cf27 = mPassiveBuffRange2;
        data.cf28 = mPassiveBuffCriticalChance;
        data.cf29 = mPassiveBuffCriticalDamage;
        data.cf30 = mPassiveAttackBounce;

        data.cf31 = mPassiveBuffHPPercent;
        data.cf32 = mPassiveBuffAtkPercent;
        data.cf33 = mPassiveBuffDefPercent;
        data.cf34 = mPassiveBuffRecPercent;
        data.cf35 = mPassiveBuffRangePercent;
        data.cf36 = mPassiveBuffRange2Percent;
        data.cf37 = mPassiveBuffCriticalChancePercent;
        data.cf38 = mPassiveBuffCriticalDamagePercent;
        data.cf39 = mPassiveAttackBouncePercent;
        data.cf40 = mPassiveAttackHitPercent;
        data.cf41 = mPassiveIgnoreAttackPercent;

        // 被殺死亡者影響
        data.cf42 = mAfterKilledBuffAtk;
        data.cf43 = mAfterKilledBuffDef;
        data.cf44 = mAfterKilledBuffRcv;

        // RoundPassive
        data.cf45 = mRoundPassiveBuffAtk;
        data.cf46 = mRoundPassiveBuffDef;
        data.cf47 = mRoundPassiveBuffRec;
        data.cf48 = mRoundPassiveBuffRange;
        data.cf49 = mRoundPassiveBuffRange2;
        data.cf50 = mRoundPassiveBuffCriticalChance;
        data.cf51 = mRoundPassiveBuffCriticalDamage;

        // Copied into a fresh list, so later round-buff changes do not alter the saved snapshot.
        data.cfList2 = new List<float>();
        foreach (float f in mRoundPassiveBuffDamageReduce)
        {
            data.cfList2.Add(f);
        }

        // LinkCoinsInfluence
        data.cf53 = mLinkBuffHP;
        data.cf54 = mLinkBuffAtk;
        data.cf55 = mLinkBuffDef;
        data.cf56 = mLinkBuffRec;
        data.cf57 = mLinkBuffRange;
        data.cf58 = mLinkBuffRange2;
        data.cf59 = mLinkBuffCriticalChance;
        data.cf60 = mLinkBuffCriticalDamage;
        data.cf61 = mLinkDamageReduce;
        data.cf62 = mLinkAttackBounce;


        // Statuses are saved in list order, and load matches them by index.
        data.status = new List<CoinsStatusData>();
        if (mStatusList != null)
        {
            foreach (CoinsStatus status in mStatusList)
            {
                data.status.Add(status.save());
            }
        }

        data.spawned = spawned;
        data.spawned2 = spawned2;

        //保存隱藏對象的數值
        data.hiddenCoinValue = new List<HiddenCoinValueData>();
        foreach (HiddenCoinValue h in hiddenCoinValueList)
        {
            data.hiddenCoinValue.Add(h.save());
        }

        return data;
    }

    /// <summary>
    /// Restores in a fixed order: it clears the current statuses, lets the base load run, rebuilds
    /// the statuses, then restores the fields that mirror save's slots.
    /// </summary>
    public override void load(BattleObjectData data)
    {
        if(data.active && tempAttackAnimator != null)
        {
            tempAttackAnimator.actor.gameObject.SetActive(true);
        }

        if (mStatusList == null)
        {
            mStatusList = new List<CoinsStatus>();
        }
        // Walks from the end, so any entry RemoveStatus drops from mStatusList does not shift the
        // ones still to visit.
        for (int i = mStatusList.Count - 1; i >= 0; i--)
        {
            for (int j = 0; j < data.status.Count; j++)
            {
                if (mStatusList[i].theStatus == data.status[j].mStatus)
                {
                    break;
                }
            }
            RemoveStatus(mStatusList[i]);
        }

        base.load(data);

        // Handles each saved status by index. Past the end of the live list, it is appended. A
        // different status at that index is found by type and loaded, or inserted at i if absent.
        // A matching one is loaded in place.
        for (int i = 0; i < data.status.Count; i++)
        {
            if (i >= mStatusList.Count)
            {
                AddStatus(data.status[i], -1);
            }
            else if (data.status[i].mStatus != mStatusList[i].theStatus)
            {
                CoinsStatus status = getStatus(data.status[i].mStatus);
                if (status == null)
                {
                    AddStatus(data.status[i], i);
                }
                else
                {
                    status.load(data.status[i]);
                }
            }
            else
            {
                mStatusList[i].load(data.status[i]);
            }
        }

        mPropsBuffAtk = data.cf1;
        mPropsBuffDef = data.cf2;
        mPropsBuffRcv = data.cf3;
        mPropsBuffCri = data.cf4;
        mPropsBuffCriDamage = data.cf5;
        mPropsBuffAtkp = data.cf6;
        mPropsBuffDefp = data.cf7;
        mPropsBuffRcvp = data.cf8;
        mPropsBuffRange1p = data.cf9;
        mPropsBuffRange2p = data.cf10;
        mPropsBuffCrip = data.cf11;
        mPropsBuffCriDamagep = data.cf12;
        mFPAtk = data.cf13;
        mFPDef = data.cf14;
        mFPRec = data.cf15;
        mFPBug = data.cf16;
        statusAttackFactor = data.cf17;
        statusDefenceFactor = data.cf18;
        statusCriFactor = data.cf19;
        rangeCritical = data.cf20;
        damageReduce = data.cfList1;
        
        //PASSIVE BUFF
        mPassiveBuffHP = data.cf22;
        mPassiveBuffAtk = data.cf23;
        mPassiveBuffDef = data.cf24;
        mPassiveBuffRec = data.cf25;
        mPassiveBuffRange = data.cf26;
        mPassiveBuffRange2 = data.cf27;
        mPassiveBuffCriticalChance = data.cf28;
        mPassiveBuffCriticalDamage = data.cf29;
        mPassiveAttackBounce = data.cf30;

        mPassiveBuffHPPercent = data.cf31;
        mPassiveBuffAtkPercent = data.cf32;
        mPassiveBuffDefPercent = data.cf33;
        mPassiveBuffRecPercent = data.cf34;
        mPassiveBuffRangePercent = data.cf35;
        mPassiveBuffRange2Percent = data.cf36;
        mPassiveBuffCriticalChancePercent = data.cf37;
        mPassiveBuffCriticalDamagePercent = data.cf38;
        mPassiveAttackBouncePercent = data.cf39;
        mPassiveAttackHitPercent = data.cf40;
        mPassiveIgnoreAttackPercent = data.cf41;

        // 被殺死亡者影響
        mAfterKilledBuffAtk = data.cf42;
        mAfterKilledBuffDef = data.cf43;
        mAfterKilledBuffRcv = data.cf44;

        // RoundPassive
        mRoundPassiveBuffAtk = data.cf45;
        mRoundPassiveBuffDef = data.cf46;
        mRoundPassiveBuffRec = data.cf47;
        mRoundPassiveBuffRange = data.cf48;
        mRoundPassiveBuffRange2 = data.cf49;
        mRoundPassiveBuffCriticalChance = data.cf50;
        mRoundPassiveBuffCriticalDamage = data.cf51;

        // Refilled in place, so the same list object stays in use.
        mRoundPassiveBuffDamageReduce.Clear();
        foreach (float f in data.cfList2)
        {
            mRoundPassiveBuffDamageReduce.Add(f);
        }

        // LinkCoinsInfluence
        mLinkBuffHP = data.cf53;
        mLinkBuffAtk = data.cf54;
        mLinkBuffDef = data.cf55;
        mLinkBuffRec = data.cf56;
        mLinkBuffRange = data.cf57;
        mLinkBuffRange2 = data.cf58;
        mLinkBuffCriticalChance = data.cf59;
        mLinkBuffCriticalDamage = data.cf60;


        mLinkDamageReduce = data.cf61;
        mLinkAttackBounce = data.cf62;

        spawned = data.spawned;
        spawned2 = data.spawned2;

        if(hiddenCoinValueList == null)
        {
            hiddenCoinValueList = new List<HiddenCoinValue>();
        }

        // The saved hidden values come back as they were: an installed one's HP is already in the
        // saved HP.
        hiddenCoinValueList.Clear();
        foreach (HiddenCoinValueData h in data.hiddenCoinValue)
        {
            hiddenCoinValueList.Add(new HiddenCoinValue(this, h));
        }

        // The HP bar is refreshed last so it shows the rebuilt statuses.
        if (HpBar != null)
            HpBar.UpdateCoinStatus(statusList);
    }

    /// <summary>
    /// Forwards the attack to every passive in mPassiveList in index order.
    /// </summary>
    protected void PassiveSkill_onAttack(BattleObject target, float damage, bool isCri, bool isDoubleHit, bool isFirstHit)
    {
        for(int i = 0;i < mPassiveList.Count;i++)
        {
            mPassiveList[i].onAttack(target, damage, isCri, isDoubleHit, isFirstHit);
        }
    }


    /// <summary>
    /// 攻擊範圍
    /// </summary>
    public enum AttackRange
    {
        /// <summary>
        /// CIRCULAR, not NO, is the zero value, so an unset AttackRange reads as circular.
        /// </summary>
        CIRCULAR, //圓型攻擊
        FAN, //扇型攻擊
        RECTANGLE, //矩型攻擊
        NO //無
    }

    /// <summary>
    /// 攻擊類型
    /// </summary>
    public enum AttackType
    {
        /// <summary>
        /// MELEE, not NO, is the zero value, so an unset AttackType reads as melee.
        /// </summary>
        MELEE, //近戰
        RANGE, //遠程
        MAGE, //法術
        NO //無
    }

    /// <summary>
    /// 種族
    /// </summary>
    public enum Race
    {

        /// <summary>
        /// NO is the zero value, so an unset Race reads as NO.
        /// </summary>
        NO,        //無
        MYTHICAL, //神話
        LEGEND, //傳說
        HERO, //英雄
        CHAOS, //混沌
        GROUP, //公會
        WILD, //野生
        EXP,
        EVO,
        STA,
        GOLD

    }
}
