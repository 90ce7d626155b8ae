/*
 * Runs the aim-and-fire flow of heroes' super skills in battle. UseSkill checks that SP is full
 * and that the round allows a skill, then switches the round to SHOWOUTSKILLRANGE and records the
 * hero and skill in shared fields. It also shows the range indicator, zooms the camera and marks
 * targets. onTouch, the report methods and the update helpers then move or rotate the indicator
 * and refresh the marks. ConfirmUseSkill switches to HEROSKILLUSE and starts the skill's
 * coroutine, while CancelUseSkill undoes the aiming before that point. useSkillByData drives the
 * same sequence from a data dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;

public class SuperSkillsController : MonoBehaviour {



    //current
    private int currentActiveHeroID;

    /// <summary>
    /// Set only by a successful UseSkill and never cleared here. onTouch, the aim helpers and
    /// ConfirmUseSkill read it directly, so UseSkill must have succeeded first. Only CancelUseSkill
    /// falls back to the local hero's skill when it is null.
    /// </summary>
    private SuperSkills currentActiveSuperSkill;

    Vector3 targetPosition=Vector3.zero;

    /// <summary>
    /// Fetches the scene singleton on every access.
    /// </summary>
    TempSceneController tempSceneController{
        get{ return TempSceneController.GetInstance();}
    }


    /// <summary>
    /// Each call adds another SuperSkills component to this same GameObject, set up from the hero's
    /// skill id and level and the given cooldown.
    /// </summary>
    public SuperSkills AddSkill(Heros hero,int skillCd)
    {	
        SuperSkills superSkills = gameObject.AddComponent<SuperSkills>();
        superSkills.SetUp(hero,(int)hero.superSkill,(int)hero.superSkillLevel,skillCd);

        return superSkills;
    }

    /// <summary>
    /// Requires SP to equal maxSP exactly and the hero at heroID in heroesList to be alive and
    /// active; unlike CanUseSkill it ignores round state and scene permission.
    /// </summary>
    public bool CanUseSkill2(int heroID , SuperSkills superSkill)
    {
        if (superSkill.currentSP != superSkill.maxSP
            || !tempSceneController.heroesList[heroID].surival
            || !tempSceneController.heroesList[heroID].gameObject.activeSelf)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Adds three checks to CanUseSkill2: the round is HEROSTART, this controller's object is
    /// active, and the scene allows skills.
    /// </summary>
    public virtual bool CanUseSkill(int heroID , SuperSkills superSkill)
    {
        if (!CanUseSkill2(heroID, superSkill))
        {
            return false;
        }
        if (tempSceneController.roundState != BattleProcess.RoundStates.HEROSTART)
        {
            return false;
        }

        if (!gameObject.activeSelf)
        {
            return false;
        }

        if (tempSceneController.CanUseSkill() == false)
        {
            return false;
        }
        return true;
    }


    public bool UseSkill(int heroID , SuperSkills superSkill)
    {
        bool canuse = CanUseSkill(heroID, superSkill);
        if (canuse)
        {
            tempSceneController.UpdateRoundStates(BattleProcess.RoundStates.SHOWOUTSKILLRANGE);
            currentActiveHeroID = heroID;
            currentActiveSuperSkill = superSkill;
            tempSceneController.TapedUseSkill();
            // The on-field range indicator is shown only for range types aimed on the field.
            // Full-screen types, one- and two-target types, and skills that pick a team member or
            // monster through the HUD skip it.
            if (superSkill.superSkillData.rangeType != SuperSkillRangeType.FULLSCREEN
                && superSkill.superSkillData.rangeType != SuperSkillRangeType.TARGET_ONE
                && superSkill.superSkillData.rangeType != SuperSkillRangeType.TARGET_TWO
                && superSkill.isTargetTeam == false
                && superSkill.isTargetMonster2 == false)
            {
                superSkill.showRangeObject(true);
                List<BattleObject> list = superSkill.GetObjectInRange();
                updateAim(list);

            }

            // Teleport, fly and summon skills reset the MoveRange on baseObject and recentre
            // rotateObject. checkTeleportCanFire then sets canFire and the base sprite alpha from
            // whether the starting position is usable.
            if (superSkill.isTeleport || superSkill.isFly || superSkill.isSummon)
            {
                superSkill.baseObject.GetComponent<MoveRange>().reset();
                if (superSkill.isFly)
                {
                    superSkill.setRectFlyBasePosition();
                }
                superSkill.rotateObject.localPosition=new Vector3(0,0,0);

                checkTeleportCanFire();
            }
            else if (superSkill.isTargetTeam || superSkill.isTargetMonster2)// 技能團隊選擇全滿畫面那種範圍類型
            {
                // HUD-targeted skills start unable to fire; onTouch does not move their aim, and
                // their targets come through reportTargetHero and reportTargetMonster.
                superSkill.canFire=false;
            }
            if(superSkill.canMove)
            {
                superSkill.rotateObject.localPosition=new Vector3(0,0,0);
            }
            tempSceneController.heroesList[tempSceneController.getMyPlayerIndex()].displayController.HideCanAttack();

            // zoomSize is -1 for full-screen and fixed-target types and twice the skill range for
            // rectangles, so a rectangle of range 3 zooms for 6; other types pass the range
            // unchanged.
            float zoomSize = SuperSkillDefine.GetSuperSkillRange(superSkill.superSkillData, superSkill.isMagicCircle);
            if (superSkill.superSkillData.rangeType == SuperSkillRangeType.FULLSCREEN
                || superSkill.superSkillData.rangeType == SuperSkillRangeType.TARGET_ONE
                || superSkill.superSkillData.rangeType == SuperSkillRangeType.TARGET_TWO)
            {
                zoomSize = -1;
            }
            else if (superSkill.superSkillData.rangeType == SuperSkillRangeType.RECTANGLE)
            {
                zoomSize *= 2;
            }
            BattleFieldCamera.getInstance().heroReadyUseSkill(tempSceneController.heroesList[tempSceneController.getMyPlayerIndex()], zoomSize);

            if (superSkill.rotateObject != null)
            {

                superSkill.rotateObject.position = new Vector3(superSkill.rotateObject.position.x
                                                               , superSkill.rotateObject.position.y
                                                               , -1.6f);


            }


            // Targets are gathered a second time because rotateObject was recentred and moved in
            // depth after the first pass, so the marks match where the indicator ends up.
            if (superSkill.superSkillData.rangeType != SuperSkillRangeType.FULLSCREEN
                && superSkill.superSkillData.rangeType != SuperSkillRangeType.TARGET_ONE
                && superSkill.superSkillData.rangeType != SuperSkillRangeType.TARGET_TWO
                && superSkill.isTargetTeam == false
                && superSkill.isTargetMonster2 == false)
            {
                List<BattleObject> list = superSkill.GetObjectInRange();
                updateAim(list);//把在主動技技能範圍內的
            }
            
            // Drops team picks left over from an earlier use of this skill.
            if (superSkill.targetTeamId != null) superSkill.targetTeamId.Clear();
        }

        return canuse;
    }

    /// <summary>
    /// Fan, rectangle and rectangle-and-circle skills rotate toward the touch position. Circle
    /// skills move by the drag delta only when canMove is set. Full-screen skills, other range
    /// types and HUD-targeted skills ignore touches.
    /// </summary>
    public void onTouch(Vector2 touchPos, Vector2 delta)
    {
        SuperSkills skill = currentActiveSuperSkill;


        if (skill.isTargetTeam || skill.isTargetMonster2)
        {
            // 這是這是用HUD的 不能在這做調整技能範圍
        }
        else
        {
            // 一般技能的話
            switch (skill.superSkillData.rangeType)
            {
                case SuperSkillRangeType.FAN:
                case SuperSkillRangeType.RECTANGLE:
                    RotateSkillAiming(touchPos);
                    break;
                case SuperSkillRangeType.RECTANGLEANDCIRCLE:
                    RotateSkillAiming(touchPos);

                    break;
                case SuperSkillRangeType.CIRCLE:
                    if (skill.canMove)
                    {
                        MoveSkillAiming(delta);
                    }
                    break;
                case SuperSkillRangeType.FULLSCREEN:
                    break;
            }
        }




    }

    public void RotateSkillAiming(Vector2 mousePos)
    {
        SuperSkills skill = currentActiveSuperSkill;

        skill.UpdateAngle(mousePos);

        updateAfterRotateRange();

    }

    /// <summary>
    /// After a rotation the targets are refreshed, and flying skills also re-check whether the base
    /// position is a usable tile.
    /// </summary>
    public void updateAfterRotateRange()
    {
        SuperSkills skill = currentActiveSuperSkill;
        List<BattleObject> list = skill.GetObjectInRange();
        updateAim(list);

        if (skill.isFly)
        {
            checkTeleportCanFire();
        }
    }

    public void MoveSkillAiming(Vector2 delta)
    {
        SuperSkills skill = currentActiveSuperSkill;
    
        skill.updatePos(delta);
        updateAfterMoveRange();
    }

    /// <summary>
    /// After a move, teleport and summon skills may fire only from a usable tile, while every other
    /// skill can fire; targets are refreshed unless the skill's range is NO.
    /// </summary>
    public void updateAfterMoveRange()
    {
        SuperSkills skill = currentActiveSuperSkill;
        if (skill.isTeleport || skill.isSummon)
        {
            checkTeleportCanFire();
        }
        else
        {
            skill.canFire=true;
        }
        if (skill.superSkillData.range != SuperSkillRange.NO)
        {

            List<BattleObject> list = skill.GetObjectInRange();
            updateAim(list);

        }
    }

    /// <summary>
    /// canFire follows tileCanUseSkill at baseObject's position, and the base sprite's alpha is set
    /// to 2 when the position is usable and 1 when it is not. When rotateObject's first child is
    /// named "range", the base sprite is found under rotateObject's parent, and in the usable case
    /// the "_alpha" float on that child's second child is set to 1. Otherwise base is a child of
    /// rotateObject.
    /// </summary>
    private void checkTeleportCanFire()
    {
        SuperSkills skill = currentActiveSuperSkill;
        if (tileCanUseSkill(skill.baseObject.position))
        {
            skill.canFire = true;
            if (skill.rotateObject.GetChild(0).name == "range")
            {
                skill.rotateObject.GetChild(0).GetChild(1).GetComponent<Renderer>().material.SetFloat("_alpha", 1);
                Material material = skill.rotateObject.parent.FindChild("base").GetComponent<SpriteRenderer>().material;
                material.color = new Color(material.color.r, material.color.g, material.color.b, 2);
            }
            else
            {
                Material material = skill.rotateObject.FindChild("base").GetComponent<SpriteRenderer>().material;
                material.color = new Color(material.color.r, material.color.g, material.color.b, 2);
            }
        }
        else
        {
            skill.canFire = false;
            if (skill.rotateObject.GetChild(0).name == "range")
            {

                Material material = skill.rotateObject.parent.FindChild("base").GetComponent<SpriteRenderer>().material;
                material.color = new Color(material.color.r, material.color.g, material.color.b, 1);
            }
            else
            {
                Material material = skill.rotateObject.FindChild("base").GetComponent<SpriteRenderer>().material;

                material.color = new Color(material.color.r, material.color.g, material.color.b, 1);
            }
        }
    }

    /// <summary>
    /// Reports the indicator, base, team picks and gathered targets to the scene, then runs the
    /// shared firing steps with the same target list.
    /// </summary>
    public bool ConfirmUseSkill()
    {
        SuperSkills skill = currentActiveSuperSkill;
        List<BattleObject> targetInHit = skill.GetObjectInRange();
        tempSceneController.onConfirmUseSkill(skill.rotateObject, targetInHit, skill.targetTeamId, skill.baseObject);

        return ConfirmUseSkill(targetInHit);

    }

    /// <summary>
    /// Before the skill starts, this calls beforeUseSkill, resets the hero's hyper state, switches
    /// to HEROSKILLUSE and calls TapedConfirmSkill, in that order. Only one coroutine starts,
    /// chosen in the order teleport, exchange, fly, then the general UseSkill, and it runs on the
    /// skill component itself. The result is always true, all marks are cleared, and the skill-use
    /// statistic is counted once per call.
    /// </summary>
    public bool ConfirmUseSkill(List<BattleObject> targetInHit)
    {
        SuperSkills skill = currentActiveSuperSkill;
        tempSceneController.beforeUseSkill();

        tempSceneController.heroesList[currentActiveHeroID].resetHyperBeforeSkill();


        tempSceneController.UpdateRoundStates(BattleProcess.RoundStates.HEROSKILLUSE);
        tempSceneController.TapedConfirmSkill();


        List<SuperSkillStatus> han = skill.superSkillData.statusList;



        if (skill.isTeleport)
        {

            skill.StartCoroutine(skill.UseSkill_TELEPORT(targetInHit, skill.rotateObject.transform.position));
            targetPosition=Vector3.zero;

        }
        else if (skill.isExchange)
        {
            skill.StartCoroutine(skill.UseSkill_EXCHANGE(targetInHit));
        }
        else if (skill.isFly)
        {
           skill.StartCoroutine(skill.UseSkill_FlyToPosition(targetInHit));
        }
        else
        {
            skill.StartCoroutine(skill.UseSkill(targetInHit));
        }

        // The indicator is hidden only for range types that can have shown one.
        if (skill.superSkillData.rangeType != SuperSkillRangeType.FULLSCREEN
             && skill.superSkillData.rangeType != SuperSkillRangeType.TARGET_ONE
             && skill.superSkillData.rangeType != SuperSkillRangeType.TARGET_TWO)
        {
            skill.showRangeObject(false);
        }

        removeAllAim();
        StatisticController.GetInstance().AddToBattleStat(BattleStatName.Number_Of_Skill_Used, 1);

        return true;
    }

    /// <summary>
    /// Once the round is in HEROSKILLUSE the cancel does nothing, so a confirmed skill runs on.
    /// Otherwise the scene is told and its round flow is reverted, the indicator and all marks are
    /// removed, the local hero's attack hint comes back, and hero move input is reset.
    /// </summary>
    public void CancelUseSkill()
    {
        SuperSkills skill = currentActiveSuperSkill;
        if (currentActiveSuperSkill == null)
        {
            int myplayerIndex = tempSceneController.getMyPlayerIndex();
            skill = tempSceneController.heroesList[myplayerIndex].mSuperSkillControl;
        }
        if (tempSceneController.roundState != BattleProcess.RoundStates.HEROSKILLUSE)
        {
            tempSceneController.TapedCancelSkill();
            tempSceneController.CancelUseSkill_UpdateRoundFlow();

            if (skill.superSkillData.rangeType != SuperSkillRangeType.FULLSCREEN
             && skill.superSkillData.rangeType != SuperSkillRangeType.TARGET_ONE
             && skill.superSkillData.rangeType != SuperSkillRangeType.TARGET_TWO)
            {
                skill.showRangeObject(false);
            }
            removeAllAim();
            tempSceneController.heroesList[tempSceneController.getMyPlayerIndex()].displayController.DisplayCanAttack();
            FingerGestureForBattle.getInstance().ResetHeroMoveInput2();
        }
    }

    public bool CheckSkillReady(SuperSkills superSkill)
    {
        if (superSkill.currentSP == superSkill.maxSP) return true;

        return false;
    }

    /// <summary>
    /// Marks each live object in targetList as locked by the local hero and unmarks every other
    /// one. listTmp is the same list object as targetList, so objects added for SIXFLY skills are
    /// also added to the caller's list.
    /// </summary>
    public void updateAim(List<BattleObject> targetList)
    {
        Heros local = tempSceneController.heroesList[tempSceneController.getMyPlayerIndex()];
        List<BattleObject> list = allBattleObject();
        
        List<BattleObject> listTmp = new List<BattleObject>();
        listTmp = targetList;
        if (currentActiveSuperSkill.SIXFLY)
        {
            foreach (BattleObject b in list)
            {

                if (!(b is Heros) && !(targetList.Contains(b)))
                {
                    Vector2 vec2 = new Vector2(b.transform.position.x, b.transform.position.y);
                    Vector2 vec2Rotate = new Vector2(currentActiveSuperSkill.rotateObject2.position.x, currentActiveSuperSkill.rotateObject2.position.y);
                    double dist = Vector2.Distance(vec2Rotate, vec2);
                    // For SIXFLY skills, non-hero objects near rotateObject2 are added. coinSize
                    // divided by itself is 1, so the reach is 8.5 units: an object 8 units away is
                    // added and one 9 units away is not. A coinSize of 0 gives NaN, and then the
                    // test fails.
                    float distValue = 7.5f + (float)b.coinSize / (float)b.coinSize;
                    if (distValue >= dist)
                    {
                        listTmp.Add(b);
                    }
                }
            }
        }

        foreach (BattleObject b in list)
        {
            if (listTmp.Contains(b))
            {
                b.TargetLockMe(local);
            }
            else
            {
                b.TargetUnlockMe(local);
            }
            // When the local hero's skill has healDamage set, heroes are always unmarked, even
            // ones that were just locked above.
            if (b.battleObjectType == BattleObject.BattleObjectType.HERO && local.mSuperSkillControl.healDamage == true)
            {
                b.TargetUnlockMe(local);
            }
        }
    }

    /// <summary>
    /// Gathers non-null, alive, active objects from heroes, monsters, attackable props and hero
    /// NPCs, in that order; props and NPCs are skipped when their source is null.
    /// </summary>
    public List<BattleObject> allBattleObject()
    {
        List<BattleObject> listTotal = new List<BattleObject>();

        foreach (BattleObject b in tempSceneController.heroesList)
        {
            if (b != null && b.surival && b.gameObject.activeSelf)
            {
                listTotal.Add(b);
            }
        }
        foreach (BattleObject b in tempSceneController.monstersList)
        {
            if (b != null && b.surival && b.gameObject.activeSelf)
            {
                listTotal.Add(b);
            }
        }

        if (tempSceneController.propsController != null)
        {
            foreach (BattleObject b in tempSceneController.propsController.heroCanAttackList)
            {
                if (b != null && b.surival && b.gameObject.activeSelf)
                {
                    listTotal.Add(b);
                }
            }
        }

        if(tempSceneController.heroNpcList!=null)
        {
            foreach (BattleObject b in tempSceneController.heroNpcList)
            {
                if (b != null && b.surival && b.gameObject.activeSelf)
                {
                    listTotal.Add(b);
                }
            }
        }

        return listTotal;

    }

    /// <summary>
    /// Unmarks objects from the same four sources with the same filter as allBattleObject, whatever
    /// their current mark.
    /// </summary>
    public void removeAllAim()
    {

        BattleObject local = tempSceneController.heroesList[tempSceneController.getMyPlayerIndex()];
        foreach (BattleObject b in tempSceneController.heroesList)
        {
            if (b != null && b.surival && b.gameObject.activeSelf)
            {
                b.TargetUnlockMe(local);
            }
        }
        foreach (BattleObject b in tempSceneController.monstersList)
        {
            if (b != null && b.surival && b.gameObject.activeSelf)
            {
                b.TargetUnlockMe(local);
            }
        }
        if (tempSceneController.propsController != null)
        {
            foreach (BattleObject b in tempSceneController.propsController.heroCanAttackList)
            {
                if (b != null && b.surival && b.gameObject.activeSelf)
                {
                    b.TargetUnlockMe(local);
                }
            }
        }
        if (tempSceneController.heroNpcList != null)
        {
            foreach (BattleObject b in tempSceneController.heroNpcList)
            {
                if (b != null && b.surival && b.gameObject.activeSelf)
                {
                    b.TargetUnlockMe(local);
                }
            }
        }
    }

    /// <summary>
    /// A position is usable when the tile map accepts it for movement skills and the MoveRange on
    /// that hero's base object allows firing. The hero is looked up by currentHeroID, not
    /// currentActiveHeroID.
    /// </summary>
    public bool tileCanUseSkill(Vector3 pos)
    {


        Heros hero = tempSceneController.heroesList[tempSceneController.currentHeroID];
        return tempSceneController.mTileMap.validPositionForUseMoveSkill(pos) 
            && hero.mSuperSkillControl.baseObject.GetComponent<MoveRange>().canFire();
    }

    /// <summary>
    /// Passes the pick to the skill of the local player's current hero, then refreshes the marks
    /// from currentActiveSuperSkill's range.
    /// </summary>
    public void reportTargetHero(int teamId)
    {
        SuperSkills skill = tempSceneController.getMyHeroList()[tempSceneController.getMyCurrentHeroTeamId()].mSuperSkillControl;
        skill.reportTargetHero(teamId);
        List<BattleObject> list = currentActiveSuperSkill.GetObjectInRange();
        updateAim(list);
    }
    public void reportTargetMonster(int index)
    {
        SuperSkills skill = tempSceneController.getMyHeroList()[tempSceneController.getMyCurrentHeroTeamId()].mSuperSkillControl;
        skill.reportTargetMonster(index);
        List<BattleObject> list = currentActiveSuperSkill.GetObjectInRange();
        // When isbject2 is set, the skill's Range objects are marked along with the objects in
        // range.
        if (skill.isbject2)
        {
            list.AddRange(skill.Range);
        }
        updateAim(list);
    }

    /// <summary>
    /// Replays a skill from a data dictionary. If UseSkill succeeds, an optional indicator pose is
    /// applied, targets are rebuilt from indices, and team picks replace targetTeamId; after one
    /// second the skill is confirmed with that list. When rangePosX/Y/Z exist, rangeRotate and
    /// rangeScale must exist too, and "target" is always required. Each index is unboxed with
    /// (int), so it must be a boxed int, and it indexes the matching scene list.
    /// </summary>
    public IEnumerator useSkillByData(int teamId, SuperSkills superSkill, Dictionary<string, object> data)
    {
        if (UseSkill(teamId, superSkill))
        {
            if (data.ContainsKey("rangePosX") &&
                data.ContainsKey("rangePosY") &&
                data.ContainsKey("rangePosZ"))
            {
                Vector3 rangePos = new Vector3(Convert.ToSingle(data["rangePosX"]),
                                               Convert.ToSingle(data["rangePosY"]),
                                               Convert.ToSingle(data["rangePosZ"]));
                float rangeRotate = Convert.ToSingle(data["rangeRotate"]);
                float rangeScale = Convert.ToSingle(data["rangeScale"]);
                Transform range = superSkill.rotateObject;
                // Stores the angle on the skill as well, so the skill's own state agrees with the
                // rotation applied next.
                superSkill.newAngle = rangeRotate;
                range.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, rangeRotate));
                range.localScale = new Vector3(range.localScale.x, rangeScale, range.localScale.z);
                range.position = rangePos;

                if (data.ContainsKey("range2PosX") &&
                    data.ContainsKey("range2PosY") &&
                    data.ContainsKey("range2PosZ"))
                {
                    Vector3 rangePos2 = new Vector3(Convert.ToSingle(data["range2PosX"]),
                                               Convert.ToSingle(data["range2PosY"]),
                                               Convert.ToSingle(data["range2PosZ"]));
                    Transform range2 = superSkill.baseObject;
                    range2.position = rangePos2;
                }
                // Both refreshes run, so canFire and the target marks follow the replayed pose
                // whichever way the skill aims.
                updateAfterRotateRange();
                updateAfterMoveRange();
            }

            List<BattleObject> targetList = new List<BattleObject>();
            Dictionary<string, object> target = (Dictionary<string, object>)data["target"];
            if (target.ContainsKey("hero"))
            {
                List<object> heroTarget = (List<object>)target["hero"];
                for (int i = 0; i < heroTarget.Count; i++)
                {
                    targetList.Add(tempSceneController.heroesList[(int)heroTarget[i]]);
                }
            }
            if (target.ContainsKey("heroNpc"))
            {
                List<object> heroNpcTarget = (List<object>)target["heroNpc"];
                for (int i = 0; i < heroNpcTarget.Count; i++)
                {
                    targetList.Add(tempSceneController.heroNpcList[(int)heroNpcTarget[i]]);
                }
            }
            if (target.ContainsKey("monster"))
            {
                List<object> monsterTarget = (List<object>)target["monster"];
                for (int i = 0; i < monsterTarget.Count; i++)
                {
                    targetList.Add(tempSceneController.monstersList[(int)monsterTarget[i]]);
                }
            }
            if (target.ContainsKey("summon"))
            {
                List<object> summonTarget = (List<object>)target["summon"];
                for (int i = 0; i < summonTarget.Count; i++)
                {
                    targetList.Add(tempSceneController.summonsList[(int)summonTarget[i]]);
                }
            }
            if (target.ContainsKey("props"))
            {
                List<object> propsTarget = (List<object>)target["props"];
                List<BattleObject> propsList = PropsController.getInstance().heroCanAttackList;
                for (int i = 0; i < propsTarget.Count; i++)
                {
                    targetList.Add(propsList[(int)propsTarget[i]]);
                }
            }

            if (data.ContainsKey("team"))
            {
                List<object> team = (List<object>)data["team"];
                if (superSkill.targetTeamId == null)
                {
                    superSkill.targetTeamId = new List<int>();
                }
                else
                {
                    superSkill.targetTeamId.Clear();
                }
                for (int i = 0; i < team.Count; i++)
                {
                    superSkill.targetTeamId.Add((int)team[i]);
                }
            }

            // Clears all marks, then marks exactly the replayed targets, whatever the range
            // refresh above marked.
            removeAllAim();
            updateAim(targetList);

            // The one-second wait keeps the replayed aim visible before the skill fires.
            yield return new WaitForSeconds(1.0f);

                ConfirmUseSkill(targetList);
        }
         
    }
}
