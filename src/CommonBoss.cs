/*
 * Builds a data-driven boss monster out of a list of configured actions and runs them on its turn.
 * setupBossParam parses each entry into three parts: an action type, an ActionFactor gate based on
 * HP and damage taken this round, and a typed data object. It calls the matching setup_ method and
 * appends the result to actionDataList, so list order sets both execution order and save-slot
 * index. On the boss's turn MonsterAction walks that list and sends every accorded entry through
 * doAction to an action_ coroutine. Many skills take two turns: one turn shows a range and sets a
 * charging flag, and a later turn resolves damage. getSave/loadSave persist those flags, angles
 * and positions by list index. The AddStatus, Damage, DirectDamage and getAtk overrides read the
 * same list, and several fields (skillRange, theAngle, damage, rangeAngle, attackStatus, status)
 * are shared between skills, so the last setup_ to write one wins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Derives from Monster and overrides its turn, damage, status, hurt, collision and save hooks;
/// almost every override loops over actionDataList, so the same class behaves very differently
/// depending on which entries were configured.
/// </summary>
public class CommonBoss : Monster
{

    /// <summary>
    /// One configured action. data holds the parse result for the type (SkillData, GroupData,
    /// StatusData, HealData or AtkData) and is null for Move and LinkFire; readers cast it by
    /// actionType, as getAtk does for NormalAttack.
    /// </summary>
    public class CommonBoss_ActionData
    {

        public CommonBoss.CommonBoss_ActionType actionType;

        public object data;

        public CommonBoss.CommonBoss_ActionFactor actionFactor;

        public CommonBoss_ActionData(CommonBoss.CommonBoss_ActionType actionType, CommonBoss.CommonBoss_ActionFactor actionFactor, object data)
        {
            this.actionType = actionType;
            this.data = data;
            this.actionFactor = actionFactor;
        }

    }

    /// <summary>
    /// Shared parameter record for most skill types; each action reads only the fields it needs, so
    /// most fields are left at their parse defaults for any one skill.
    /// </summary>
    public class CommonBoss_SkillData
    {

        public float damage;

        public int count;

        public float size;

        /// <summary>
        /// A negative value (the parse default is -1) disables fixed-HP damage; at 0 or above,
        /// damageHero stops using attack-based damage and instead deals the target's current HP
        /// minus this value to hero-side targets.
        /// </summary>
        public float fixHeroHp;

        public float fixMonsterHp;

        public int action1;

        public int action2;

        /// <summary>
        /// Stored as an int and cast to CoinsStatus.status by setup_SkillTransform, which applies
        /// it to the boss after a rush.
        /// </summary>
        public int brokenStatus;

        /// <summary>
        /// A per-hero factor unless fixBrokenRemain is non-zero; ResetBrokenRemain turns it into a
        /// whole turn count by multiplying by the hero count.
        /// </summary>
        public float brokenRemain;

        public int fixBrokenRemain;

        /// <summary>
        /// Read as degrees for fan ranges, but as the full width in world units for rectangle
        /// ranges (halved in CheckObjectInRange_Rectangle).
        /// </summary>
        public int rangeAngle;

        public int brokeCount;

        public int attackStatus;

        public int attackStatusRemain;

        public float attackStatusFactor;

        /// <summary>
        /// Nested per-phase settings read only by SkillTransform and PoolMaster (keys such as
        /// damage, rangeAngle, underHP, protectCount); both setups call ContainsKey on them, so
        /// entries of those two types must supply both dictionaries.
        /// </summary>
        public Dictionary<string, object> version1;

        public Dictionary<string, object> version2;

        /// <summary>
        /// Reused by two skills: CallMonster compares it with each waiting monster's callMonsterID,
        /// and SkillExchange copies it into reviveParam as the living-fairy threshold for reviving.
        /// </summary>
        public int param1;

        private CommonBoss_SkillData(float damage, int count, float size, float fixHeroHp, float fixMonsterHp, int action1, int action2, int brokenStatus, float brokenRemain, int fixBrokenRemain, int rangeAngle, int brokeCount, int attackStatus, int attackStatusRemain, float attackStatusFactor, Dictionary<string, object> version1, Dictionary<string, object> version2, int param1)
        {
            this.damage = damage;
            this.count = count;
            this.size = size;
            this.fixHeroHp = fixHeroHp;
            this.fixMonsterHp = fixMonsterHp;
            this.action1 = action1;
            this.action2 = action2;
            this.brokenStatus = brokenStatus;
            this.brokenRemain = brokenRemain;
            this.fixBrokenRemain = fixBrokenRemain;
            this.rangeAngle = rangeAngle;
            this.brokeCount = brokeCount;
            this.attackStatus = attackStatus;
            this.attackStatusRemain = attackStatusRemain;
            this.attackStatusFactor = attackStatusFactor;
            this.version1 = version1;
            this.version2 = version2;
            this.param1 = param1;
        }

        /// <summary>
        /// Every key is optional. A missing key takes a default: 1 for damage, count, size and
        /// attackStatusFactor, -1 for the two fixed-HP values, 2 for brokenStatus, 0.7 for
        /// brokenRemain, null for the version dictionaries and 0 for everything else. For example
        /// {"damage":2.5} yields damage 2.5, count 1, fixHeroHp -1. Numeric values pass through
        /// Parser.JsonParse so they are converted to the field type.
        /// </summary>
        public static CommonBoss.CommonBoss_SkillData parse(Dictionary<string, object> data)
        {
            float damage = data.ContainsKey("damage") ? Parser.JsonParse<float>(data["damage"]) : 1;
            int count = data.ContainsKey("count") ? Parser.JsonParse<int>(data["count"]) : 1;
            float size = data.ContainsKey("size") ? Parser.JsonParse<float>(data["size"]) : 1;
            float fixHeroHp = data.ContainsKey("fixHeroHp") ? Parser.JsonParse<float>(data["fixHeroHp"]) : -1;
            float fixMonsterHp = data.ContainsKey("fixMonsterHp") ? Parser.JsonParse<float>(data["fixMonsterHp"]) : -1;
            int action1 = data.ContainsKey("action1") ? Parser.JsonParse<int>(data["action1"]) : 0;
            int action2 = data.ContainsKey("action2") ? Parser.JsonParse<int>(data["action2"]) : 0;
            int brokenStatus = data.ContainsKey("brokenStatus") ? Parser.JsonParse<int>(data["brokenStatus"]) : 2;
            float brokenRemain = data.ContainsKey("brokenRemain") ? Parser.JsonParse<float>(data["brokenRemain"]) : 0.7f;
            int fixBrokenRemain = data.ContainsKey("fixBrokenRemain") ? Parser.JsonParse<int>(data["fixBrokenRemain"]) : 0;
            int rangeAngle = data.ContainsKey("rangeAngle") ? Parser.JsonParse<int>(data["rangeAngle"]) : 0;
            int brokeCount = data.ContainsKey("brokeCount") ? Parser.JsonParse<int>(data["brokeCount"]) : 0;
            int attackStatus = data.ContainsKey("attackStatus") ? Parser.JsonParse<int>(data["attackStatus"]) : 0;
            int attackStatusRemain = data.ContainsKey("attackStatusRemain") ? Parser.JsonParse<int>(data["attackStatusRemain"]) : 0;
            float attackStatusFactor = data.ContainsKey("attackStatusFactor") ? Parser.JsonParse<float>(data["attackStatusFactor"]) : 1;
            // Cast directly rather than parsed, so a present value must already be a
            // Dictionary<string, object> or the cast throws InvalidCastException.
            Dictionary<string, object> version1 = data.ContainsKey("version1") ? (Dictionary<string, object>)data["version1"] : null;
            Dictionary<string, object> version2 = data.ContainsKey("version2") ? (Dictionary<string, object>)data["version2"] : null;
            int param1 = data.ContainsKey("param1") ? Parser.JsonParse<int>(data["param1"]) : 0;
            return new CommonBoss.CommonBoss_SkillData(damage, count, size, fixHeroHp, fixMonsterHp, action1, action2, brokenStatus, brokenRemain, fixBrokenRemain, rangeAngle, brokeCount, attackStatus, attackStatusRemain, attackStatusFactor, version1, version2, param1);

        }

    }

    /// <summary>
    /// Movement settings for the Move action, handed to MonsterMove each time it runs.
    /// </summary>
    public class CommonBoss_MoveData
    {

        public Monster.AItype ai;

        public bool showArea;

        private CommonBoss_MoveData(Monster.AItype ai, bool showArea)
        {
            this.ai = ai;
            this.showArea = showArea;
        }

        public static CommonBoss.CommonBoss_MoveData parse(Dictionary<string, object> data)
        {
            // A missing "ai" key falls back to AItype value 0, and a missing "showArea" key to
            // true.
            Monster.AItype ai = (Monster.AItype)(data.ContainsKey("ai") ? Parser.JsonParse<int>(data["ai"]) : 0);
            bool showArea = data.ContainsKey("showArea") ? Parser.JsonParse<bool>(data["showArea"]) : true;
            return new CommonBoss.CommonBoss_MoveData(ai, showArea);

        }

    }

    /// <summary>
    /// Identifies a group number that DamageOne and ReviveMonster look for in other monsters'
    /// paramData lists.
    /// </summary>
    public class CommonBoss_GroupData
    {

        public int group;

        private CommonBoss_GroupData(int group)
        {
            this.group = group;
        }

        public static CommonBoss.CommonBoss_GroupData parse(Dictionary<string, object> data)
        {
            // "group" is required: unlike the other parsers there is no ContainsKey guard, so an
            // entry without it throws KeyNotFoundException during setupBossParam.
            int group = Parser.JsonParse<int>(data["group"]);
            return new CommonBoss.CommonBoss_GroupData(group);

        }

    }

    /// <summary>
    /// Status list plus targeting flags, shared by IgnoreStatus, FullScreenStatus and
    /// MarkingStatus. Each element of status is either a plain int status id or a dictionary with
    /// id, param and param2.
    /// </summary>
    public class CommonBoss_StatusData
    {

        public List<object> status;

        public bool hero;

        public bool monster;

        public string fx;

        public string sfx;

        public int remain;

        private CommonBoss_StatusData(List<object> status, bool hero, bool monster, string fx, string sfx, int remain)
        {
            this.status = status;
            this.hero = hero;
            this.monster = monster;
            this.fx = fx;
            this.sfx = sfx;
            this.remain = remain;
        }

        public static CommonBoss.CommonBoss_StatusData parse(Dictionary<string, object> data)
        {
            // "status" is required; IgnoreStatus calls Contains on this list and the status
            // actions iterate it, so it cannot be absent.
            List<object> status = Parser.JsonParse<List<object>>(data["status"]);
            bool hero = data.ContainsKey("hero") ? Parser.JsonParse<bool>(data["hero"]) : false;
            bool monster = data.ContainsKey("monster") ? Parser.JsonParse<bool>(data["monster"]) : false;
            // An empty string here means no effect or sound; the status actions compare fx and sfx
            // with string.Empty before building a resource path from them.
            string fx = data.ContainsKey("fx") ? Parser.JsonParse<string>(data["fx"]) : string.Empty;
            string sfx = data.ContainsKey("sfx") ? Parser.JsonParse<string>(data["sfx"]) : string.Empty;
            // Turn count passed as the duration of each SuperSkillStatus the status actions
            // create; it defaults to 0 when absent.
            int remain = data.ContainsKey("remain") ? Parser.JsonParse<int>(data["remain"]) : 0;
            return new CommonBoss.CommonBoss_StatusData(status, hero, monster, fx, sfx, remain);

        }

    }

    /// <summary>
    /// heal multiplies the boss's recover stat; size is the scale given to the circular range that
    /// picks which monsters are healed.
    /// </summary>
    public class CommonBoss_HealData
    {

        public float heal;

        public float size;

        private CommonBoss_HealData(float heal, float size)
        {
            this.heal = heal;
            this.size = size;
        }

        public static CommonBoss.CommonBoss_HealData parse(Dictionary<string, object> data)
        {
            float heal = data.ContainsKey("heal") ? Parser.JsonParse<float>(data["heal"]) : 1;
            float size = data.ContainsKey("size") ? Parser.JsonParse<float>(data["size"]) : 1;
            return new CommonBoss.CommonBoss_HealData(heal, size);

        }

    }

    /// <summary>
    /// atk multiplies the boss's attack to give the buff amount; size is the scale given to the
    /// circular range that picks which monsters are buffed.
    /// </summary>
    public class CommonBoss_AtkData
    {

        public float atk;

        public float size;

        private CommonBoss_AtkData(float atk, float size)
        {
            this.atk = atk;
            this.size = size;
        }

        public static CommonBoss.CommonBoss_AtkData parse(Dictionary<string, object> data)
        {
            float atk = data.ContainsKey("atk") ? Parser.JsonParse<float>(data["atk"]) : 1;
            float size = data.ContainsKey("size") ? Parser.JsonParse<float>(data["size"]) : 1;
            return new CommonBoss.CommonBoss_AtkData(atk, size);

        }

    }

    /// <summary>
    /// The config stores these as integers in "type", so member order is significant: Move is 0,
    /// SkillCircle 3, SkillExchange 20, PoolMaster 24 and AttackBuff 25. Inserting or reordering
    /// members changes how existing data is read.
    /// </summary>
    public enum CommonBoss_ActionType
    {
        Move,
        NormalAttack,
        CallMonster,
        SkillCircle,
        SkillClosely,
        SkillFullscreen,
        SkillRandom,
        SkillUnderHeroClosely,
        SkillUnderHeroRandom,
        ReviveMonster,
        DamageOne,
        LinkFire,
        IgnoreStatus,
        Heal,
        FullScreenStatus,
        MarkingStatus,
        SkillLinkMonster,
        SkillSkipAction,
        SkillClearSP,
        SkillConfusion,
        SkillExchange,
        SkillRush,
        Protection,
        SkillTransform,
        PoolMaster,
        AttackBuff,
    }

    /// <summary>
    /// Gate deciding whether an action (or a passive effect tied to it) is active right now, based
    /// on the boss's HP fraction and the fraction of max HP lost since its last turn.
    /// </summary>
    public class CommonBoss_ActionFactor
    {

        private float fromHp;

        private float toHp;

        private float hurtHpLessthan;

        private CommonBoss_ActionFactor(float fromHp, float toHp, float hurtHpLessthan)
        {
            this.fromHp = fromHp;
            this.toHp = toHp;
            this.hurtHpLessthan = hurtHpLessthan;
        }

        /// <summary>
        /// Without a "factor" object the gate is (0, 1, 1): active for any HP above zero up to
        /// full, and while round damage stays under 100% of max HP. Inside a factor each key also
        /// defaults independently.
        /// </summary>
        public static CommonBoss.CommonBoss_ActionFactor parse(Dictionary<string, object> data)
        {
            if (data.ContainsKey("factor"))
            {
                Dictionary<string, object> factor = Parser.JsonParse<Dictionary<string, object>>(data["factor"]);
                float fromHp = factor.ContainsKey("fromHp") ? Parser.JsonParse<float>(factor["fromHp"]) : 0;
                float toHp = factor.ContainsKey("toHp") ? Parser.JsonParse<float>(factor["toHp"]) : 1;
                float hurtHpLessthan = factor.ContainsKey("hurtHpLessthan") ? Parser.JsonParse<float>(factor["hurtHpLessthan"]) : 1;
                return new CommonBoss.CommonBoss_ActionFactor(fromHp, toHp, hurtHpLessthan);

            }
            else
            {
                return new CommonBoss.CommonBoss_ActionFactor(0, 1, 1);
            }
        }

        /// <summary>
        /// Example with maxHP 1000, hP 400 and roundHurtHp 150: HpPercent 0.4 and round loss 0.15,
        /// so fromHp 0.3 / toHp 0.5 / hurtHpLessthan 0.2 accords. The lower bound is exclusive and
        /// the upper inclusive, so full HP passes toHp 1 and an HP fraction exactly equal to fromHp
        /// fails.
        /// </summary>
        public bool accord(CommonBoss boss)
        {
            // Both divisions are floating-point; roundHurtHp is private to CommonBoss but readable
            // here because this class is nested inside it.
            float HpPercent = (float)boss.hP / (float)boss.maxHP;
            float roundLoseHpPercent = boss.roundHurtHp / (float)boss.maxHP;
            return HpPercent > fromHp && HpPercent <= toHp && roundLoseHpPercent < hurtHpLessthan;
        }

    }

    /// <summary>
    /// Integer values come from the config field action1 and are switched on in getSearchTarget: NO
    /// is 0, CLOSE is 11 and FAR is 12, which is why setup_SkillTransform's hardcoded 12 selects
    /// the farthest hero.
    /// </summary>
    private enum searchType
    {
        NO,
        LOWEST_HP,
        HIGHEST_HP,
        LOWEST_MAX_HP,
        HIGHEST_MAX_HP,
        LOWEST_ATK,
        HIGHEST_ATK,
        LOWEST_DEF,
        HIGHEST_DEF,
        LOWEST_RCV,
        HIGHEST_RCV,
        CLOSE,
        FAR,
    }

    /// <summary>
    /// Integer values come from the config field action2 of SkillExchange: 1 is NORMAL_ATTACK, 2–3
    /// circle, 4–5 fan and 6–7 rectangle, with each odd member also applying a status.
    /// </summary>
    private enum exchangeActionType
    {
        NO,
        NORMAL_ATTACK,
        CIRCLE_DAMAGE,
        CIRCLE_DAMAGE_STATUS,
        FAN_DAMGAE,
        FAN_DAMGAE_STATUS,
        RECT_DAMAGE,
        RECT_DAMAGE_STATUS,
    }

    /// <summary>
    /// Shared range indicator: SkillExchange sets it to a circle, fan or rectangle, SkillRush and
    /// SkillTransform to a rectangle, and PoolMaster to a circle of size 10; whichever of these
    /// setups runs last owns it.
    /// </summary>
    private Transform skillRange;

    /// <summary>
    /// Direction in degrees, 0 pointing up (+y) and increasing counter-clockwise, kept between the
    /// charge turn and the resolve turn so the attack fires where it was shown; it is also
    /// persisted in the save data of SkillExchange, SkillRush, SkillTransform and PoolMaster.
    /// </summary>
    private float theAngle;

    public bool isHunterBoss = false;

    /// <summary>
    /// Set to AttackNoDamage by Rush, Transform, PoolMaster and Protection setups; AfterStartEffect
    /// and EndSelfRound re-apply it to the boss with a 99999-turn duration.
    /// </summary>
    private CoinsStatus.status status;

    public CoinsStatus.status brokenStatus;

    /// <summary>
    /// Turn count used for the stun or broken status after a rush or pool jump; setups either copy
    /// fixBrokenRemain or scale the data factor through ResetBrokenRemain.
    /// </summary>
    public float brokenRemain;

    private int fixBrokenRemain;

    /// <summary>
    /// Status id applied by damageHero and rushDamage (0 means none); SkillFullscreen, SkillRandom
    /// and both UnderHero setups overwrite it, and so do SkillRush (0) and SkillTransform (1).
    /// </summary>
    private int attackStatus;

    private int attackStatusRemain;

    private float attackStatusFactor;

    /// <summary>
    /// Seconds of flight per world unit for rushes; useSkill multiplies it by the rush length to
    /// time each hit.
    /// </summary>
    private float timePerUnit;

    /// <summary>
    /// Damage multiplier used by rushDamage; SkillRush, SkillTransform and PoolMaster write it, and
    /// PoolMaster switches it between its two version values.
    /// </summary>
    private float damage;

    /// <summary>
    /// Holds the type of whichever entry setupBossParam parsed last, not a list of all types.
    /// </summary>
    public CommonBoss.CommonBoss_ActionType commonBossActionType;

    private List<CommonBoss_ActionData> actionDataList;

    /// <summary>
    /// Sum of damage passed to beforeDamage since the end of the boss's previous turn;
    /// ActionFactor.accord divides it by maxHP.
    /// </summary>
    private float roundHurtHp;

    /// <summary>
    /// attackStatusFactor starts at 1 so a skill that never sets it keeps a neutral factor.
    /// </summary>
    public CommonBoss()
        : base()
    {
        effectList = new List<Transform>();
        attackStatusFactor = 1f;
        actionDataList = new List<CommonBoss_ActionData>();
    }

    /// <summary>
    /// Must run before the boss acts, since every action_ coroutine reads data stored by its
    /// setup_. Each entry gets an action factor and a type cast from the required "type" field,
    /// then a typed parse and its setup_. The entry is then appended even when its data is null,
    /// keeping list indices aligned with getSave. setup() runs even when "commonBoss" is absent, so
    /// shapeList always exists afterwards.
    /// </summary>
    public void setupBossParam(Dictionary<string, object> param)
    {
        if (param.ContainsKey("commonBoss"))
        {
            List<object> commonBoss = Parser.JsonParse<List<object>>(param["commonBoss"]);
            for (int i = 0; i < commonBoss.Count; i++)
            {
                Dictionary<string, object> data = Parser.JsonParse<Dictionary<string, object>>(commonBoss[i]);
                CommonBoss.CommonBoss_ActionFactor actionFactor = CommonBoss.CommonBoss_ActionFactor.parse(data);
                // An unknown integer still casts to the enum; it matches no case, stores null
                // data, and later matches nothing in doAction either.
                CommonBoss.CommonBoss_ActionType type = (CommonBoss.CommonBoss_ActionType)Parser.JsonParse<int>(data["type"]);
                commonBossActionType = type;
                object skillData = null;
                // Move and LinkFire leave skillData null; DamageOne and ReviveMonster parse
                // GroupData, which requires "group".
                switch (type)
                {

                    case CommonBoss.CommonBoss_ActionType.Move:
                        {
                            CommonBoss.CommonBoss_MoveData moveData = CommonBoss.CommonBoss_MoveData.parse(data);
                            setup_Move(moveData);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.NormalAttack:
                        {
                            CommonBoss.CommonBoss_SkillData NormalAttack = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = NormalAttack;
                            setup_NormalAttack(NormalAttack);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.CallMonster:
                        {
                            CommonBoss.CommonBoss_SkillData CallMonster = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = CallMonster;
                            setup_CallMonster(CallMonster);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillCircle:
                        {
                            CommonBoss.CommonBoss_SkillData SkillCircle = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillCircle;
                            setup_SkillCircle(SkillCircle);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillClosely:
                        {
                            CommonBoss.CommonBoss_SkillData SkillClosely = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillClosely;
                            setup_SkillClosely(SkillClosely);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillFullscreen:
                        {
                            CommonBoss.CommonBoss_SkillData SkillFullscreen = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillFullscreen;
                            setup_SkillFullscreen(SkillFullscreen);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillRandom:
                        {
                            CommonBoss.CommonBoss_SkillData SkillRandom = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillRandom;
                            setup_SkillRandom(SkillRandom);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillUnderHeroClosely:
                        {
                            CommonBoss.CommonBoss_SkillData SkillUnderHeroClosely = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillUnderHeroClosely;
                            setup_SkillUnderHeroClosely(SkillUnderHeroClosely);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillUnderHeroRandom:
                        {
                            CommonBoss.CommonBoss_SkillData SkillUnderHeroRandom = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillUnderHeroRandom;
                            setup_SkillUnderHeroRandom(SkillUnderHeroRandom);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.ReviveMonster:
                        {
                            CommonBoss.CommonBoss_GroupData ReviveMonster = CommonBoss.CommonBoss_GroupData.parse(data);
                            skillData = ReviveMonster;
                            setup_ReviveMonster(ReviveMonster);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.DamageOne:
                        {
                            CommonBoss.CommonBoss_GroupData DamageOne = CommonBoss.CommonBoss_GroupData.parse(data);
                            skillData = DamageOne;
                            setup_DamageOne(DamageOne);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.LinkFire:
                        {
                            setup_LinkFire();
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.IgnoreStatus:
                        {
                            CommonBoss.CommonBoss_StatusData IgnoreStatus = CommonBoss.CommonBoss_StatusData.parse(data);
                            skillData = IgnoreStatus;
                            setup_IgnoreStatus(IgnoreStatus);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.Heal:
                        {
                            CommonBoss.CommonBoss_HealData Heal = CommonBoss.CommonBoss_HealData.parse(data);
                            skillData = Heal;
                            setup_Heal(Heal);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.FullScreenStatus:
                        {
                            CommonBoss.CommonBoss_StatusData FullScreenStatus = CommonBoss.CommonBoss_StatusData.parse(data);
                            skillData = FullScreenStatus;
                            setup_FullScreenStatus(FullScreenStatus);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.MarkingStatus:
                        {
                            CommonBoss.CommonBoss_StatusData MarkingStatus = CommonBoss.CommonBoss_StatusData.parse(data);
                            skillData = MarkingStatus;
                            setup_MarkingStatus(MarkingStatus);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillLinkMonster:
                        {
                            CommonBoss.CommonBoss_SkillData SkillLinkMonster = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillLinkMonster;
                            setup_SkillLinkMonster(SkillLinkMonster);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillSkipAction:
                        {
                            CommonBoss.CommonBoss_SkillData SkillSkipAction = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillSkipAction;
                            setup_SkillSkipAction(SkillSkipAction);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillClearSP:
                        {
                            CommonBoss.CommonBoss_SkillData SkillClearSP = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillClearSP;
                            setup_SkillClearSP(SkillClearSP);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillConfusion:
                        {
                            CommonBoss.CommonBoss_SkillData SkillConfusion = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillConfusion;
                            setup_SkillConfusion(SkillConfusion);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillExchange:
                        {
                            CommonBoss.CommonBoss_SkillData SkillExchange = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillExchange;
                            setup_SkillExchange(SkillExchange);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillRush:
                        {
                            CommonBoss.CommonBoss_SkillData SkillRush = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillRush;
                            setup_SkillRush(SkillRush);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.Protection:
                        {
                            CommonBoss.CommonBoss_SkillData Protection = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = Protection;
                            setup_Protection(Protection);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.SkillTransform:
                        {
                            CommonBoss.CommonBoss_SkillData SkillTransform = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = SkillTransform;
                            setup_SkillTransform(SkillTransform);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.PoolMaster:
                        {
                            CommonBoss.CommonBoss_SkillData PoolMaster = CommonBoss.CommonBoss_SkillData.parse(data);
                            skillData = PoolMaster;
                            setup_PoolMaster(PoolMaster);
                            break;
                        }

                    case CommonBoss.CommonBoss_ActionType.AttackBuff:
                        {
                            CommonBoss.CommonBoss_AtkData ATK = CommonBoss.CommonBoss_AtkData.parse(data);
                            skillData = ATK;
                            setup_Atk(ATK);
                            break;
                        }
                }
                // Appended after the switch so the list follows config order, which drives
                // MonsterAction order and the index used by getSave/loadSave.
                actionDataList.Add(new CommonBoss.CommonBoss_ActionData(type, actionFactor, skillData));
            }
        }
        // Builds shapeList after all entries are parsed.
        setup();
    }

    /// <summary>
    /// shapeList is filled only when all three shape lists are non-empty; otherwise it stays empty,
    /// setBossShape returns immediately, and PlayHurtAnimation falls back to SetHurtFace.
    /// </summary>
    protected void setup()
    {
        shapeList = new List<List<GameObject>>();
        // The resulting shape indices are 0, 1 and 2, matching the shapeID values the Transform
        // and PoolMaster skills assign.
        if (shape1.Count > 0 && shape2.Count > 0 && shape3.Count > 0)
        {
            shapeList.Add(shape1);
            shapeList.Add(shape2);
            shapeList.Add(shape3);
        }

    }

    /// <summary>
    /// Bosses of rarity 5 or 6 start the looping boss music before the base start effect runs.
    /// </summary>
    public override void BeforeStartEffect(bool waveEnter = false, float delay = 0)
    {
        if (rarity == 5 || rarity == 6) AudioController.PlayBGM("Sounds/SFX Master/ogg/Music/Heroes Flick_COOP Boss Battle Mastered_LOOP_V02", true);
        base.BeforeStartEffect(waveEnter, delay);
    }

    /// <summary>
    /// Passes straight to the base implementation.
    /// </summary>
    public override void Boss_Start_Effect_BasePop()
    {
        
        base.Boss_Start_Effect_BasePop();
    }

    /// <summary>
    /// Plays one jump sound per matching configuration; a boss with several of these skills plays
    /// several sounds. The base implementation is not called.
    /// </summary>
    public override void Boss_Start_Effect_Jump()
    {
        if (data_SkillExchange != null) {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_element_Jump");
        }
        if (data_SkillRush != null) {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Tree");
        }
        if (data_SkillTransform != null)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_crustacean");
        }
        if (AI == Monster.AItype.littleHunterBoss)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_diamond");
        }
    }
    /// <summary>
    /// Only SkillExchange bosses get a landing sound; the base implementation is not called.
    /// </summary>
    public override void Boss_Start_Effect_JumpOnGround()
    {
        if (data_SkillExchange != null) {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_element_drop_on_ground");
        }
    }

    /// <summary>
    /// Runs after the base start effect. It shares out damage deduction, starts the ice-block
    /// lookup, and applies the immune status chosen by setup. It then shows shape 0 and refreshes
    /// depth.
    /// </summary>
    public override void AfterStartEffect()
    {
        base.AfterStartEffect();
        //Sets Common_boss1 damage deduction
        if (data_SkillExchange != null) {
            // SkillExchange spreads damageDeduction evenly across the Fairy_ProtectBoss monsters
            // present. With damageDeduction 1 and four fairies, each receives 0.25. With no
            // fairies the loop body never runs, so nothing is divided.
            List<Monster> list = TempSceneController.GetInstance().monstersList;
            List<Fairy_ProtectBoss> Fairylist = new List<Fairy_ProtectBoss>();
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] is Fairy_ProtectBoss)
                {
                    Fairylist.Add(list[i].GetComponent<Fairy_ProtectBoss>());
                }
            }
            foreach (var boss in Fairylist)
            {
                boss.setDamageBossDeduction(damageDeduction / Fairylist.Count);
            }
        }

        if (data_Protection != null)
        {
            // The ice block controller is looked up in a coroutine that waits a second first;
            // PropsDamage and EndSelfRound use it afterwards.
            StartCoroutine(getIceBlockController());
        }

        Debug.Log("AfterStartEffect status: " + status);
        // Only the AttackNoDamage value set by Rush, Transform, PoolMaster or Protection is
        // applied here, lasting 99999 turns.
        if (status == CoinsStatus.status.AttackNoDamage)
        {
            AddStatus(this, status, 99999);
        }
        setBossShape(0, false);
        updateZ();
    }

    /// <summary>
    /// Swaps the shader on every shape renderer and on objectDisplay; shapeList must already exist,
    /// so call it after setupBossParam.
    /// </summary>
    public void SetShapeMaterial()
    {
        foreach (var list in shapeList)
        {
            foreach (var shape in list)
            {
                shape.GetComponent<Renderer>().material.shader = Shader.Find("Sam/Sprite/CG_Sprite");
            }
        }
        objectDisplay.GetComponent<Renderer>().material.shader = Shader.Find("Sam/Sprite/CG_Sprite");
    }

    /// <summary>
    /// Shared first phase of the charge skills: plays the charge effect on the boss and waits 0.5
    /// s, so callers that yield on it pause for that long.
    /// </summary>
    protected IEnumerator charge()
    {
        attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Hunter bosses get a kinematic Rigidbody2D, so physics collisions no longer move them.
    /// </summary>
    protected override void setBattleObjectType()
    {
        battleObjectType = BattleObjectType.BOSS;
        if (isHunterBoss)
        {
            GetComponent<Rigidbody2D>().isKinematic = true;
        }
    }

    /// <summary>
    /// Actions run only when mRemainRound is 0, which is the skill cooldown. Each entry is checked
    /// in list order: it runs if its factor accords now, or if it is a SkillCircle or UnderHero
    /// skill already charging, so a charge begun inside the HP window still resolves after leaving
    /// it. Every action is awaited before the next starts.
    /// </summary>
    protected override IEnumerator MonsterAction(bool isActionAgain = false)
    {
        BattleUIController.getInstance().setMonsterTurn(true);

        if ((int)mRemainRound == 0)
        {
            BattleFieldCamera.getInstance().addTarget(this);
            yield return new WaitForSeconds(0.5f);
            for (int i = 0; i < actionDataList.Count; i++)
            {
                // The factor is re-evaluated per entry, so damage or healing done by an earlier
                // action can change whether a later one runs.
                if (actionDataList[i].actionFactor.accord(this)
                    || (actionDataList[i].actionType == CommonBoss.CommonBoss_ActionType.SkillCircle && charging_SkillCircle)
                    || (actionDataList[i].actionType == CommonBoss.CommonBoss_ActionType.SkillUnderHeroClosely && charging_SkillUnderHeroClosely)
                    || (actionDataList[i].actionType == CommonBoss.CommonBoss_ActionType.SkillUnderHeroRandom && charging_SkillUnderHeroRandom))
                {
                    yield return StartCoroutine(doAction(actionDataList[i]));
                }
            }
        }
        
        // Cleared only here, so roundHurtHp always measures damage taken from the end of one boss
        // turn to the next.
        roundHurtHp = 0;
        UpdateRemainSkillCD();
        EndSelfRound();
    }

    /// <summary>
    /// After the base end of turn, a hunter boss configured with AttackNoDamage gets its immunity
    /// back once it has lapsed. This happens only when the boss has no PoolMaster skill and is not
    /// stunned. Without SkillTransform it also resets the ice blocks when Protection is configured.
    /// With SkillTransform it re-applies only while not broken and returns to shape 0.
    /// </summary>
    public override void EndSelfRound()
    {
        base.EndSelfRound();
        if (isHunterBoss && status == CoinsStatus.status.AttackNoDamage
            && data_PoolMaster == null && !CheckContainStatus(status) && !CheckContainStatus(CoinsStatus.status.Stunned))
        {
            if (data_SkillTransform == null)
            {
                AddStatus(this, CoinsStatus.status.AttackNoDamage, 99999);
                if (data_Protection != null){
                    iceBlockController.Reset();
                }
            }
            else if (!isBroke)
            {
                AddStatus(this, CoinsStatus.status.AttackNoDamage, 99999);
                shapeID = 0;
                setBossShape(shapeID);
            }

        }
    }

    /// <summary>
    /// Scales the per-hero brokenRemain factor into whole turns. Living heroes are counted, falling
    /// back to all non-null heroes when none are alive. The product is truncated and floored at 1.
    /// Example: 0.7 × 3 heroes = 2.1 → 2; 0.7 × 1 = 0.7 → 0 → 1. It multiplies the current field
    /// value, so each call scales again.
    /// </summary>
    protected void ResetBrokenRemain()
    {
        TempSceneController ts = TempSceneController.GetInstance();
        int heroCount = 0;
        List<Heros> heroes = ts.heroesList;
        for (int i = 0; i < heroes.Count; i++)
        {
            if (heroes[i] != null && heroes[i].surival)
            {
                heroCount++;
            }
        }
        // Fallback so that a setup running before any hero counts as alive still scales by the
        // party size.
        if (heroCount == 0)
        {
            for (int i = 0; i < heroes.Count; i++)
            {
                if (heroes[i] != null)
                {
                    heroCount++;
                }
            }
        }
        brokenRemain = (int)(brokenRemain * heroCount);
        if (brokenRemain < 1)
        {
            brokenRemain = 1;
        }
    }

    /// <summary>
    /// A Stunned or Frozen status skips the action and only hides the can-attack indicator.
    /// LinkFire, IgnoreStatus, DamageOne and Protection have no case here because they act through
    /// other hooks, so they do nothing when dispatched.
    /// </summary>
    protected IEnumerator doAction(CommonBoss_ActionData actionData)
    {
        bool skipAction = false;
        // mStatusList is scanned directly; the first matching status ends the scan.
        foreach (CoinsStatus ststus in mStatusList)
        {
            if (ststus.CheckIsStatus(CoinsStatus.status.Stunned)
                || ststus.CheckIsStatus(CoinsStatus.status.Frozen))
            {
                skipAction = true;
                break;
            }
        }
        if (!skipAction)
        {
            switch (actionData.actionType)
            {
                case CommonBoss_ActionType.Move:
                    yield return StartCoroutine(action_Move());
                    break;
                case CommonBoss_ActionType.NormalAttack:
                    yield return StartCoroutine(action_NormalAttack());
                    break;
                case CommonBoss_ActionType.CallMonster:
                    yield return StartCoroutine(action_CallMonster());
                    break;
                case CommonBoss_ActionType.SkillCircle:
                    yield return StartCoroutine(action_SkillCircle());
                    break;
                case CommonBoss_ActionType.SkillClosely:
                    yield return StartCoroutine(action_SkillClosely());
                    break;
                case CommonBoss_ActionType.SkillFullscreen:
                    yield return StartCoroutine(action_SkillFullscreen());
                    break;
                case CommonBoss_ActionType.SkillRandom:
                    yield return StartCoroutine(action_SkillRandom());
                    break;
                case CommonBoss_ActionType.SkillUnderHeroClosely:
                    yield return StartCoroutine(action_SkillUnderHeroClosely());
                    break;
                case CommonBoss_ActionType.SkillUnderHeroRandom:
                    yield return StartCoroutine(action_SkillUnderHeroRandom());
                    break;
                case CommonBoss_ActionType.ReviveMonster:
                    yield return StartCoroutine(action_ReviveMonster());
                    break;
                case CommonBoss_ActionType.Heal:
                    yield return StartCoroutine(action_Heal());
                    break;
                case CommonBoss_ActionType.FullScreenStatus:
                    yield return StartCoroutine(action_FullScreenStatus());
                    break;
                case CommonBoss_ActionType.MarkingStatus:
                    yield return StartCoroutine(action_MarkingStatus());
                    break;
                case CommonBoss_ActionType.SkillLinkMonster:
                    yield return StartCoroutine(action_SkillLinkMonster());
                    break;
                case CommonBoss_ActionType.SkillSkipAction:
                    yield return StartCoroutine(action_SkillSkipAction());
                    break;
                case CommonBoss_ActionType.SkillClearSP:
                    yield return StartCoroutine(action_SkillClearSP());
                    break;
                case CommonBoss_ActionType.SkillConfusion:
                    yield return StartCoroutine(action_SkillConfusion());
                    break;
                case CommonBoss_ActionType.SkillExchange:
                    yield return StartCoroutine(action_SkillExchange());
                    break;
                case CommonBoss_ActionType.SkillRush:
                    yield return StartCoroutine(action_SkillRush());
                    break;
                case CommonBoss_ActionType.Protection:
                    yield return StartCoroutine(action_Protection());
                    break;
                case CommonBoss_ActionType.SkillTransform:
                    yield return StartCoroutine(action_SkillTransform());
                    break;
                case CommonBoss_ActionType.PoolMaster:
                    yield return StartCoroutine(action_PoolMaster());
                    break;
                case CommonBoss_ActionType.AttackBuff:
                    yield return StartCoroutine(action_ATK());
                    break;
            }
        }
        else
        {
            mDisplayController.HideCanAttack();
            // A zero-second wait keeps both branches yielding at least once.
            yield return new WaitForSeconds(0f);
        }
    }

    /// <summary>
    /// Empty override: the base behaviour for touch base display is suppressed for this boss.
    /// </summary>
    public override void onTouchShowBase(bool show)
    {

    }

    /// <summary>
    /// Takes a circle indicator from SceneResources and sizes it through getSkillRange; the range
    /// starts hidden.
    /// </summary>
    public Transform getSkillRange_Circle(float size, bool followCoin = true)
    {
        Transform rotateObject = SceneResources.GetInstance().GetSkillRange_Monster(SuperSkillRangeType.CIRCLE);
        rotateObject = getSkillRange(rotateObject, size, followCoin);
        return rotateObject;
    }

    /// <summary>
    /// Sets the material's _Angle to the fan's opening in degrees, which is why fan checks use the
    /// same rangeAngle value.
    /// </summary>
    public Transform getSkillRange_Fan(float size, int rangeAngle, bool followCoin = true)
    {
        Transform rotateObject = SceneResources.GetInstance().GetSkillRange_Monster(SuperSkillRangeType.FAN);
        rotateObject = getSkillRange(rotateObject, size, followCoin);
        // Path: the fan mesh sits on the first child of the range object.
        rotateObject.GetChild(0).GetComponent<MeshFilter>().GetComponent<Renderer>().material.SetFloat("_Angle", rangeAngle);
        return rotateObject;
    }

    /// <summary>
    /// The width is passed to getSkillRange as rectW (x scale) and size becomes the y scale, i.e.
    /// the length.
    /// </summary>
    public Transform getSkillRange_Rect(float size, float rectW, bool followCoin = true)
    {
        Transform rotateObject = SceneResources.GetInstance().GetSkillRange_Monster(SuperSkillRangeType.RECTANGLE);
        rotateObject = getSkillRange(rotateObject, size, followCoin, rectW);
        // The shader ratio is computed from the class field rangeAngle divided by size, e.g.
        // rangeAngle 2 and size 8 give 0.25.
        rotateObject.GetChild(0).GetChild(1).GetComponent<Renderer>().material.SetFloat("_ratio", rangeAngle / size);
        return rotateObject;
    }

    /// <summary>
    /// Configures a range object and returns the same transform, so it also resizes an existing
    /// range (SkillRush and SkillTransform call it again with a new length). It parents to the boss
    /// display when followCoin is true, sets local z 1 and hides it, then sets the scale. The child
    /// is placed at local z −1 and the result registered with the display controller.
    /// </summary>
    public Transform getSkillRange(Transform rotateObject, float size, bool followCoin = true, float rectW = 0)
    {
        // UnderHero ranges pass false so they stay where they are placed instead of following the
        // boss.
        if (followCoin)
        {
            rotateObject.SetParent(displayController.displayer);
        }
        rotateObject.localPosition = new Vector3(0, 0, 1);
        rotateObject.gameObject.SetActive(false);
        // rectW 0 means a circle or fan, scaled uniformly; a non-zero rectW gives a rectangle with
        // x as width and y as length.
        if (rectW != 0)
        {
            rotateObject.localScale = new Vector3(rectW, size, 1);
        }
        else
        {
            rotateObject.localScale = new Vector3(size, size, 1);
        }
        rotateObject.GetChild(0).localPosition = new Vector3(0, 0, -1);
        displayController.setBossSkillRange(rotateObject);
        return rotateObject;
    }

    /// <summary>
    /// Forces world z to −1 after showing, so the indicator draws in front regardless of the
    /// parent's depth.
    /// </summary>
    private void updateSkillRangeZ(Transform range)
    {
        Vector3 pos = range.transform.position;
        pos.z = -1;
        range.transform.position = pos;
    }

    /// <summary>
    /// Every show or hide through this helper also resets the range depth.
    /// </summary>
    private void showSkillRange(Transform range, bool show)
    {
        range.gameObject.SetActive(show);
        updateSkillRangeZ(range);
    }

    /// <summary>
    /// Circle hit test on the XY plane. Null, dead or inactive objects are skipped, and a null list
    /// gives an empty result. An object is included when its distance from the range centre is at
    /// most half the range's x scale plus a quarter of its coinSize. Example: scale 4 and coinSize
    /// 2 allow a distance up to 2.5.
    /// </summary>
    protected List<BattleObject> checkObjectInRange_Circle(Transform range, List<BattleObject> battleObjectList)
    {
        List<BattleObject> objectInRangeList = new List<BattleObject>();
        if (battleObjectList != null)
        {
            for (int i = 0; i < battleObjectList.Count; i++)
            {
                // This is the only filter on life state; objects that are alive but inactive are
                // also excluded.
                if (battleObjectList[i] == null || battleObjectList[i].isDie() || !battleObjectList[i].gameObject.activeSelf)
                {
                    continue;
                }
                Vector3 pos = new Vector2(battleObjectList[i].transform.position.x, battleObjectList[i].transform.position.y);
                Vector2 circlePos = new Vector2(range.position.x, range.position.y);
                float dis = Vector2.Distance(pos, circlePos);
                // localScale.x is treated as the diameter, and coinSize / 4 as the object's radius
                // allowance.
                if (dis > range.transform.localScale.x / 2 + (float)battleObjectList[i].coinSize / 4)
                {
                    continue;
                }
                objectInRangeList.Add(battleObjectList[i]);
            }
        }
        return objectInRangeList;
    }

    /// <summary>
    /// Fan hit test from the range origin along currentAngle. Objects farther than the radius
    /// allowance are dropped. Objects within half the opening angle are included. Others are still
    /// included when their perpendicular distance past the fan edge is under coinSize / 4. Null or
    /// non-surviving objects are skipped.
    /// </summary>
    public List<BattleObject> CheckObjectInRange_Fan(Transform range, List<BattleObject> theObjectList, float currentAngle, int rangeAngle)
    {
        List<BattleObject> objectInRangeList = new List<BattleObject>();
        foreach (BattleObject heros in theObjectList)
        {
            if (heros == null || !heros.surival)
            {
                continue;
            }
            Transform hero = heros.transform;
            //cal distance
            Vector2 realPos = new Vector2(range.position.x, range.position.y);
            Vector2 heroPos = new Vector2(hero.position.x, hero.position.y);
            float dis = Vector2.Distance(realPos, heroPos);
            //cal angle
            Vector2 dir = (heroPos - realPos).normalized;
            // Atan2 gives −180..180 degrees, so after subtracting 90 the value lies in −270..90;
            // adding 360 to negatives maps it into 0..360 with 0 pointing up.
            float theAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            if (theAngle > 360)
            {
                theAngle -= 360.0f;
            }
            else if (theAngle < 0)
            {
                theAngle += 360.0f;
            }
            // Folding differences above 180 keeps shortAngle in 0..180, e.g. 350 vs 10 gives 20,
            // not 340.
            float shortAngle = Mathf.Abs(theAngle - currentAngle);
            if (shortAngle > 180)
            {
                shortAngle = 360 - shortAngle;
            }
            //check distance
            if (dis > range.localScale.x / 2 + (float)heros.coinSize / 4)
            {
                continue;
            }
            // rangeAngle is an int, so rangeAngle / 2 truncates (45 → 22). Example of the edge
            // test below: rangeAngle 60, shortAngle 40, dis 3, coinSize 2 gives testAngle 10,
            // sin(10°)·3 ≈ 0.52, which is not under 0.5, so the object misses.
            if (shortAngle < rangeAngle / 2)
            {
                objectInRangeList.Add(heros);
            }
            else
            {
                // check pos
                float testAngle = shortAngle - rangeAngle / 2;
                // Distance of the object's centre from the fan's edge line, compared with the
                // coin's quarter-size allowance.
                float heroSetTo = Mathf.Sin(testAngle * Mathf.Deg2Rad) * dis;
                if (heroSetTo < (float)heros.coinSize / 4)
                {
                    objectInRangeList.Add(heros);
                }
                else
                {
                    continue;
                }
            }
        }
        return objectInRangeList;
    }

    /// <summary>
    /// Rectangle hit test in the range's frame. Distance and angle give an along-axis length setTo
    /// and a perpendicular offset setH. Objects behind the origin are dropped. The rest must fit
    /// within localScale.y plus coinSize / 4 in length and rangeAngle / 2 plus coinSize / 4 across.
    /// List entries are not null-checked, unlike the fan test.
    /// </summary>
    public List<BattleObject> CheckObjectInRange_Rectangle(Transform range, List<BattleObject> theObjectList, float currentAngle, int rangeAngle, bool canScaleRange = false)
    {
        List<BattleObject> objectInRangeList = new List<BattleObject>();
        foreach (BattleObject heros in theObjectList)
        {
            if (!heros.surival)
            {
                continue;
            }
            Transform hero = heros.transform;
            //cal distance
            Vector2 realPos = new Vector2(range.position.x, range.position.y);
            Vector2 heroPos = new Vector2(hero.position.x, hero.position.y);
            float dis = Vector2.Distance(realPos, heroPos);
            //cal angle
            Vector2 dir = (heroPos - realPos).normalized;
            float theAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            if (theAngle > 360)
            {
                theAngle -= 360.0f;
            }
            else if (theAngle < 0)
            {
                theAngle += 360.0f;
            }
            float shortAngle = Mathf.Abs(theAngle - currentAngle);
            if (shortAngle > 180)
            {
                shortAngle = 360 - shortAngle;
            }
            //check distance
            float setTo = Mathf.Cos(shortAngle * Mathf.Deg2Rad) * dis;
            // Example: dis 5 at shortAngle 30 gives setTo ≈ 4.33 and setH 2.5; with length 8,
            // rangeAngle 4 and coinSize 2 the limits are 8.5 and 2.5, so the object is included.
            float setH = Mathf.Sin(shortAngle * Mathf.Deg2Rad) * dis;
            // getSkillRange puts the rectangle's length in y scale, which is why the length limit
            // reads localScale.y.
            float rangeLengthRatio = range.transform.localScale.y;
            // A negative along-axis value means the object lies behind the rush origin.
            if (setTo < 0)
            {
                continue;
            }
            if (setTo > rangeLengthRatio + (float)heros.coinSize / 4)
            {
                continue;
            }
            // rangeAngle is the full width here, so half of it is the allowed sideways offset.
            if (setH > rangeAngle / 2 + (float)heros.coinSize / 4)
            {
                continue;
            }
            objectInRangeList.Add(heros);
        }
        return objectInRangeList;
    }

    /// <summary>
    /// Transform overload of the rectangle test, used to mix props and heroes. The size allowance
    /// is half the width of a Collider2D on the object or its children. Objects with no such
    /// collider are skipped, and objects without a BattleObject component are not life-checked.
    /// </summary>
    public List<Transform> CheckObjectInRange_Rectangle(Transform range, List<Transform> theObjectList, float currentAngle, int rangeAngle, bool canScaleRange = false)
    {
        List<Transform> objectInRangeList = new List<Transform>();
        foreach (Transform heros in theObjectList)
        {
            BattleObject _bo = heros.GetComponent<BattleObject>();
            // Only objects with a BattleObject are tested for survival; plain props pass this
            // check.
            if (_bo != null && !_bo.surival)
            {
                continue;
            }
            // Requiring a collider guarantees the size lookup below finds one.
            if (heros.GetComponent<Collider2D>() == null 
                && heros.GetComponentInChildren<Collider2D>() == null)
            {
                continue;
            }
            Transform hero = heros.transform;
            //cal distance
            Vector2 realPos = new Vector2(range.position.x, range.position.y);
            Vector2 heroPos = new Vector2(hero.position.x, hero.position.y);
            float dis = Vector2.Distance(realPos, heroPos);
            //cal angle
            Vector2 dir = (heroPos - realPos).normalized;
            float theAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            if (theAngle > 360)
            {
                theAngle -= 360.0f;
            }
            else if (theAngle < 0)
            {
                theAngle += 360.0f;
            }
            float shortAngle = Mathf.Abs(theAngle - currentAngle);
            if (shortAngle > 180)
            {
                shortAngle = 360 - shortAngle;
            }
            //check distance
            float setTo = Mathf.Cos(shortAngle * Mathf.Deg2Rad) * dis;
            float setH = Mathf.Sin(shortAngle * Mathf.Deg2Rad) * dis;
            float rangeLengthRatio = range.transform.localScale.y;
            if (setTo < 0)
            {
                continue;
            }
            // The object's own collider takes precedence; a child collider is used only when the
            // object has none.
            float size = 0f;
            if (heros.GetComponent<Collider2D>() == null)
            {
                size = heros.GetComponentInChildren<Collider2D>().bounds.size.x;
            }
            else
            {
                size = heros.GetComponent<Collider2D>().bounds.size.x;
            }
            // Uses half the collider width as the margin, where the BattleObject overload uses a
            // quarter of coinSize.
            if (setTo > rangeLengthRatio + (size / 2))
            {
                continue;
            }
            if (setH > rangeAngle / 2 + (size / 2))
            {
                continue;
            }
            objectInRangeList.Add(heros);
        }
        return objectInRangeList;
    }

    /// <summary>
    /// Full-screen selection only filters out null, dead and inactive objects; a null list gives an
    /// empty result.
    /// </summary>
    protected List<BattleObject> checkObjectInRnage_Fullscreen(List<BattleObject> battleObjectList)
    {
        List<BattleObject> objectInRangeList = new List<BattleObject>();
        if (battleObjectList != null)
        {
            for (int i = 0; i < battleObjectList.Count; i++)
            {
                if (battleObjectList[i] == null || battleObjectList[i].isDie() || !battleObjectList[i].gameObject.activeSelf)
                {
                    continue;
                }
                objectInRangeList.Add(battleObjectList[i]);
            }
        }
        return objectInRangeList;
    }

    /// <summary>
    /// Damages every surviving target except the boss itself. With either fixed-HP value at 0 or
    /// above, damage is the target's current HP minus that value, and attack-based damage is not
    /// used. Otherwise it is attack × damage with element effects. Coins targets have damage
    /// halved, may receive attackStatus, and pass their block state into Attacked.
    /// </summary>
    protected void damageHero(List<BattleObject> targetList, float damage, float fixHeroHp = -1, float fixMonsterHp = -1)
    {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/000 General Boss Parameters/boss_skill_bullet_hurt");
        for (var i = 0; i < targetList.Count; i++)
        {
            float attackDamage = 0;
            // Excluding this lets full-screen skills include the monster list, the boss among
            // them, without hurting the boss.
            if (targetList[i].surival && targetList[i] != this)
            {
                // In fixed-HP mode a target whose category has no fixed value, or whose HP is 1 or
                // less, gets mod 0.
                if (fixHeroHp >= 0 || fixMonsterHp >= 0)
                {
                    float mod = 0;
                    // Example: hero mHP 800 with fixHeroHp 1 gives mod 799, meant to leave the
                    // hero at 1 HP before the halving and blocking below.
                    if ((float)targetList[i].mHP > 1)
                    {
                        if (fixHeroHp >= 0) {
                            if (targetList[i] is Heros || targetList[i] is HeroNpc || targetList[i] is Summon)
                            {
                                mod = (float)targetList[i].mHP - fixHeroHp;
                            }
                        }
                        if (fixMonsterHp >= 0 && targetList[i] is Monster)
                        {
                            mod = (float)targetList[i].mHP - fixMonsterHp;
                        }
                    }
                    // The fixed amount is passed through elementEffectDamage with neutral elements
                    // on both sides.
                    attackDamage = Nature.elementEffectDamage(Nature.Element.NO, Nature.Element.NO, mod);
                }
                else
                {
                    // Normal mode: boss attack times the skill's damage multiplier, adjusted for
                    // this boss's element against the target's.
                    attackDamage = Nature.ElementEffectDamage(this, targetList[i], (float)attack * damage);
                }
                bool isBlock = false;
                if (targetList[i] is Coins)
                {
                    isBlock = (bool)(targetList[i] as Coins).isBlock();
                    // The halving applies in both modes, so a fixed-HP hit on a Coins target
                    // removes half of the computed gap.
                    attackDamage *= 0.5f;
                    // The roll happens before Attacked, so the status is in place when the hit
                    // lands; statusAttackFactor is compared with getRandomValue.
                    if (attackStatus != 0 && TempSceneController.GetInstance().getRandomValue() <= (float)statusAttackFactor)
                    {
                        (targetList[i] as Coins).AddStatus(this, (CoinsStatus.status)attackStatus);
                    }
                }
                // The can-attack indicator is hidden once per damaged target.
                targetList[i].Attacked(this, attackDamage, false, isBlock);
                mDisplayController.HideCanAttack();
            }
        }
    }

    /// <summary>
    /// Single-target variant: always attack-based, no self-exclusion, no fixed-HP mode and no
    /// halving; damage is computed before the survival check, and the status roll happens after
    /// Attacked.
    /// </summary>
    protected void damageHero(BattleObject target, float damage)
    {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/000 General Boss Parameters/boss_skill_bullet_hurt");
        float attackDamage = Nature.ElementEffectDamage(this, target, (float)attack * damage);
        if (target.surival)
        {

            bool isBlock = false;
            if (target is Coins)
            {
                isBlock = (bool)(target as Coins).isBlock();
            }
            target.Attacked(this, attackDamage, false, isBlock);
            // The status is added through a Coins cast of target.
            if (attackStatus != 0 && TempSceneController.GetInstance().getRandomValue() <= (float)statusAttackFactor)
            {
                (target as Coins).AddStatus(this, (CoinsStatus.status)attackStatus);
            }
        }
    }

    /// <summary>
    /// damageDeduction scales incoming attack points before the base hook. With 0.25 only 75%
    /// remains; with 1, the value setup_SkillExchange assigns, attacks reaching this hook become
    /// zero.
    /// </summary>
    protected override ObscuredFloat BeforeAttacked(Coins from, ObscuredFloat attackPoint, bool isSuperSkill, Nature.Element element)
    {
        if(damageDeduction > 0)
            attackPoint = attackPoint * (1 - damageDeduction);
        return base.BeforeAttacked(from, attackPoint, isSuperSkill, element);
    }

    /// <summary>
    /// Clears the lock-on marker of every hero targeting this boss; called before a charged attack
    /// resolves and when the boss is disabled.
    /// </summary>
    protected void ReleaseAllAim()
    {
        List<BattleObject> allHeroAimList = GetHeroInBattleObject();
        for (int i = 0; i < allHeroAimList.Count; i++)
        {
            allHeroAimList[i].TargetUnlockMe(this);
        }

    }

    /// <summary>
    /// Base cleanup runs first, then the hero lock markers are released so none point at a disabled
    /// boss.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        ReleaseAllAim();
    }

    /// <summary>
    /// UnderHero indicators are created with followCoin false, so they are not children of the boss
    /// and must be hidden explicitly when it is killed.
    /// </summary>
    protected override void AfterKilled()
    {
        OnDisable_SkillUnderHeroClosely();
        OnDisable_SkillUnderHeroRandom();
    }

    /// <summary>
    /// Companion part linked to this boss; found by SkillTransform or assigned by
    /// setHunterBossPart, repositioned by setBossShape and killed in BeforeKilled.
    /// </summary>
    HunterBossPart hunterBossPart = null;
    public HunterBossPart getHunterBossPart()
    {
        return hunterBossPart;
    }

    public void setHunterBossPart(HunterBossPart part)
    {
        this.hunterBossPart = part;
    }

    //spilt parts libs when hit
    public override void PlayHurtAnimation()
    {
        // With shapes, the hurt variant (index 1) of the current shape is shown and AfterHurt
        // restores the normal variant one second later; without shapes the face sprite changes
        // instead. The attack animator's hurt animation plays in both cases.
        if (shapeList.Count > 0)
        {
            setBossShape(shapeID, true);
            StartCoroutine(AfterHurt());
        }
        else
        {
            SetHurtFace();
        }

        tempAttackAnimator.PlayHurtAnim();
    }

    /// <summary>
    /// Restores the non-hurt variant of whatever shapeID is current after the delay, so a shape
    /// change during that second is respected.
    /// </summary>
    protected override IEnumerator AfterHurt()
    {
        yield return new WaitForSeconds(1f);

        setBossShape(shapeID);
    }

    /// <summary>
    /// Shows shape i, where the inner index 0 is the normal sprite and 1 the hurt sprite, so each
    /// shape list needs at least two entries when hurt is used. It hides every other sprite, moves
    /// the HP bar to hpBarPosPoint[i], and repositions the hunter part after a delay. It does
    /// nothing when shapeList is empty or the requested sprite is null.
    /// </summary>
    public void setBossShape(int i , bool hurt = false)
    {
        if (shapeList.Count == 0)
        {
            return;
        }
        int h = 0;
        
        if (hurt)
        {
            h = 1;
        }
        // A null sprite leaves the current display unchanged, including the HP bar.
        if (shapeList[i][h] == null)
        {
            return;
        }
        // Every sprite in all shapes is hidden first so exactly one remains visible.
        foreach (var list in shapeList)
        {
            foreach (var shape in list)
            {
                shape.SetActive(false);
            }
        }
        shapeList[i][h].SetActive(true);
        (HpBar as HPBarCtrl).transform.SetParent(hpBarPosPoint[i]);
        (HpBar as HPBarCtrl).transform.localPosition = Vector3.zero;

        // The part reposition is delayed by the coroutine.
        StartCoroutine(setHunterBossPartPos());
    }

    /// <summary>
    /// After 0.5 s reparents the hunter part to the HP-bar point of the current shapeID, not of the
    /// shape passed to setBossShape. A HunterBossPart_Transform part is offset to (1, 1.5); other
    /// parts sit at the point itself. hunterBossPart must be set by then.
    /// </summary>
    private IEnumerator setHunterBossPartPos()
    {
        yield return new WaitForSeconds(0.5f);
        hunterBossPart.transform.SetParent(hpBarPosPoint[shapeID]);
        Vector3 pos = Vector3.zero;
        if (hunterBossPart.AI == AItype.HunterBossPart_Transform)
        {
            pos = new Vector3(1, 1.5f, 0);
        }
        hunterBossPart.transform.localPosition = pos;
    }


    /// <summary>
    /// Recomputes which heroes are inside the boss's pending attack ranges and locks or unlocks
    /// each hero's marker. Circle and UnderHero ranges add up. SkillExchange and the hunter skill
    /// replace the list. The rush preview passes action false, so no damage is scheduled.
    /// </summary>
    public void skillLock()
    {
        if (!isDie())
        {
            List<BattleObject> heroList = GetHeroInBattleObject();

            // Each contribution is computed against current hero positions, so the markers follow
            // heroes as they move.
            List<BattleObject> hurtHeroList = new List<BattleObject>();
            if (charging_SkillCircle)
            {
                hurtHeroList.AddRange(checkObjectInRange_Circle(skillRange_SkillCircle, heroList));
            }
            if (charging_SkillUnderHeroClosely)
            {
                for (int i = 0; i < skillRange_SkillUnderHeroClosely.Count; i++)
                {
                    hurtHeroList.AddRange(checkObjectInRange_Circle(skillRange_SkillUnderHeroClosely[i], heroList));
                }
            }
            if (charging_SkillUnderHeroRandom)
            {
                for (int i = 0; i < skillRange_SkillUnderHeroRandom.Count; i++)
                {
                    hurtHeroList.AddRange(checkObjectInRange_Circle(skillRange_SkillUnderHeroRandom[i], heroList));
                }
            }
            // getExchangeTarget may also re-aim the range and theAngle when not yet charging.
            if (charging_SkillExchange)
            {
                hurtHeroList = getExchangeTarget(data_SkillExchange.action2);
            }
            // PoolMaster previews with its rectangle skillRange2; other hunter skills use the
            // shared skillRange.
            if (charging_HunterSkill)
            {
                if (data_PoolMaster != null)
                {
                    hurtHeroList = getRushAttackTarget_PoolMaster(skillRange2, false);
                }
                else
                {
                    hurtHeroList = getRushAttackTarget(skillRange, false);
                }
            }
            // Heroes not in any pending range are unlocked, so stale markers from earlier previews
            // are cleared.
            for (int i = 0; i < heroList.Count; i++)
            {
                if (hurtHeroList.Contains(heroList[i]))
                {
                    heroList[i].TargetLockMe(this);
                }
                else
                {
                    heroList[i].TargetUnlockMe(this);
                }
            }
        }
    }

    /// <summary>
    /// Produces one entry per actionDataList index: state objects for the charge and hunter skills,
    /// null for every other type (including CallMonster). loadSave relies on this positional
    /// layout.
    /// </summary>
    public List<CommonBossData> getSave()
    {
        List<CommonBossData> saveList = new List<CommonBossData>();
        for (int i = 0; i < actionDataList.Count; i++)
        {
            switch (actionDataList[i].actionType)
            {
                case CommonBoss_ActionType.SkillCircle:
                    saveList.Add(getSave_SkillCircle());
                    break;
                case CommonBoss_ActionType.SkillUnderHeroClosely:
                    saveList.Add(getSave_SkillUnderHeroClosely());
                    break;
                case CommonBoss_ActionType.SkillUnderHeroRandom:
                    saveList.Add(getSave_SkillUnderHeroRandom());
                    break;
                case CommonBoss_ActionType.SkillExchange:
                    saveList.Add(getSave_SkillExchange());
                    break;
                case CommonBoss_ActionType.SkillRush:
                    saveList.Add(getSave_SkillRush());
                    break;
                case CommonBoss_ActionType.Protection:
                    saveList.Add(getSave_Protection());
                    break;
                case CommonBoss_ActionType.SkillTransform:
                    saveList.Add(getSave_SkillTransform());
                    break;
                case CommonBoss_ActionType.PoolMaster:
                    saveList.Add(getSave_PoolMaster());
                    break;
                // The null placeholder keeps later indices aligned with actionDataList.
                default:
                    saveList.Add(null);
                    break;
            }
        }
        return saveList;
    }

    /// <summary>
    /// Walks actionDataList and reads data at the same index, so the boss must be set up from the
    /// same config, in the same order, before loading. Null entries are skipped.
    /// </summary>
    public void loadSave(List<CommonBossData> data)
    {
        for (int i = 0; i < actionDataList.Count; i++)
        {
            if (data[i] == null)
            {
                continue;
            }
            switch (actionDataList[i].actionType)
            {
                case CommonBoss_ActionType.SkillCircle:
                    loadSave_SkillCircle(data[i]);
                    break;
                case CommonBoss_ActionType.SkillUnderHeroClosely:
                    loadSave_SkillUnderHeroClosely(data[i]);
                    break;
                case CommonBoss_ActionType.SkillUnderHeroRandom:
                    loadSave_SkillUnderHeroRandom(data[i]);
                    break;
                case CommonBoss_ActionType.SkillExchange:
                    loadSave_SkillExchange(data[i]);
                    break;
                case CommonBoss_ActionType.SkillRush:
                    loadSave_SkillRush(data[i]);
                    break;
                case CommonBoss_ActionType.Protection:
                    loadSave_Protection(data[i]);
                    break;
                case CommonBoss_ActionType.SkillTransform:
                    loadSave_SkillTransform(data[i]);
                    break;
                case CommonBoss_ActionType.PoolMaster:
                    loadSave_PoolMaster(data[i]);
                    break;
            }
        }
    }

    /// <summary>
    /// After the base collision effect, each LinkFire entry whose factor accords spreads fire to
    /// the collided coin; two accorded LinkFire entries trigger it twice.
    /// </summary>
    protected override void OnColiEffect(Collision2D coll)
    {
        base.OnColiEffect(coll);
        for (int i = 0; i < actionDataList.Count; i++)
        {
            // Passive actions still honour their HP window here.
            if (!actionDataList[i].actionFactor.accord(this))
            {
                continue;
            }
            if (actionDataList[i].actionType == CommonBoss_ActionType.LinkFire)
            {
                OnColiEffect_LinkFire(coll);
            }
        }
    }

    /// <summary>
    /// Filters statuses before the base: only accorded entries are considered. For a hunter boss,
    /// the first accorded entry rejects any status not added by the boss itself. IgnoreStatus
    /// rejects listed ids, and SkillExchange rejects statuses from others. With no accorded entry
    /// the status always reaches the base.
    /// </summary>
    public override void AddStatus(Coins Adder, CoinsStatus.status statuID, int remain = 3)
    {
        for (int i = 0; i < actionDataList.Count; i++)
        {
            if (!actionDataList[i].actionFactor.accord(this))
            {
                continue;
            }
            // Sits inside the loop, so the hunter-boss rejection applies only while at least one
            // entry accords.
            if (isHunterBoss && Adder != this)
            {
                return;
            }
            // Each case returns early to block the status; break lets the loop continue to the
            // next entry.
            switch (actionDataList[i].actionType)
            {
                case CommonBoss_ActionType.IgnoreStatus:
                    if (!canApplyStatus(statuID))
                    {
                        return;
                    }
                    break;
                case CommonBoss_ActionType.SkillExchange:
                    if (Adder != this)
                    {
                        return;
                    }
                    break;
            }
        }
        base.AddStatus(Adder, statuID, remain);
    }

    /// <summary>
    /// The data overload only applies the IgnoreStatus filter; hunter bosses accept statuses
    /// through this path.
    /// </summary>
    public override void AddStatus(CoinsStatusData data, int index = -1)
    {
        for (int i = 0; i < actionDataList.Count; i++)
        {
            if (!actionDataList[i].actionFactor.accord(this))
            {
                continue;
            }
            if (actionDataList[i].actionType == CommonBoss_ActionType.IgnoreStatus && !canApplyStatus(data.mStatus))
            {
                return;
            }
        }
        base.AddStatus(data);
    }

    /// <summary>
    /// Superskill overload: IgnoreStatus is checked per accorded entry, then hunter bosses reject
    /// any status added by something other than themselves, whatever the factors say.
    /// </summary>
    public override void AddStatus(Coins Adder, CoinsStatus.status statuID, SuperSkillStatus superSkillStatus, Nature.Element element = Nature.Element.NO, bool ignoreEffect = false)
    {
        for (int i = 0; i < actionDataList.Count; i++)
        {
            if (!actionDataList[i].actionFactor.accord(this))
            {
                continue;
            }
            if (actionDataList[i].actionType == CommonBoss_ActionType.IgnoreStatus && !canApplyStatus(statuID))
            {
                return;
            }
        }
        // Unlike the first overload, this hunter check is outside the loop.
        if (isHunterBoss && Adder != this)
        {
            return;
        }
        base.AddStatus(Adder, statuID, superSkillStatus, element, ignoreEffect);
    }

    /// <summary>
    /// Each accorded DamageOne entry checks canAttack. While a linked monster still protects the
    /// group, incoming attack points become 1 and the guard effect and sound play.
    /// </summary>
    public override ObscuredInt Damage(ObscuredFloat attackPoint, DamageText.DamageType damageType = DamageText.DamageType.NORMAL, Nature.Element element = Nature.Element.NO, Coins from = null, bool countCombo = true, bool fixDamage = false)
    {
        for (int i = 0; i < actionDataList.Count; i++)
        {
            if (!actionDataList[i].actionFactor.accord(this))
            {
                continue;
            }
            // canAttack looks at other living monsters' BossDamageOne lists.
            if (actionDataList[i].actionType == CommonBoss_ActionType.DamageOne && !canAttack())
            {
                attackPoint = 1f;
                attackEffectController.playEffectByPath("EffectsFX/Prefabs/BattleStatus/Status_boss_Guard", transform.position, 1.5f);
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/fx_guard");
            }
        }
        return base.Damage(attackPoint, damageType, element, from, countCombo, fixDamage);
    }

    /// <summary>
    /// Same DamageOne cap as Damage, for direct damage, without the guard effect or sound.
    /// </summary>
    public override float DirectDamage(float attackPoint, bool gainSp = true)
    {
        for (int i = 0; i < actionDataList.Count; i++)
        {
            if (!actionDataList[i].actionFactor.accord(this))
            {
                continue;
            }
            if (actionDataList[i].actionType == CommonBoss_ActionType.DamageOne && !canAttack())
            {
                attackPoint = 1f;
            }
        }
        return base.DirectDamage(attackPoint, gainSp);
    }

    /// <summary>
    /// Accumulates every damage amount announced to the boss; MonsterAction clears it after the
    /// boss's turn.
    /// </summary>
    public override void beforeDamage(int damage)
    {
        roundHurtHp += damage;
    }

    /// <summary>
    /// Killing the boss also kills its linked part.
    /// </summary>
    protected override void BeforeKilled()
    {
        base.BeforeKilled();
        if (hunterBossPart != null)
        {
            hunterBossPart.Killed();
        }
    }

    /// <summary>
    /// The attacker's attack stat is multiplied by the damage of every accorded NormalAttack entry:
    /// attack 100 with damage 1.5 gives 150, and two accorded entries multiply both factors.
    /// </summary>
    protected override float getAtk(Coins source)
    {
        float atk = (float)source.attack;
        for (int i = 0; i < actionDataList.Count; i++)
        {
            if (!actionDataList[i].actionFactor.accord(this))
            {
                continue;
            }
            if (actionDataList[i].actionType == CommonBoss_ActionType.NormalAttack)
            {
                atk *= (actionDataList[i].data as CommonBoss.CommonBoss_SkillData).damage;
            }
        }
        return atk;
    }

    /// <summary>
    /// Appends the per-action state list to the base save data.
    /// </summary>
    public override BattleObjectData save()
    {
        BattleObjectData data = base.save();
        data.commonBossData = getSave();
        return data;
    }

    /// <summary>
    /// The base load runs first, then the per-action state is restored by index.
    /// </summary>
    public override void load(BattleObjectData data)
    {
        base.load(data);
        loadSave(data.commonBossData);
    }

    /// <summary>
    /// False while a DamageOne link protects the boss or while it carries AttackNoDamage.
    /// </summary>
    public bool getCanAttack()
    {
        return canAttack() && !CheckContainStatus(CoinsStatus.status.AttackNoDamage);
    }

    #region attack buff

    /// <summary>
    /// AttackBuff settings, stored by setup_Atk.
    /// </summary>
    private CommonBoss.CommonBoss_AtkData data_Atk;

    private Transform skillRange_Atk;

    /// <summary>
    /// The circle is created with followCoin true, so it stays centred on the boss.
    /// </summary>
    protected void setup_Atk(CommonBoss.CommonBoss_AtkData data)
    {
        data_Atk = data;
        skillRange_Atk = getSkillRange_Circle(data.size);
    }

    /// <summary>
    /// Shows the circle and collects monsters inside it. After the camera shot it hides the circle
    /// and plays the heal effect. It then adds attack × atk to each Monster in range. The
    /// zero-second waits each yield once.
    /// </summary>
    protected IEnumerator action_ATK()
    {
        skillRange_Atk.gameObject.SetActive(true);
        yield return new WaitForSeconds(0f);
        // Targets are fixed here, before the camera wait, so monsters moving later are unaffected.
        List<BattleObject> BuffList = checkObjectInRange_Circle(skillRange_Atk, GetMonsterInBattleObject());
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, BuffList) + 0.2f);
        skillRange_Atk.gameObject.SetActive(false);
        attackEffectController.playBossHeal(transform.position);
        yield return new WaitForSeconds(0f);
        for (int i = 0; i < BuffList.Count; i++)
        {
            // Non-Monster objects returned by the range check are skipped.
            if (BuffList[i] is Monster)
            {
                (BuffList[i] as Monster).ApplyAtk((float)attack * data_Atk.atk, true);
            }
        }
        yield return new WaitForSeconds(0f);
    }
    #endregion

    /// <summary>
    /// True between the turn that shows the circle and the turn that resolves it; MonsterAction
    /// runs the action on the resolve turn even if its factor no longer accords.
    /// </summary>
    protected bool charging_SkillCircle = false;

    private CommonBoss.CommonBoss_SkillData data_SkillCircle;

    protected Transform skillRange_SkillCircle;

    /// <summary>
    /// The circle follows the boss, so on the resolve turn it is centred wherever the boss stands.
    /// </summary>
    protected void setup_SkillCircle(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillCircle = data;
        charging_SkillCircle = false;
        skillRange_SkillCircle = getSkillRange_Circle(data.size);
    }

    /// <summary>
    /// Two turns: the first waits, marks charging, plays the charge and shows the circle. The next
    /// hits heroes in the circle at that moment. It then hides the circle, releases lock markers
    /// and plays the effect. Damage uses the skill's damage and fixed-HP settings.
    /// </summary>
    protected IEnumerator action_SkillCircle()
    {
        BattleFieldCamera.getInstance().addTarget(transform);
        // The flag is cleared before yielding, so a save taken mid-resolution records the skill as
        // not charging.
        if (charging_SkillCircle)
        {
            charging_SkillCircle = false;
            // Targets are chosen at resolve time, so heroes who left the circle on their turn
            // escape.
            List<BattleObject> attackList = checkObjectInRange_Circle(skillRange_SkillCircle, GetHeroInBattleObject());
            yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 0.2f);
            skillRange_SkillCircle.gameObject.SetActive(false);
            ReleaseAllAim();
            attackEffectController.playBossAttackCircleEffect(element, skillRange_SkillCircle.position);
            yield return new WaitForSeconds(0.5f);
            damageHero(attackList, data_SkillCircle.damage, data_SkillCircle.fixHeroHp, data_SkillCircle.fixMonsterHp);
            yield return new WaitForSeconds(1);
        }
        else
        {
            // Charging is set before the visuals finish, so skillLock already treats the circle as
            // pending.
            yield return new WaitForSeconds(0.5f);
            charging_SkillCircle = true;
            yield return StartCoroutine(charge());
            yield return new WaitForSeconds(0.5f);
            skillRange_SkillCircle.gameObject.SetActive(true);
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Only the charging flag is saved; the circle follows the boss, so no position is needed.
    /// </summary>
    public CommonBossData getSave_SkillCircle()
    {
        return new CommonBossData { b1 = charging_SkillCircle };
    }

    /// <summary>
    /// Restores the circle's visibility together with the flag.
    /// </summary>
    public void loadSave_SkillCircle(CommonBossData data)
    {
        charging_SkillCircle = data.b1;
        skillRange_SkillCircle.gameObject.SetActive(charging_SkillCircle);
    }

    /// <summary>
    /// True once CallMonster has summoned; later turns do nothing.
    /// </summary>
    protected bool monsterCalled = false;

    private CommonBoss.CommonBoss_SkillData data_CallMonster;

    /// <summary>
    /// Configuring CallMonster also marks the boss as a hunter boss, changing status handling and
    /// physics.
    /// </summary>
    protected void setup_CallMonster(CommonBoss.CommonBoss_SkillData data)
    {
        data_CallMonster = data;
        monsterCalled = false;

        isHunterBoss = true;
    }

    /// <summary>
    /// Summons once per boss. It takes monsters from the current wave's waiting list whose
    /// callMonsterID is not −1, equals param1, and are not already in battle. Each is activated,
    /// enabled, started, moved into the battle list and removed from the waiting list.
    /// monsterCalled becomes true even if none matched.
    /// </summary>
    protected IEnumerator action_CallMonster()
    {
        if (!monsterCalled)
        {

            List<Monster> monsterList = new List<Monster>();
            TempSceneController tempSceneController = TempSceneController.GetInstance();
            // wave is 1-based, so subtracting one indexes the per-wave condition list.
            int checkWave = (int)tempSceneController.wave - 1;
            for (int i = 0; i < tempSceneController.conditionMonsterList[checkWave].Count; i++)
            {
                Monster monster = tempSceneController.conditionMonsterList[checkWave][i];
                Debug.Log("m.callMonsterID: " + monster.callMonsterID + "  data_CallMonster.param1: " + data_CallMonster.param1);
                // −1 marks monsters that are never summoned this way.
                if (monster.callMonsterID != -1
                    && monster.callMonsterID == data_CallMonster.param1
                    && !mBattleScene.monstersList.Contains(monster)
                )
                {
                    monsterList.Add(monster);
                }
            }
            // The summon effect plays, and the 1.5 s wait runs, even when monsterList is empty.
            attackEffectController.playEffectByPath("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackCallMonster", transform.position, 3);
            yield return new WaitForSeconds(1.5f);
            for (int i = 0; i < monsterList.Count; i++)
            {
                attackEffectController.playCallMonsterEffect(transform.position);

                // Both the GameObject and the Monster component are switched on, so the monster
                // appears and updates.
                monsterList[i].gameObject.SetActive(true);
                monsterList[i].GetComponent<Monster>().enabled = true;
                StartCoroutine(monsterList[i].StartEffect());
                mBattleScene.monstersList.Add(monsterList[i]);
                // Removal targets the condition list, not monsterList being iterated, so the loop
                // index stays valid.
                tempSceneController.conditionMonsterList[checkWave].Remove(monsterList[i]);
            }
            yield return new WaitForSeconds(1.2f);
            // Set after the final wait.
            monsterCalled = true;
        }
    }

    /// <summary>
    /// Saves the summon flag.
    /// </summary>
    public CommonBossData getSave_CallMonster()
    {
        return new CommonBossData { b1 = monsterCalled };
    }

    /// <summary>
    /// Restores the summon flag.
    /// </summary>
    public void loadSave_CallMonster(CommonBossData data)
    {
        monsterCalled = data.b1;
    }

    #region damage one

    /// <summary>
    /// Group number checked by canAttack; stays null when DamageOne is not configured.
    /// </summary>
    private CommonBoss.CommonBoss_GroupData data_DamageOne;

    protected void setup_DamageOne(CommonBoss.CommonBoss_GroupData data)
    {
        data_DamageOne = data;
    }

    /// <summary>
    /// False only when a living monster other than the boss lists this boss's DamageOne group under
    /// BossDamageOne. The first living monster carrying that key decides, and later ones are not
    /// checked. Without DamageOne data it returns true.
    /// </summary>
    private bool canAttack()
    {
        List<Monster> monsterList = TempSceneController.GetInstance().monstersList;
        for (int i = 0; i < monsterList.Count; i++)
        {
            if (monsterList[i] != null
                && monsterList[i] != this
                && !monsterList[i].isDie()
                && monsterList[i].paramData != null
                && monsterList[i].paramData.ContainsKey("BossDamageOne")
                && data_DamageOne != null)
            {
                // Contains compares against the group value parsed from the boss config.
                return !Parser.JsonParse<List<object>>(monsterList[i].paramData["BossDamageOne"]).Contains(data_DamageOne.group);
            }
        }
        // No protecting monster left, so the boss takes full damage again.
        return true;
    }
    #endregion

    #region full screen status

    /// <summary>
    /// FullScreenStatus settings, stored by setup_FullScreenStatus.
    /// </summary>
    private CommonBoss.CommonBoss_StatusData data_FullScreenStatus;

    protected void setup_FullScreenStatus(CommonBoss.CommonBoss_StatusData data)
    {
        data_FullScreenStatus = data;
    }

    /// <summary>
    /// Targets every hero and/or monster per the hero and monster flags. After the charge and
    /// camera shot, the optional fx and sfx play. Each configured status then goes to every target,
    /// one status per second. Each uses an ATKDOWN-type SuperSkillStatus lasting remain turns.
    /// </summary>
    protected IEnumerator action_FullScreenStatus()
    {
        yield return new WaitForSeconds(0.5f);
        attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        // Targets are fixed before the waits; the boss is included when the monster flag is set
        // and the monster list contains it.
        List<BattleObject> attackList = getTarget_FullScreenStatus();
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 1.0f);
        // The configured fx name is appended to a fixed prefab folder; an empty name skips the
        // effect.
        if (data_FullScreenStatus.fx.CompareTo(string.Empty) != 0)
        {
            attackEffectController.playEffectByPath_FullScreen("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/" + data_FullScreenStatus.fx, 3f, 0f);
        }
        if (data_FullScreenStatus.sfx.CompareTo(string.Empty) != 0)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/" + data_FullScreenStatus.sfx);
        }
        yield return new WaitForSeconds(1f);
        // Statuses are applied in list order with a 1 s pause after each, so a list of three takes
        // three extra seconds.
        for (int x = 0; x < data_FullScreenStatus.status.Count; x++)
        {
            object data = data_FullScreenStatus.status[x];
            float param = 0f;
            float param2 = 0f;
            CoinsStatus.status statusID;
            // A plain integer entry is just a status id with both params 0.
            if (data is int)
            {
                statusID = (CoinsStatus.status)Parser.JsonParse<int>(data);
            }
            else
            {
                // Dictionary entries must contain id, param and param2; there are no defaults.
                Dictionary<string, object> dataList = data as Dictionary<string, object>;
                statusID = (CoinsStatus.status)Parser.JsonParse<int>(dataList["id"]);
                param = Parser.JsonParse<float>(dataList["param"]);
                param2 = Parser.JsonParse<float>(dataList["param2"]);
            }
            for (int i = 0; i < attackList.Count; i++)
            {
                (attackList[i] as Coins).AddStatus(this, statusID, new SuperSkillStatus(SuperSkillStatusType.ATKDOWN, data_FullScreenStatus.remain, param, element, param2, string.Empty, 0, 0, 0, 0, 0, 0), Nature.Element.NO, false);
            }
            // Pause after each status so they appear one by one.
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Returns an empty list when neither flag is set, so the action then applies nothing.
    /// </summary>
    private List<BattleObject> getTarget_FullScreenStatus()
    {
        List<BattleObject> targetList = new List<BattleObject>();
        if (data_FullScreenStatus.hero)
        {
            targetList.AddRange(GetHeroInBattleObject());
        }
        if (data_FullScreenStatus.monster)
        {
            targetList.AddRange(GetMonsterInBattleObject());
        }
        return targetList;
    }
    #endregion

    #region heal

    /// <summary>
    /// Heal settings, stored by setup_Heal.
    /// </summary>
    private CommonBoss.CommonBoss_HealData data_Heal;

    private Transform skillRange_Heal;

    /// <summary>
    /// The circle follows the boss, so the healed area is centred on it.
    /// </summary>
    protected void setup_Heal(CommonBoss.CommonBoss_HealData data)
    {
        data_Heal = data;
        skillRange_Heal = getSkillRange_Circle(data.size);
    }

    /// <summary>
    /// Same flow as action_ATK: show, select monsters in the circle, camera, hide, effect. Each
    /// Monster in range then heals by recover × heal.
    /// </summary>
    protected IEnumerator action_Heal()
    {
        skillRange_Heal.gameObject.SetActive(true);
        yield return new WaitForSeconds(0f);
        List<BattleObject> healList = checkObjectInRange_Circle(skillRange_Heal, GetMonsterInBattleObject());
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, healList) + 0.2f);
        skillRange_Heal.gameObject.SetActive(false);
        attackEffectController.playBossHeal(transform.position);
        yield return new WaitForSeconds(0f);
        // Only Monster objects are healed; the heal amount is fixed per cast and not split across
        // targets.
        for (int i = 0; i < healList.Count; i++)
        {
            if (healList[i] is Monster)
            {
                (healList[i] as Monster).ApplyHeal((float)recover * data_Heal.heal, true);
            }
        }
        yield return new WaitForSeconds(0f);
    }
    #endregion

    #region ignore status

    /// <summary>
    /// IgnoreStatus settings; canApplyStatus reads them.
    /// </summary>
    private CommonBoss.CommonBoss_StatusData data_IgnoreStatus;

    protected void setup_IgnoreStatus(CommonBoss.CommonBoss_StatusData data)
    {
        data_IgnoreStatus = data;
    }

    /// <summary>
    /// Callers check for an IgnoreStatus entry first, because data_IgnoreStatus stays null without
    /// one. The status enum is compared as an int against the parsed list.
    /// </summary>
    private bool canApplyStatus(CoinsStatus.status status)
    {
        return !data_IgnoreStatus.status.Contains((int)status);
    }
    #endregion

    #region link fire

    /// <summary>
    /// Nothing to prepare; LinkFire acts only through OnColiEffect_LinkFire.
    /// </summary>
    protected void setup_LinkFire()
    {
    }

    /// <summary>
    /// On collision with a hero or monster that is not a Ghost and can catch fire, adds a 3-turn
    /// Fire status with the target as its own adder. The target is recorded in
    /// infectedFireCoinList, and the clear coroutine restarts.
    /// </summary>
    protected void OnColiEffect_LinkFire(Collision2D coll)
    {
        Coins target = coll.gameObject.GetComponent<Coins>();
        // A collider without a Coins component yields null, which fails both type tests.
        if (target is Heros || target is Monster)
        {
            if (!(target is Ghost) && target.canInfectFire(this))
            {
                // The target is passed as the adder.
                target.AddStatus(target, CoinsStatus.status.Fire, new SuperSkillStatus(SuperSkillStatusType.ATKDOWN, 3, 0, Nature.Element.NO, 0, string.Empty, 0, 0, 0, 0, 0, 0), Nature.Element.NO, false);
                infectedFireCoinList.Add(target);
                // Started and stopped by name, so each new infection restarts the clearing timer
                // instead of running parallel copies.
                StopCoroutine("clearInfectFireList");
                StartCoroutine("clearInfectFireList");
            }
        }
    }

    /// <summary>
    /// Returns the base result unchanged.
    /// </summary>
    public override bool canInfectFire(Coins coin)
    {
        bool canInfect = base.canInfectFire(coin);
        return canInfect;
    }
    #endregion

    #region marking status

    /// <summary>
    /// MarkingStatus settings, stored by setup_MarkingStatus.
    /// </summary>
    private CommonBoss.CommonBoss_StatusData data_MarkingStatus;

    protected void setup_MarkingStatus(CommonBoss.CommonBoss_StatusData data)
    {
        data_MarkingStatus = data;
    }

    /// <summary>
    /// Same flow as action_FullScreenStatus, but each status is built as a MARKING-type
    /// SuperSkillStatus.
    /// </summary>
    protected IEnumerator action_MarkingStatus()
    {
        yield return new WaitForSeconds(0.5f);
        attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        // Targets come from the hero and monster flags of the marking data.
        List<BattleObject> attackList = getTarget_MarkingStatus();
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 1.0f);
        if (data_MarkingStatus.fx.CompareTo(string.Empty) != 0)
        {
            attackEffectController.playEffectByPath_FullScreen("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/" + data_MarkingStatus.fx, 3f, 0f);
        }
        if (data_MarkingStatus.sfx.CompareTo(string.Empty) != 0)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/" + data_MarkingStatus.sfx);
        }
        yield return new WaitForSeconds(1f);
        for (int x = 0; x < data_MarkingStatus.status.Count; x++)
        {
            object data = data_MarkingStatus.status[x];
            float param = 0f;
            float param2 = 0f;
            CoinsStatus.status statusID;
            if (data is int)
            {
                statusID = (CoinsStatus.status)Parser.JsonParse<int>(data);
            }
            else
            {
                Dictionary<string, object> dataList = data as Dictionary<string, object>;
                statusID = (CoinsStatus.status)Parser.JsonParse<int>(dataList["id"]);
                param = Parser.JsonParse<float>(dataList["param"]);
                param2 = Parser.JsonParse<float>(dataList["param2"]);
            }
            // Every target receives the same status instance parameters.
            for (int i = 0; i < attackList.Count; i++)
            {
                (attackList[i] as Coins).AddStatus(this, statusID, new SuperSkillStatus(SuperSkillStatusType.MARKING, data_MarkingStatus.remain, param, element, param2, string.Empty, 0, 0, 0, 0, 0, 0), Nature.Element.NO, false);
            }
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Returns an empty list when neither flag is set.
    /// </summary>
    private List<BattleObject> getTarget_MarkingStatus()
    {
        List<BattleObject> targetList = new List<BattleObject>();
        if (data_MarkingStatus.hero)
        {
            targetList.AddRange(GetHeroInBattleObject());
        }
        if (data_MarkingStatus.monster)
        {
            targetList.AddRange(GetMonsterInBattleObject());
        }
        return targetList;
    }
    #endregion

    #region move and normal attack

    /// <summary>
    /// Move settings, stored by setup_Move.
    /// </summary>
    private CommonBoss.CommonBoss_MoveData data_Move;

    private CommonBoss.CommonBoss_SkillData data_NormalAttack;

    protected void setup_Move(CommonBoss.CommonBoss_MoveData data)
    {
        data_Move = data;
    }

    /// <summary>
    /// Delegates to the base movement routine with the configured AI type and area display.
    /// </summary>
    protected IEnumerator action_Move()
    {
        yield return StartCoroutine(MonsterMove(data_Move.showArea, data_Move.ai));
    }

    /// <summary>
    /// The same data also drives getAtk, which multiplies attackers' attack by its damage while the
    /// entry accords.
    /// </summary>
    protected void setup_NormalAttack(CommonBoss.CommonBoss_SkillData data)
    {
        data_NormalAttack = data;
    }

    /// <summary>
    /// Sets the round's passive attack buff to the configured multiplier before running the
    /// standard monster attack, so the multiplier applies to this attack.
    /// </summary>
    protected IEnumerator action_NormalAttack()
    {
        mRoundPassiveBuffAtk = data_NormalAttack.damage;
        yield return StartCoroutine(ProgressMonsterAttack(true));
    }
    #endregion

    #region CommonBoss1


    /// <summary>
    /// True between the turn the boss swaps places and shows its range and the turn the follow-up
    /// hit lands.
    /// </summary>
    protected bool charging_SkillExchange = false;

    private CommonBoss.CommonBoss_SkillData data_SkillExchange;

    /// <summary>
    /// Fraction of incoming attack removed in BeforeAttacked (0 none, 1 all); the fairies each
    /// receive an equal share of it in AfterStartEffect.
    /// </summary>
    public float damageDeduction = 0;

    /// <summary>
    /// Living-fairy threshold at or below which SkillExchange revives dead fairies.
    /// </summary>
    protected int reviveParam = 0;

    /// <summary>
    /// Chooses the follow-up range shape from action2: circle for 2–3, fan for 4–5, rectangle for
    /// 6–7. NO and NORMAL_ATTACK create none, so loadSave_SkillExchange and the range branches need
    /// a shaped action2. It also marks the boss as a hunter boss and sets full damage deduction.
    /// </summary>
    protected void setup_SkillExchange(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillExchange = data;
        // The shape comes from the same config that supplies size and rangeAngle.
        if (data.action2 == (int)exchangeActionType.CIRCLE_DAMAGE || data.action2 == (int)exchangeActionType.CIRCLE_DAMAGE_STATUS)
        {
            skillRange = getSkillRange_Circle(data.size);
        }
        if (data.action2 == (int)exchangeActionType.FAN_DAMGAE || data.action2 == (int)exchangeActionType.FAN_DAMGAE_STATUS)
        {
            skillRange = getSkillRange_Fan(data.size, data.rangeAngle);
        }
        if (data.action2 == (int)exchangeActionType.RECT_DAMAGE || data.action2 == (int)exchangeActionType.RECT_DAMAGE_STATUS)
        {
            skillRange = getSkillRange_Rect(data.size, data.rangeAngle);
        }
        // Hunter status also makes the boss reject statuses added by others.
        isHunterBoss = true;
        reviveParam = data.param1;

        charging_SkillExchange = false;
        theAngle = 0f;
        // With deduction 1 the boss ignores attack damage through BeforeAttacked.
        damageDeduction = 1;
    }

    /// <summary>
    /// First revives dead fairies if too few are alive. If charged, the follow-up starts. If not,
    /// the boss swaps places with a hero picked by action1, hits that hero and shows its range.
    /// When the cooldown is already 0 it also starts the follow-up at once.
    /// </summary>
    protected IEnumerator action_SkillExchange()
    {
        yield return new WaitForSeconds(0.5f);
        List<Monster> monsterList = mBattleScene.monstersList;
        List<Monster> reviveList = new List<Monster>();
        int aliveCount = 0;
        // Only Fairy_ProtectBoss monsters count; dead ones are collected for revival.
        for (int i = 0; i < monsterList.Count; i++)
        {
            if (monsterList[i] is Fairy_ProtectBoss)
            {
                if (monsterList[i].isDie())
                {
                    reviveList.Add(monsterList[i]);
                }
                else
                {
                    aliveCount += 1;
                }
            }
        }
        //check revive
        if (aliveCount <= reviveParam)
        {
            // Example: reviveParam 1 with three fairies, two of them dead, gives aliveCount 1 ≤ 1,
            // so both dead fairies are revived.
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/MagicCircle/red_moon_show");
            attackEffectController.playEffectByPath("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackRevive", transform.position, 2);
            yield return new WaitForSeconds(1f);
            for (int i = 0; i < reviveList.Count; i++)
            {
                // The index into monstersList selects the spawn position, so monstersList order
                // must match monsterSpawnPosition for the current wave.
                int x = monsterList.IndexOf(reviveList[i]);
                Vector3 pos = mBattleScene.monsterSpawnPosition[(int)mBattleScene.wave - 1][x];
                reviveList[i].setPosition(pos.x, pos.y);
                reviveList[i].Revive();
                reviveList[i].setPosition(pos.x, pos.y);
                BattleFieldCamera.getInstance().addTarget(reviveList[i]);
            }
            yield return new WaitForSeconds(2f);
        }
        // The follow-up is started without yielding, so it runs alongside the final 1.5 s wait.
        if (charging_SkillExchange)
        {
            StartCoroutine(afterExchangeAction(data_SkillExchange.action2));

        }
        else if (!charging_SkillExchange)
        {

            // Returns immediately when no living hero-type target exists, leaving charging false.
            BattleObject exchangeTarget = getSearchTarget(data_SkillExchange.action1);
            if (exchangeTarget == null)
            {
                yield break;
            }
            // The cooldown restarts when the swap begins, so the follow-up normally waits for a
            // later turn.
            ResetRemainSkillCD();
            attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
            // The camera wait length comes from monsterUseSkill, plus one second.
            yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, exchangeTarget.transform) + 1.0f);
            // The boss teleport runs in parallel while the hero teleport is awaited, so both swaps
            // finish together.
            StartCoroutine(teleport(exchangeTarget.transform.position, false));
            yield return StartCoroutine((exchangeTarget as Heros).teleport(transform.position, false));

            attackEffectController.playBossAttackEffect(element, Vector3.zero, exchangeTarget.transform);
            // The swapped hero takes single-target damage at the boss's old position.
            damageHero(exchangeTarget, data_SkillExchange.damage);
            yield return new WaitForSeconds(0.5f);
            // Charging is set before showing the range, so skillLock previews this range at once.
            charging_SkillExchange = true;
            showSkillRange(skillRange, charging_SkillExchange);
            // When the cooldown is already below one, the follow-up starts in the same turn.
            if ((int)mRemainRound < 1)
            {
                StartCoroutine(afterExchangeAction(data_SkillExchange.action2));
            }
        }
        yield return new WaitForSeconds(1.5f);
    }

    /// <summary>
    /// Selects targets for action2 and, when charged, hits them. Normal attack runs the standard
    /// monster attack. For the shaped ranges the direction is recomputed only while not charged, so
    /// a charged range fires where it was shown. An uncharged call only sets charging. A charged
    /// call damages the targets, adds the status to HERO-type targets, and clears the range.
    /// </summary>
    public IEnumerator afterExchangeAction(int action2)
    {
        BattleFieldCamera.getInstance().addTarget(transform);
        List<BattleObject> allkList = GetHeroInBattleObject();
        List<BattleObject> exchangeAttackList = new List<BattleObject>();
        bool addStatus = false;
        // attackStatus is used both as a SuperSkillStatusType here and as a CoinsStatus.status id
        // when applied below.
        SuperSkillStatus skillStatus = new SuperSkillStatus((SuperSkillStatusType)data_SkillExchange.attackStatus, data_SkillExchange.attackStatusRemain, 0.1f, element, 0.1f, string.Empty, 0, 0, 0, 0, 0, 0);
        bool isNormalAttack = false;
        // This first result is replaced by each case below.
        exchangeAttackList = getExchangeTarget(action2);
        switch ((exchangeActionType)action2)
        {
            // Normal attack shows the can-attack indicator, starts the standard attack without
            // awaiting it, then takes its hero list as targets after 0.2 s.
            case exchangeActionType.NORMAL_ATTACK:
                coin.displayController.DisplayCanAttack();
                yield return new WaitForSeconds(0.2f);
                StartCoroutine(ProgressMonsterAttack(true));
                yield return new WaitForSeconds(0.2f);
                // attackHerosList is read after the 0.2 s wait, so it holds what the standard
                // attack has selected by then.
                exchangeAttackList = attackHerosList;
                isNormalAttack = true;
                break;
            // The circle follows the boss, so targets are simply those inside it now.
            case exchangeActionType.CIRCLE_DAMAGE:
                exchangeAttackList = checkObjectInRange_Circle(skillRange, allkList);
                break;
            case exchangeActionType.CIRCLE_DAMAGE_STATUS:
                exchangeAttackList = checkObjectInRange_Circle(skillRange, allkList);
                addStatus = true;
                break;
            case exchangeActionType.FAN_DAMGAE:
                // The fan aims at the closest living hero unless a charged angle is already
                // stored.
                BattleObject closeTarget = getSearchTarget((int)searchType.CLOSE);
                Vector2 setTo = (closeTarget.transform.position - transform.position).normalized;
                // Keeping theAngle while charging makes the fired fan match the shown one.
                if (!charging_SkillExchange)
                {
                    theAngle = Mathf.Atan2(setTo.y, setTo.x) * Mathf.Rad2Deg - 90;
                }
                if (theAngle > 360)
                {
                    theAngle -= 360.0f;
                }
                else if (theAngle < 0)
                {
                    theAngle += 360.0f;
                }
                // The range rotates to the chosen direction so the indicator and hit test agree.
                skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
                exchangeAttackList = CheckObjectInRange_Fan(skillRange, allkList, theAngle, data_SkillExchange.rangeAngle);
                break;
            case exchangeActionType.FAN_DAMGAE_STATUS:
                closeTarget = getSearchTarget((int)searchType.CLOSE);
                setTo = (closeTarget.transform.position - transform.position).normalized;
                if (!charging_SkillExchange)
                {
                    theAngle = Mathf.Atan2(setTo.y, setTo.x) * Mathf.Rad2Deg - 90;
                }
                if (theAngle > 360)
                {
                    theAngle -= 360.0f;
                }
                else if (theAngle < 0)
                {
                    theAngle += 360.0f;
                }
                skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
                exchangeAttackList = CheckObjectInRange_Fan(skillRange, allkList, theAngle, data_SkillExchange.rangeAngle);
                addStatus = true;
                break;
            // The rectangle cases repeat the fan aiming logic with the rectangle hit test.
            case exchangeActionType.RECT_DAMAGE:
                closeTarget = getSearchTarget((int)searchType.CLOSE);
                setTo = (closeTarget.transform.position - transform.position).normalized;
                if (!charging_SkillExchange)
                {
                    theAngle = Mathf.Atan2(setTo.y, setTo.x) * Mathf.Rad2Deg - 90;
                }
                if (theAngle > 360)
                {
                    theAngle -= 360.0f;
                }
                else if (theAngle < 0)
                {
                    theAngle += 360.0f;
                }
                skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
                exchangeAttackList = CheckObjectInRange_Rectangle(skillRange, allkList, theAngle, data_SkillExchange.rangeAngle);
                break;
            case exchangeActionType.RECT_DAMAGE_STATUS:
                closeTarget = getSearchTarget((int)searchType.CLOSE);
                setTo = (closeTarget.transform.position - transform.position).normalized;
                if (!charging_SkillExchange)
                {
                    theAngle = Mathf.Atan2(setTo.y, setTo.x) * Mathf.Rad2Deg - 90;
                }
                if (theAngle > 360)
                {
                    theAngle -= 360.0f;
                }
                else if (theAngle < 0)
                {
                    theAngle += 360.0f;
                }
                skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
                exchangeAttackList = CheckObjectInRange_Rectangle(skillRange, allkList, theAngle, data_SkillExchange.rangeAngle);
                addStatus = true;
                break;
        }
        // Local z is set opposite to the boss's world z.
        skillRange.localPosition = new Vector3(0, 0, coin.transform.position.z * -1);
        // Waits for the camera to frame the targets before anything resolves.
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, exchangeAttackList) + 0.2f);
        // Normal attack never changes charging here; its damage comes from ProgressMonsterAttack.
        if (isNormalAttack)
        {
            coin.displayController.HideCanAttack();
        }
        else if (!charging_SkillExchange)
        {
            // Reached only when called while not charged.
            charging_SkillExchange = true;
        }
        else
        {
            // Charged path: markers are released and the hit lands on the targets chosen above.
            ReleaseAllAim();
            attackEffectController.playBossAttackCircleEffect_L(element, Vector3.zero, transform);
            damageHero(exchangeAttackList, data_SkillExchange.damage, data_SkillExchange.fixHeroHp, data_SkillExchange.fixMonsterHp);
            // Only HERO-type objects receive the status; summons and other objects in range only
            // take damage.
            if (addStatus)
            {
                foreach (BattleObject hero in exchangeAttackList)
                {
                    // battleObjectType is checked so the Heros cast always succeeds.
                    if (hero.battleObjectType == BattleObjectType.HERO)
                    {
                        (hero as Heros).AddStatus(coin, (CoinsStatus.status)data_SkillExchange.attackStatus, skillStatus, element);
                    }
                }
            }
            // Clearing charging and hiding the range ends the two-turn cycle.
            charging_SkillExchange = false;
            showSkillRange(skillRange, charging_SkillExchange);
        }
    }

    /// <summary>
    /// Exposes the exchange settings to other classes.
    /// </summary>
    public CommonBoss.CommonBoss_SkillData getData_SkillExchange()
    {
        return data_SkillExchange;
    }

    /// <summary>
    /// Target preview used by skillLock and the exchange flow. It mirrors afterExchangeAction's
    /// range cases but plays no effects and deals no damage. When not charging it still re-aims
    /// theAngle and the range at the closest hero. Types without a range return an empty list.
    /// </summary>
    public List<BattleObject> getExchangeTarget(int action2)
    {
        List<BattleObject> exchangeAttackList = new List<BattleObject>();
        List<BattleObject> allkList = GetHeroInBattleObject();
        // NORMAL_ATTACK and NO fall through to the empty list.
        switch ((exchangeActionType)action2)
        {
            case exchangeActionType.CIRCLE_DAMAGE:
            case exchangeActionType.CIRCLE_DAMAGE_STATUS:
                exchangeAttackList = checkObjectInRange_Circle(skillRange, allkList);
                break;
            case exchangeActionType.FAN_DAMGAE:
            case exchangeActionType.FAN_DAMGAE_STATUS:
                BattleObject closeTarget = getSearchTarget((int)searchType.CLOSE);
                Vector2 setTo = (closeTarget.transform.position - transform.position).normalized;
                if (!charging_SkillExchange)
                {
                    theAngle = Mathf.Atan2(setTo.y, setTo.x) * Mathf.Rad2Deg - 90;
                }
                if (theAngle > 360)
                {
                    theAngle -= 360.0f;
                }
                else if (theAngle < 0)
                {
                    theAngle += 360.0f;
                }
                skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
                exchangeAttackList = CheckObjectInRange_Fan(skillRange, allkList, theAngle, data_SkillExchange.rangeAngle);
                break;
            case exchangeActionType.RECT_DAMAGE:
            case exchangeActionType.RECT_DAMAGE_STATUS:
                closeTarget = getSearchTarget((int)searchType.CLOSE);
                setTo = (closeTarget.transform.position - transform.position).normalized;
                if (!charging_SkillExchange)
                {
                    theAngle = Mathf.Atan2(setTo.y, setTo.x) * Mathf.Rad2Deg - 90;
                }
                if (theAngle > 360)
                {
                    theAngle -= 360.0f;
                }
                else if (theAngle < 0)
                {
                    theAngle += 360.0f;
                }
                skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
                exchangeAttackList = CheckObjectInRange_Rectangle(skillRange, allkList, theAngle, data_SkillExchange.rangeAngle);
                break;
        }
        return exchangeAttackList;
    }

    /// <summary>
    /// Layout: b1 holds the charging flag, and fList1 holds theAngle then damageDeduction.
    /// </summary>
    public CommonBossData getSave_SkillExchange()
    {
        CommonBossData data = new CommonBossData();
        data.b1 = charging_SkillExchange;
        data.fList1 = new List<float>();
        data.fList1.Add(theAngle);
        data.fList1.Add(damageDeduction);
        return data;
    }

    /// <summary>
    /// Restores angle and deduction, then re-rotates and shows or hides the range; skillRange must
    /// exist, which requires a shaped action2.
    /// </summary>
    public void loadSave_SkillExchange(CommonBossData data)
    {
        charging_SkillExchange = data.b1;
        theAngle = data.fList1[0];
        damageDeduction = data.fList1[1];
        // Rotation is restored before showing, so a charged range reappears pointing where it was.
        skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
        showSkillRange(skillRange, charging_SkillExchange);
    }

    private CommonBoss.CommonBoss_SkillData data_SkillFullscreen;

    /// <summary>
    /// use fix hp fist
    /// </summary>
    protected void setup_SkillFullscreen(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillFullscreen = data;
        // These setters overwrite attackStatus and attackStatusFactor for every damageHero call,
        // not just this skill's.
        attackStatus = data.attackStatus;
        attackStatusFactor = data.attackStatusFactor;
    }

    /// <summary>
    /// Waits, charges and targets every hero. When fixMonsterHp is 0 or above it also targets every
    /// monster. After the camera shot and effect it applies damageHero, which excludes the boss
    /// itself.
    /// </summary>
    protected IEnumerator action_SkillFullscreen()
    {
        yield return new WaitForSeconds(0.5f);
        attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        List<BattleObject> attackList = getTarget_SkillFullscreen();
        // Monsters are added only for fixed-HP mode, so a normal full-screen hit never damages
        // allies.
        if (data_SkillFullscreen.fixMonsterHp >= 0)
        {
            attackList.AddRange(getMonster_SkillFullscreen());
        }
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 1.0f);
        attackEffectController.playBossFullScreenEffect(element);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/bugDragon/Bug_dragon_attack");
        // With fixed HP set, both heroes and monsters are reduced toward their fixed values.
        damageHero(attackList, data_SkillFullscreen.damage, data_SkillFullscreen.fixHeroHp, data_SkillFullscreen.fixMonsterHp);
        yield return new WaitForSeconds(1);
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/000 General Boss Parameters/boss_skill_bullet_hurt");
        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Returns the hero list directly.
    /// </summary>
    private List<BattleObject> getTarget_SkillFullscreen()
    {
        List<BattleObject> hurtHeroList = GetHeroInBattleObject();
        return hurtHeroList;
    }

    private List<BattleObject> getMonster_SkillFullscreen()
    {
        List<BattleObject> hurtHeroList = GetMonsterInBattleObject();
        return hurtHeroList;
    }

    /// <summary>
    /// SkillLinkMonster settings, stored by setup_SkillLinkMonster.
    /// </summary>
    private CommonBoss.CommonBoss_SkillData data_SkillLinkMonster;

    protected void setup_SkillLinkMonster(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillLinkMonster = data;
    }

    /// <summary>
    /// Draws a line from the boss to each other living monster and damages heroes crossed by those
    /// lines. monsterList is the battle scene's own list, so null and dead monsters and the boss
    /// are removed from it for good. The boss is added back at the end.
    /// </summary>
    protected IEnumerator action_SkillLinkMonster()
    {
        List<Monster> monsterList = mBattleScene.monstersList;
        // Iterates backwards so RemoveAt does not skip entries.
        for (int i = monsterList.Count - 1; i >= 0; i--)
        {
            if (monsterList[i] == null || monsterList[i].isDie() || monsterList[i] == this)
            {
                monsterList.RemoveAt(i);
            }
        }
        // With no other monster left, nothing is drawn or damaged, but the boss is still appended
        // below.
        if (monsterList.Count != 0)
        {
            yield return new WaitForSeconds(0.5f);
            attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
            BattleFieldCamera.getInstance().addTarget(monsterList);
            yield return new WaitForSeconds(0.5f);

            // One line effect per linked monster, in the same order as monsterList so indices
            // match.
            List<BossSkill_WoodLine> lineList = new List<BossSkill_WoodLine>();
            for (int i = 0; i < monsterList.Count; i++)
            {
                lineList.Add(attackEffectController.GetEffect("EffectsFX/Prefabs/BossSkill_woodline").GetComponent<BossSkill_WoodLine>());
                lineList[i].setup(this.transform, monsterList[i].transform);
                lineList[i].gameObject.SetActive(true);
            }

            yield return new WaitForSeconds(1f);

            // Ray hits are kept only if the scene lists them as attackable heroes.
            List<BattleObject> allTargetList = mBattleScene.getCanAttackHeroList();
            // The beam is modelled as two parallel rays half a unit either side of the centre
            // line.
            float laserWidth = 1.0f;
            List<BattleObject> list = new List<BattleObject>();
            for (int i = 0; i < lineList.Count; i++)
            {
                Vector2 dir = (monsterList[i].transform.position - transform.position).normalized;
                // Rotating the direction by ±90° gives the sideways offset for each edge ray.
                Vector3 from1 = transform.position + Quaternion.Euler(0, 0, 90) * dir * laserWidth / 2;
                Vector3 from2 = transform.position + Quaternion.Euler(0, 0, -90) * dir * laserWidth / 2;
                // Rays stop at the linked monster, so heroes beyond it are not hit.
                float dis = Vector2.Distance(transform.position, monsterList[i].transform.position);
                List<BattleObject> _list = new List<BattleObject>();
                _list.AddRange(raycastObject(from1, dir, dis));
                _list.AddRange(raycastObject(from2, dir, dis));
                for (int j = 0; j < _list.Count; j++)
                {
                    // A hero crossed by both edge rays or by several lines is added each time, and
                    // damageHero then hits it once per entry.
                    if(allTargetList.Contains(_list[j])){
                        list.Add(_list[j]);
                    }
                }
            }
            // A single damageHero call covers all lines.
            damageHero(list, data_SkillLinkMonster.damage);

            yield return new WaitForSeconds(1f);

            for (int i = 0; i < lineList.Count; i++)
            {
                lineList[i].gameObject.SetActive(false);
            }
        }
        // Re-adds the boss at the end of the battle list after the removals above.
        monsterList.Add(this);
    }

    /// <summary>
    /// Collects every BattleObject hit along the ray; colliders without one are ignored.
    /// </summary>
    private List<BattleObject> raycastObject(Vector2 from, Vector2 dir, float dis)
    {
        List<BattleObject> list = new List<BattleObject>();
        // RaycastAll returns every hit along the segment, not just the first.
        RaycastHit2D[] hitInfos = Physics2D.RaycastAll(from, dir, dis);
        if (hitInfos != null)
        {
            for (int j = 0; j < hitInfos.Length; j++)
            {
                BattleObject _bo = (hitInfos[j].transform).GetComponent<BattleObject>();
                if (_bo != null)
                {
                    list.Add(_bo);
                }
            }
        }
        return list;
    }

    /// <summary>
    /// Draws count targets independently with getRandomRange over the hero list, so one hero can be
    /// picked more than once and then hit more than once.
    /// </summary>
    public List<BattleObject> getTarget_SkillRandom(CommonBoss.CommonBoss_SkillData data_SkillRandom)
    {
        List<BattleObject> heroList = GetHeroInBattleObject();
        List<BattleObject> attackList = new List<BattleObject>();
        // count defaults to 1 when the config omits it.
        for (int i = 0; i < data_SkillRandom.count; i++)
        {
            int r = mBattleScene.getRandomRange(0, heroList.Count);
            attackList.Add(heroList[r]);
        }
        return attackList;
    }

    private CommonBoss.CommonBoss_SkillData data_SkillRandom;

    protected void setup_SkillRandom(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillRandom = data;
        // These overwrite the status applied by every damageHero call.
        attackStatus = data.attackStatus;
        attackStatusFactor = data.attackStatusFactor;
    }

    /// <summary>
    /// Charges, picks random targets, then hits them one by one at 0.3 s intervals with
    /// single-target damage.
    /// </summary>
    protected IEnumerator action_SkillRandom()
    {
        BattleFieldCamera.getInstance().addTarget(transform);
        yield return new WaitForSeconds(0.3f);
        attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        yield return new WaitForSeconds(0.5f);
        // Picks are drawn after the charge, from heroes present at that moment.
        List<BattleObject> attackList = getTarget_SkillRandom(data_SkillRandom);
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 0.2f);
        for (int i = 0; i < attackList.Count; i++)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/bugDragon/Bug_dragon_attack");
            attackEffectController.playBossAttackEffect(element, new Vector3(0, 0, 0), attackList[i].transform);
            List<BattleObject> list = new List<BattleObject>();
            list.Add(attackList[i]);
            // Each pick is a separate hit, so a hero drawn twice is damaged twice.
            damageHero(attackList[i], data_SkillRandom.damage);
            yield return new WaitForSeconds(0.3f);
        }
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// SkipAction settings; randomDamage reads them.
    /// </summary>
    private CommonBoss.CommonBoss_SkillData data_SkillSkipAction;

    protected void setup_SkillSkipAction(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillSkipAction = data;
    }

    /// <summary>
    /// Starts randomDamage without awaiting it and returns after 1 s, so the hits and the skip may
    /// still be running when the next action starts.
    /// </summary>
    protected IEnumerator action_SkillSkipAction()
    {
        attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        yield return new WaitForSeconds(0.5f);
        // The type decides which data, effects and after-effect randomDamage uses.
        StartCoroutine(randomDamage(CommonBoss.CommonBoss_ActionType.SkillSkipAction));
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Ends the turn of every non-summon hero in the list that has not yet acted, marking its icon
    /// as moved or dead. It then hands the turn to the first eligible hero outside the list: alive,
    /// not stunned or frozen, and not yet acted. If none exists and every hero has acted, the round
    /// ends.
    /// </summary>
    public void skipHero(List<BattleObject> skipList)
    {
        for (int i = 0; i < skipList.Count; i++)
        {
            // Summons and heroes that already acted are left untouched.
            if (skipList[i] is Heros && !(skipList[i] is Summon) && !(skipList[i] as Heros).actioned)
            {
                Heros hero = skipList[i] as Heros;
                // The icon reflects whether the hero survived the hit that accompanied the skip.
                if ((float)skipList[i].hP > 0)
                {
                    BattleUIController.getInstance().setIconMoved(hero);
                }
                else
                {
                    BattleUIController.getInstance().setIconDie(hero);
                }
                // Ends the hero's action, marks it ended and stops its round, so it cannot act
                // until the next round.
                hero.EndAction(false);
                hero.SetEndAction();
                hero.StopSelfRound();
            }
        }
        // Lets the scene react to heroes killed by the preceding hits before choosing who acts
        // next.
        mBattleScene.checkHeroKilled();
        List<BattleObject> heroList = GetHeroInBattleObject();
        for (int i = 0; i < heroList.Count; i++)
        {
            // The first qualifying hero in list order receives control; later ones wait their
            // turn.
            if (heroList[i] is Heros
                && !(heroList[i] is Summon)
                && !skipList.Contains(heroList[i])
                && heroList[i].surival
                && !(heroList[i] as Heros).CheckStatus(CoinsStatus.status.Stunned)
                && !(heroList[i] as Heros).CheckStatus(CoinsStatus.status.Frozen)
                && !(heroList[i] as Heros).actioned)
            {
                Heros nextHero = heroList[i] as Heros;
                mBattleScene.setCurrentHeroID(nextHero.teamID);
                mBattleScene.battleUIController.setIconCurrent(nextHero);
                mBattleScene.battleCamera.heroReadyMove(nextHero);
                nextHero.StartSelfRound();
                mBattleScene.userInputController.SetEnable();
                mBattleScene.mHeroStart();
                return;
            }
        }
        // A hero who has not acted but cannot act (stunned, frozen or dead) keeps the round open
        // here.
        for (int i = 0; i < heroList.Count; i++)
        {
            if (heroList[i] is Heros && !(heroList[i] as Heros).actioned)
            {
                return;
            }
        }
        // Reached only when every Heros in the list has acted.
        mBattleScene.mRoundEnd();
    }

    /// <summary>
    /// Shared body of SkipAction, ClearSP and Confusion. It picks random targets with the type's
    /// data and hits each with single-target damage, at 0.3 s intervals. Then it applies the type's
    /// after-effect to the same list, duplicates included.
    /// </summary>
    public IEnumerator randomDamage(CommonBoss.CommonBoss_ActionType actionType)
    {
        CommonBoss.CommonBoss_SkillData skillData = null;
        // An unmatched type leaves skillData null, and the target pick below reads its count.
        if (actionType == CommonBoss.CommonBoss_ActionType.SkillSkipAction)
        {
            skillData = data_SkillSkipAction;
        }
        else if (actionType == CommonBoss.CommonBoss_ActionType.SkillClearSP)
        {
            skillData = data_SkillClearSP;
        }
        else if (actionType == CommonBoss.CommonBoss_ActionType.SkillConfusion)
        {
            skillData = data_SkillConfusion;
        }
        // Targets may repeat, as in getTarget_SkillRandom.
        List<BattleObject> attackList = getTarget_SkillRandom(skillData);
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 0.2f);
        for (int i = 0; i < attackList.Count; i++)
        {
            // Null entries are skipped for the hit but still pass to the after-effect below.
            if (attackList[i] != null)
            {
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/bugDragon/Bug_dragon_attack");
                if(actionType == CommonBoss.CommonBoss_ActionType.SkillSkipAction){
                    attackEffectController.playBossSkipActionEffect(new Vector3(0, 0, 0), attackList[i].transform);
                }else if(actionType == CommonBoss.CommonBoss_ActionType.SkillClearSP){
                    attackEffectController.playBossClearSpEffect(new Vector3(0, 0, 0), attackList[i].transform);
                }
                
                
                // Confusion has no dedicated effect here; only its sound and damage play.
                damageHero(attackList[i], skillData.damage);
            }
            yield return new WaitForSeconds(0.3f);
        }
        // After-effects run once, after every hit has landed.
        if (actionType == CommonBoss.CommonBoss_ActionType.SkillSkipAction)
        {
            skipHero(attackList);
        }
        else if (actionType == CommonBoss.CommonBoss_ActionType.SkillClearSP)
        {
            clearHeroSP(attackList);
        }
        else if (actionType == CommonBoss.CommonBoss_ActionType.SkillConfusion)
        {
            confusionHero(attackList);
        }
    }

    /// <summary>
    /// Chooses one living HERO-type object from the hero list by searchType. The first candidate is
    /// the default and stays chosen for NO or any unlisted value. Comparisons are strict, so ties
    /// keep the earlier hero. Returns null when none qualify.
    /// </summary>
    public BattleObject getSearchTarget(int action1)
    {
        List<BattleObject> heroList = GetHeroInBattleObject();
        List<BattleObject> searchList = new List<BattleObject>();
        foreach (BattleObject hero in heroList)
        {
            // Only battleObjectType HERO counts, so summons or other hero-side objects never
            // become exchange or rush targets.
            if (hero.battleObjectType == BattleObjectType.HERO && hero.surival)
            {
                searchList.Add(hero);
            }
        }
        // Callers treat null as nothing to do this turn.
        if (searchList.Count == 0)
        {
            return null;
        }
        // Starting from the first candidate makes every comparison well-defined.
        BattleObject targetA = searchList[0];
        // Stat comparisons cast to Heros; the HERO type filter above makes these casts non-null.
        switch ((searchType)action1)
        {
            case searchType.LOWEST_HP:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).hP < (float)(targetA as Heros).hP)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.HIGHEST_HP:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).hP > (float)(targetA as Heros).hP)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.LOWEST_MAX_HP:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).maxHP < (float)(targetA as Heros).maxHP)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.HIGHEST_MAX_HP:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).maxHP > (float)(targetA as Heros).maxHP)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.LOWEST_ATK:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).attack < (float)(targetA as Heros).attack)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.HIGHEST_ATK:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).attack > (float)(targetA as Heros).attack)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.LOWEST_DEF:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).defence < (float)(targetA as Heros).defence)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.HIGHEST_DEF:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).defence > (float)(targetA as Heros).defence)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.LOWEST_RCV:
                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).recover < (float)(targetA as Heros).recover)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            case searchType.HIGHEST_RCV:

                for (int i = 0; i < searchList.Count; i++)
                {
                    if ((float)(searchList[i] as Heros).recover > (float)(targetA as Heros).recover)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            // Distances are 2D and measured from the boss's current position.
            case searchType.CLOSE:
                for (int i = 0; i < searchList.Count; i++)
                {
                    float disCHero = Vector2.Distance(searchList[i].transform.position, transform.position);
                    float disAHero = Vector2.Distance(targetA.transform.position, transform.position);
                    if (disCHero < disAHero)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
            // FAR is the mode SkillTransform uses.
            case searchType.FAR:
                for (int i = 0; i < searchList.Count; i++)
                {
                    float disCHero = Vector2.Distance(searchList[i].transform.position, transform.position);
                    float disAHero = Vector2.Distance(targetA.transform.position, transform.position);
                    if (disCHero > disAHero)
                    {
                        targetA = searchList[i];
                    }
                }
                break;
        }
        // The result is never null once at least one candidate exists.
        return targetA;
    }

    #endregion

    #region common_boss2
    /// <summary>
    /// SkillClosely settings, stored by setup_SkillClosely.
    /// </summary>
    private CommonBoss.CommonBoss_SkillData data_SkillClosely;

    protected void setup_SkillClosely(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillClosely = data;
    }

    /// <summary>
    /// Charges, selects the count nearest heroes, then hits each with single-target damage at 0.3 s
    /// intervals.
    /// </summary>
    protected IEnumerator action_SkillClosely()
    {
        BattleFieldCamera.getInstance().addTarget(transform);
        yield return new WaitForSeconds(0.3f);
        attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        yield return new WaitForSeconds(0.5f);
        // Targets are chosen after the charge, from hero positions at that time.
        List<BattleObject> attackList = getTarget_SkillClosely();
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 0.2f);
        for (int i = 0; i < attackList.Count; i++)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/bugDragon/Bug_dragon_attack");
            attackEffectController.playBossAttackEffect(element, new Vector3(0, 0, 0), attackList[i].transform);
            List<BattleObject> list = new List<BattleObject>();
            list.Add(attackList[i]);
            damageHero(attackList[i], data_SkillClosely.damage);
            yield return new WaitForSeconds(0.3f);
        }
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Returns every hero when there are no more than count. Otherwise it repeatedly takes the
    /// nearest remaining hero. Example: distances [5, 2, 7] with count 2 pick the hero at 2, then
    /// the one at 5.
    /// </summary>
    private List<BattleObject> getTarget_SkillClosely()
    {
        List<BattleObject> heroList = GetHeroInBattleObject();
        // heroList is returned as is in this case, in its original order.
        if (heroList.Count <= data_SkillClosely.count)
        {
            return heroList;
        }
        // dis runs parallel to heroList; both shrink together so indices stay aligned.
        List<float> dis = new List<float>();
        List<BattleObject> attackList = new List<BattleObject>();
        //get diss
        for (int i = 0; i < heroList.Count; i++)
        {
            dis.Add(Vector2.Distance(new Vector2(this.transform.position.x, this.transform.position.y), new Vector2(heroList[i].transform.position.x, heroList[i].transform.position.y)));
        }
        // foreach count
        for (int i = 0; i < data_SkillClosely.count; i++)
        {
            BattleObject tempHero = null;
            // 99999 acts as the starting minimum, so any hero closer than that can be chosen.
            float tempDis = 99999f;
            int tempIndex = -1;
            for (int j = 0; j < dis.Count; j++)
            {
                if (dis[j] < tempDis)
                {
                    tempDis = dis[j];
                    tempHero = heroList[j];
                    tempIndex = j;
                }
            }
            // Removing the chosen hero from both lists stops it from being picked again.
            dis.RemoveAt(tempIndex);
            heroList.RemoveAt(tempIndex);
            attackList.Add(tempHero);
        }
        return attackList;
    }
    #endregion

    #region common_boss3
    /// <summary>
    /// SkillConfusion settings; count is the number of confusion turns.
    /// </summary>
    private CommonBoss.CommonBoss_SkillData data_SkillConfusion;

    protected void setup_SkillConfusion(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillConfusion = data;
    }

    /// <summary>
    /// Starts randomDamage without awaiting it and returns after 1 s.
    /// </summary>
    protected IEnumerator action_SkillConfusion()
    {
        yield return new WaitForSeconds(0.5f);
        // Confusion is applied by confusionHero after all the hits.
        StartCoroutine(randomDamage(CommonBoss.CommonBoss_ActionType.SkillConfusion));
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Installs a new StatusConfusion for count turns on each surviving entry, then refreshes that
    /// hero's HP-bar status icons; duplicate entries install it again.
    /// </summary>
    public void confusionHero(List<BattleObject> heroList)
    {
        for (int i = 0; i < heroList.Count; i++)
        {
            // Entries are treated as Heros; this is how the status is installed and the bar
            // updated.
            if (heroList[i] != null && heroList[i].surival)
            {
                // Each hero gets its own status object.
                CoinsStatus confusion = new StatusConfusion(heroList[i] as Heros, data_SkillConfusion.count);
                (heroList[i] as Heros).InstallStatus(confusion, false);
                (heroList[i] as Heros).HpBar.UpdateCoinStatus(statusList);
            }
        }
    }
    #endregion

    #region common_boss4

    /// <summary>
    /// Resets the superskill points of each surviving non-summon Heros in the list; duplicates
    /// simply reset again.
    /// </summary>
    public void clearHeroSP(List<BattleObject> heroList)
    {
        for (int i = 0; i < heroList.Count; i++)
        {
            // The type checks come first; is already yields false for null entries.
            if ((heroList[i] is Heros) && !(heroList[i] is Summon) && heroList[i] != null && heroList[i].surival)
            {
                (heroList[i] as Heros).mSuperSkillControl.ResetSP();
            }
        }
    }

    /// <summary>
    /// SkillClearSP settings; randomDamage reads them.
    /// </summary>
    private CommonBoss.CommonBoss_SkillData data_SkillClearSP;

    protected void setup_SkillClearSP(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillClearSP = data;
    }

    /// <summary>
    /// Charges, then starts randomDamage without awaiting it and returns after 1 s.
    /// </summary>
    protected IEnumerator action_SkillClearSP()
    {
        attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(randomDamage(CommonBoss.CommonBoss_ActionType.SkillClearSP));
        yield return new WaitForSeconds(1f);
    }
    #endregion

    #region skill under hero
    /// <summary>
    /// True between marking ground spots under heroes and striking them.
    /// </summary>
    private bool charging_SkillUnderHeroClosely;

    private CommonBoss.CommonBoss_SkillData data_SkillUnderHeroClosely;

    /// <summary>
    /// Pool of circle indicators; index 0 is the template from setup, and extra clones are added as
    /// needed and kept.
    /// </summary>
    private List<Transform> skillRange_SkillUnderHeroClosely;

    /// <summary>
    /// How many pool entries the current charge placed; only those are checked and hidden on
    /// resolve.
    /// </summary>
    private int currentAttackCount_SkillUnderHeroClosely;

    /// <summary>
    /// Creates one circle that does not follow the boss, since each one is placed on the ground
    /// under a hero.
    /// </summary>
    protected void setup_SkillUnderHeroClosely(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillUnderHeroClosely = data;
        charging_SkillUnderHeroClosely = false;
        skillRange_SkillUnderHeroClosely = new List<Transform>();
        // followCoin false leaves the circle unparented from the boss display, so AfterKilled must
        // hide it explicitly.
        skillRange_SkillUnderHeroClosely.Add(getSkillRange_Circle(data.size, false));
        // These overwrite the status and chance used by every damageHero call.
        attackStatus = data.attackStatus;
        attackStatusFactor = data.attackStatusFactor;
    }

    /// <summary>
    /// Two turns: the first places a circle under each of the nearest count heroes, at fixed ground
    /// positions. The next strikes whoever stands in any active circle. Then the circles are
    /// hidden, markers released and effects played at each spot.
    /// </summary>
    protected IEnumerator action_SkillUnderHeroClosely()
    {
        BattleFieldCamera.getInstance().addTarget(transform);
        // MonsterAction forces this action while charging, even outside its HP window.
        if (charging_SkillUnderHeroClosely)
        {
            charging_SkillUnderHeroClosely = false;
            List<BattleObject> attackList = new List<BattleObject>();
            // Only the circles placed by the last charge are tested; older clones beyond that
            // count stay hidden and are ignored.
            for (int i = 0; i < currentAttackCount_SkillUnderHeroClosely; i++)
            {
                if (skillRange_SkillUnderHeroClosely[i].gameObject.activeSelf)
                {
                    attackList.AddRange(checkObjectInRange_Circle(skillRange_SkillUnderHeroClosely[i], GetHeroInBattleObject()));
                }
            }
            // A hero standing in two overlapping circles is added twice and damaged twice.
            yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 0.2f);
            for (int i = 0; i < currentAttackCount_SkillUnderHeroClosely; i++)
            {
                skillRange_SkillUnderHeroClosely[i].gameObject.SetActive(false);
            }
            ReleaseAllAim();
            for (int i = 0; i < currentAttackCount_SkillUnderHeroClosely; i++)
            {
                attackEffectController.playBossAttackCircleEffect(element, skillRange_SkillUnderHeroClosely[i].position);
            }
            yield return new WaitForSeconds(0.5f);
            damageHero(attackList, data_SkillUnderHeroClosely.damage, data_SkillUnderHeroClosely.fixHeroHp, data_SkillUnderHeroClosely.fixMonsterHp);
            yield return new WaitForSeconds(1);
        }
        else
        {
            // Charging is set before the circles appear, so skillLock can already preview them.
            yield return new WaitForSeconds(0.5f);
            charging_SkillUnderHeroClosely = true;
            yield return StartCoroutine(charge());
            yield return new WaitForSeconds(0.5f);
            // Uses the same nearest-hero selection as SkillClosely, with this skill's count.
            List<BattleObject> targetList = getTarget_SkillUnderHeroClosely();
            currentAttackCount_SkillUnderHeroClosely = targetList.Count;
            for (int i = 0; i < currentAttackCount_SkillUnderHeroClosely; i++)
            {
                // The pool grows by cloning the template when more circles are needed than exist.
                if (skillRange_SkillUnderHeroClosely.Count <= i)
                {
                    skillRange_SkillUnderHeroClosely.Add(Instantiate<Transform>(skillRange_SkillUnderHeroClosely[0]));
                }
                // Circles mark the hero's position at charge time and stay put afterwards.
                skillRange_SkillUnderHeroClosely[i].position = targetList[i].transform.position;
                skillRange_SkillUnderHeroClosely[i].gameObject.SetActive(true);
                BattleFieldCamera.getInstance().addTarget(skillRange_SkillUnderHeroClosely[i]);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Returns every hero when there are no more than count; otherwise the count nearest, closest
    /// first, exactly as in getTarget_SkillClosely.
    /// </summary>
    private List<BattleObject> getTarget_SkillUnderHeroClosely()
    {
        List<BattleObject> heroList = GetHeroInBattleObject();
        if (heroList.Count <= data_SkillUnderHeroClosely.count)
        {
            return heroList;
        }
        List<float> dis = new List<float>();
        List<BattleObject> attackList = new List<BattleObject>();
        for (int i = 0; i < heroList.Count; i++)
        {
            dis.Add(Vector2.Distance(new Vector2(this.transform.position.x, this.transform.position.y), new Vector2(heroList[i].transform.position.x, heroList[i].transform.position.y)));
        }
        // Each pass removes the chosen hero so it cannot be picked twice.
        for (int i = 0; i < data_SkillUnderHeroClosely.count; i++)
        {
            BattleObject tempHero = null;
            float tempDis = 99999f;
            int tempIndex = -1;
            for (int j = 0; j < dis.Count; j++)
            {
                if (dis[j] < tempDis)
                {
                    tempDis = dis[j];
                    tempHero = heroList[j];
                    tempIndex = j;
                }
            }
            dis.RemoveAt(tempIndex);
            heroList.RemoveAt(tempIndex);
            attackList.Add(tempHero);
        }
        return attackList;
    }

    /// <summary>
    /// Layout: b1 is the charging flag, and while charging the positions of active circles go in
    /// three parallel lists fList1/2/3 for x, y and z.
    /// </summary>
    public CommonBossData getSave_SkillUnderHeroClosely()
    {
        CommonBossData data = new CommonBossData();
        data.b1 = charging_SkillUnderHeroClosely;
        if (charging_SkillUnderHeroClosely)
        {
            data.fList1 = new List<float>();
            data.fList2 = new List<float>();
            data.fList3 = new List<float>();
            for (int i = 0; i < skillRange_SkillUnderHeroClosely.Count; i++)
            {
                // Only visible circles are saved, so hidden pool clones are not restored.
                if (skillRange_SkillUnderHeroClosely[i].gameObject.activeSelf)
                {
                    Vector3 pos = skillRange_SkillUnderHeroClosely[i].position;
                    data.fList1.Add(pos.x);
                    data.fList2.Add(pos.y);
                    data.fList3.Add(pos.z);
                }
            }
        }
        return data;
    }

    /// <summary>
    /// Restores charging and, when positions were saved, reactivates circles at them. Clones are
    /// added as needed and the attack count set to the number restored. Without position lists the
    /// count becomes 0.
    /// </summary>
    public void loadSave_SkillUnderHeroClosely(CommonBossData data)
    {
        charging_SkillUnderHeroClosely = data.b1;
        if (charging_SkillUnderHeroClosely)
        {
            // A charging save without position lists leaves no circles to strike.
            if (data.fList1 != null)
            {
                for (int i = 0; i < data.fList1.Count; i++)
                {
                    Vector3 pos = new Vector3(data.fList1[i], data.fList2[i], data.fList3[i]);
                    if (skillRange_SkillUnderHeroClosely.Count <= i)
                    {
                        skillRange_SkillUnderHeroClosely.Add(Instantiate<Transform>(skillRange_SkillUnderHeroClosely[0]));
                    }
                    skillRange_SkillUnderHeroClosely[i].position = pos;
                    skillRange_SkillUnderHeroClosely[i].gameObject.SetActive(true);
                }
                // The count equals the restored circles, so the resolve turn checks exactly those.
                currentAttackCount_SkillUnderHeroClosely = data.fList1.Count;
            }
            else
            {
                currentAttackCount_SkillUnderHeroClosely = 0;
            }
        }
    }

    /// <summary>
    /// Hides every circle in the pool; does nothing before setup has created the pool.
    /// </summary>
    protected void OnDisable_SkillUnderHeroClosely()
    {
        if (skillRange_SkillUnderHeroClosely != null)
        {
            for (int i = 0; i < skillRange_SkillUnderHeroClosely.Count; i++)
            {
                skillRange_SkillUnderHeroClosely[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Random counterpart of the closely variant; state and flow mirror it.
    /// </summary>
    private bool charging_SkillUnderHeroRandom;

    private CommonBoss.CommonBoss_SkillData data_SkillUnderHeroRandom;

    /// <summary>
    /// Circle pool like the closely variant; entry 0 is the template.
    /// </summary>
    private List<Transform> skillRange_SkillUnderHeroRandom;

    private int currentAttackCount_SkillUnderHeroRandom;

    /// <summary>
    /// Creates the template circle not following the boss and overwrites attackStatus and its
    /// factor.
    /// </summary>
    protected void setup_SkillUnderHeroRandom(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillUnderHeroRandom = data;
        charging_SkillUnderHeroRandom = false;
        skillRange_SkillUnderHeroRandom = new List<Transform>();
        skillRange_SkillUnderHeroRandom.Add(getSkillRange_Circle(data.size, false));
        attackStatus = data.attackStatus;
        attackStatusFactor = data.attackStatusFactor;
    }

    /// <summary>
    /// Same two-turn flow as action_SkillUnderHeroClosely, with targets drawn at random.
    /// </summary>
    protected IEnumerator action_SkillUnderHeroRandom()
    {
        BattleFieldCamera.getInstance().addTarget(transform);
        if (charging_SkillUnderHeroRandom)
        {
            charging_SkillUnderHeroRandom = false;
            List<BattleObject> attackList = new List<BattleObject>();
            for (int i = 0; i < currentAttackCount_SkillUnderHeroRandom; i++)
            {
                if (skillRange_SkillUnderHeroRandom[i].gameObject.activeSelf)
                {
                    attackList.AddRange(checkObjectInRange_Circle(skillRange_SkillUnderHeroRandom[i], GetHeroInBattleObject()));
                }
            }
            yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, attackList) + 0.2f);
            for (int i = 0; i < currentAttackCount_SkillUnderHeroRandom; i++)
            {
                skillRange_SkillUnderHeroRandom[i].gameObject.SetActive(false);
            }
            ReleaseAllAim();
            for (int i = 0; i < currentAttackCount_SkillUnderHeroRandom; i++)
            {
                attackEffectController.playBossAttackCircleEffect(element, skillRange_SkillUnderHeroRandom[i].position);
            }
            yield return new WaitForSeconds(0.5f);
            damageHero(attackList, data_SkillUnderHeroRandom.damage, data_SkillUnderHeroRandom.fixHeroHp, data_SkillUnderHeroRandom.fixMonsterHp);
            yield return new WaitForSeconds(1);
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            charging_SkillUnderHeroRandom = true;
            yield return StartCoroutine(charge());
            yield return new WaitForSeconds(0.5f);
            // Targets are drawn without repetition, unlike getTarget_SkillRandom.
            List<BattleObject> targetList = getTarget_SkillUnderHeroRandom();
            currentAttackCount_SkillUnderHeroRandom = targetList.Count;
            for (int i = 0; i < currentAttackCount_SkillUnderHeroRandom; i++)
            {
                if (skillRange_SkillUnderHeroRandom.Count <= i)
                {
                    skillRange_SkillUnderHeroRandom.Add(Instantiate<Transform>(skillRange_SkillUnderHeroRandom[0]));
                }
                skillRange_SkillUnderHeroRandom[i].position = targetList[i].transform.position;
                skillRange_SkillUnderHeroRandom[i].gameObject.SetActive(true);
                BattleFieldCamera.getInstance().addTarget(skillRange_SkillUnderHeroRandom[i]);
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Returns all heroes when there are no more than count; otherwise draws count distinct heroes
    /// at random, removing each pick before the next draw.
    /// </summary>
    private List<BattleObject> getTarget_SkillUnderHeroRandom()
    {
        List<BattleObject> heroList = GetHeroInBattleObject();
        if (heroList.Count <= data_SkillUnderHeroRandom.count)
        {
            return heroList;
        }
        List<BattleObject> attackList = new List<BattleObject>();
        // The list shrinks each pass, so the random range narrows with it.
        for (int i = 0; i < data_SkillUnderHeroRandom.count; i++)
        {
            int r = mBattleScene.getRandomRange(0, heroList.Count);
            attackList.Add(heroList[r]);
            heroList.RemoveAt(r);
        }
        return attackList;
    }

    /// <summary>
    /// Same layout as the closely save: charging flag plus x, y, z lists of active circles.
    /// </summary>
    public CommonBossData getSave_SkillUnderHeroRandom()
    {
        CommonBossData data = new CommonBossData();
        data.b1 = charging_SkillUnderHeroRandom;
        if (charging_SkillUnderHeroRandom)
        {
            data.fList1 = new List<float>();
            data.fList2 = new List<float>();
            data.fList3 = new List<float>();
            for (int i = 0; i < skillRange_SkillUnderHeroRandom.Count; i++)
            {
                if (skillRange_SkillUnderHeroRandom[i].gameObject.activeSelf)
                {
                    Vector3 pos = skillRange_SkillUnderHeroRandom[i].position;
                    data.fList1.Add(pos.x);
                    data.fList2.Add(pos.y);
                    data.fList3.Add(pos.z);
                }
            }
        }
        return data;
    }

    /// <summary>
    /// Restores charging and circle positions; a charging save must carry fList1/2/3, which
    /// getSave_SkillUnderHeroRandom always creates when charging.
    /// </summary>
    public void loadSave_SkillUnderHeroRandom(CommonBossData data)
    {
        charging_SkillUnderHeroRandom = data.b1;
        if (charging_SkillUnderHeroRandom)
        {
            // Clones are added when the save holds more circles than the pool.
            for (int i = 0; i < data.fList1.Count; i++)
            {
                Vector3 pos = new Vector3(data.fList1[i], data.fList2[i], data.fList3[i]);
                if (skillRange_SkillUnderHeroRandom.Count <= i)
                {
                    skillRange_SkillUnderHeroRandom.Add(Instantiate<Transform>(skillRange_SkillUnderHeroRandom[0]));
                }
                skillRange_SkillUnderHeroRandom[i].position = pos;
                skillRange_SkillUnderHeroRandom[i].gameObject.SetActive(true);
            }
            currentAttackCount_SkillUnderHeroRandom = data.fList1.Count;
        }
        else
        {
            currentAttackCount_SkillUnderHeroRandom = 0;
        }
    }

    /// <summary>
    /// Hides every circle in the pool; does nothing before setup has created it.
    /// </summary>
    protected void OnDisable_SkillUnderHeroRandom()
    {
        if (skillRange_SkillUnderHeroRandom != null)
        {
            for (int i = 0; i < skillRange_SkillUnderHeroRandom.Count; i++)
            {
                skillRange_SkillUnderHeroRandom[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region boss rush
    /// <summary>
    /// Shared charge flag of SkillRush, SkillTransform and PoolMaster; skillLock and useSkill also
    /// read and clear it.
    /// </summary>
    protected bool charging_HunterSkill = false;
    /// <summary>
    /// Also assigned a fresh list in the constructor.
    /// </summary>
    System.Collections.Generic.List<UnityEngine.Transform> effectList = new System.Collections.Generic.List<UnityEngine.Transform>();

    /// <summary>
    /// searchType value used to pick the rush target; SkillRush copies it from config and
    /// SkillTransform sets 12 (FAR).
    /// </summary>
    private int action1 = 0;
    /// <summary>
    /// Rectangle width for rush hit tests, separate from the data's rangeAngle once copied.
    /// </summary>
    private int rangeAngle = 0;

    /// <summary>
    /// SkillRush settings; rushDamage checks them to choose its sounds.
    /// </summary>
    private CommonBoss.CommonBoss_SkillData data_SkillRush;

    /// <summary>
    /// Prepares a rush boss: immune status, rectangle range, hunter flag, damage, search type and
    /// 0.05 s per unit. It clears attackStatus so hits add no status, and sets the broken-turn
    /// count.
    /// </summary>
    protected void setup_SkillRush(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillRush = data;
        // AfterStartEffect and EndSelfRound apply this immunity.
        status = CoinsStatus.status.AttackNoDamage;
        charging_HunterSkill = false;
        rangeAngle = data.rangeAngle;
        // Initial range; action_SkillRush resizes it to the real rush length.
        skillRange = getSkillRange_Rect(data.size, data.rangeAngle);
        theAngle = 0f;
        isHunterBoss = true;
        // rushDamage uses this field for every hit.
        damage = data.damage;
        action1 = data.action1;
        timePerUnit = 0.05f;
        attackStatus = 0;
        // Extra length in world units added past the target.
        disExtra = 7;
        // A non-zero fixBrokenRemain is used directly; otherwise the factor is scaled by hero
        // count.
        if (data.fixBrokenRemain != 0){
            brokenRemain = data.fixBrokenRemain;
        }else{
            brokenRemain = data.brokenRemain;
            ResetBrokenRemain();
        }
        // The rush effect is created on the first rush and reused afterwards.
        rushEffect = null;
    }

    /// <summary>
    /// Extra rush length beyond the target; example: a target 5 units away gives a range of 12.
    /// </summary>
    private float disExtra = 7;

    /// <summary>
    /// Cached rush effect transform; hidden after each rush.
    /// </summary>
    Transform rushEffect = null;
    /// <summary>
    /// First turn: pick the target and size the rectangle to its distance plus disExtra. Aim it,
    /// show it and restart the cooldown. If the cooldown is already below one, rush at once. A
    /// later turn rushes along the stored range. A rush hides the range, schedules hits, and flies
    /// to the far end of the rectangle.
    /// </summary>
    protected IEnumerator action_SkillRush()
    {
        yield return new WaitForSeconds(0.5f);
        List<BattleObject> rushAttackList = new List<BattleObject>();
        // charging_HunterSkill false means no range is shown yet.
        if (!charging_HunterSkill)
        {
            // Without a living HERO target the turn ends with nothing shown.
            BattleObject SearchTarget = getSearchTarget(action1);
            if (SearchTarget == null)
            {
                yield break;
            }
            attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
            yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, SearchTarget.transform));
            yield return new WaitForSeconds(1.5f);
            Transform target = SearchTarget.transform;
            // Rush length in world units, used as the rectangle's y scale.
            float dis = Vector2.Distance(transform.position, target.position) + disExtra;
            // Resizes the shared range in place, with rangeAngle as its width.
            getSkillRange(skillRange, dis, true, rangeAngle);
            Vector2 dir = (target.position - transform.position).normalized;
            // Same up-is-zero angle convention as the hit tests, so rotation and checks agree.
            theAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            if (theAngle > 360)
            {
                theAngle -= 360.0f;
            }
            else if (theAngle < 0)
            {
                theAngle += 360.0f;
            }
            // The angle is stored in theAngle so the later rush and saves reuse it.
            skillRange.rotation = Quaternion.Euler(0, 0, theAngle);
            charging_HunterSkill = true;
            showSkillRange(skillRange, charging_HunterSkill);
            // Restarting the cooldown normally defers the rush to a later turn.
            ResetRemainSkillCD();
            // Cooldown below one means the rush happens in the same turn.
            if ((int)mRemainRound < 1)
            {
                yield return new WaitForSeconds(0.5f);
                ReleaseAllAim();
                showSkillRange(skillRange, false);
                if (rushEffect == null)
                {
                    // attackStatus 1 selects the poison rush effect; SkillRush sets 0, so it gets
                    // the element effect.
                    if (attackStatus == 1)
                    {
                        rushEffect = attackEffectController.playBossRushPoison(Vector3.zero, transform);
                    }
                    else
                    {
                        rushEffect = attackEffectController.playBossRush(element, Vector3.zero, transform);
                    }
                }
                else
                {
                    rushEffect.gameObject.SetActive(true);
                }
                // Also schedules the timed hits through useSkill, because charging is true here.
                rushAttackList = getRushAttackTarget(skillRange, true);
                // removeAllStatus is passed to fly; it is true when someone is in the path unless
                // a prop lies closer than every hero.
                bool removeAllStatus = false;
                if (rushAttackList.Count > 0)
                {
                    removeAllStatus = true;
                }
                // The rectangle's far end is its first child's first child, used as both the aim
                // point and the flight destination.
                dir = (skillRange.GetChild(0).GetChild(0).position - transform.position).normalized;
                // A blocking prop in front of the nearest hero turns the flag off.
                if (CheckPropsFrontHero(transform.position, dir, skillRange.localScale.y))
                {
                    removeAllStatus = false;
                }
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_element01_run");
                // The flight is awaited, with brokenRemain truncated to an int.
                yield return StartCoroutine(fly(skillRange.GetChild(0).GetChild(0).position, timePerUnit, true, removeAllStatus, (int)brokenRemain));
                rushEffect.gameObject.SetActive(false);
                yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, rushAttackList) + 1.0f);
            }
        }
        else
        {
            // Charged turn: the same rush sequence along the range stored on the earlier turn.
            ReleaseAllAim();
            showSkillRange(skillRange, false);
            if (rushEffect == null)
            {
                if (attackStatus == 1)
                {
                    rushEffect = attackEffectController.playBossRushPoison(Vector3.zero, transform);
                }
                else
                {
                    rushEffect = attackEffectController.playBossRush(element, Vector3.zero, transform);
                }
            }
            else
            {
                rushEffect.gameObject.SetActive(true);
            }
            rushAttackList = getRushAttackTarget(skillRange, true);
            bool removeAllStatus = false;
            if (rushAttackList.Count > 0)
            {
                removeAllStatus = true;
            }
            Vector2 dir = (skillRange.GetChild(0).GetChild(0).position - transform.position).normalized;
            if (CheckPropsFrontHero(transform.position, dir, skillRange.localScale.y))
            {
                removeAllStatus = false;
            }
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_element01_run");
            yield return StartCoroutine(fly(skillRange.GetChild(0).GetChild(0).position, timePerUnit, true, removeAllStatus, (int)brokenRemain));
            rushEffect.gameObject.SetActive(false);
            yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, rushAttackList) + 1.0f);
        }
    }

    /// <summary>
    /// Rebuilds the rectangle hit list: it resets depth and requires a living target from action1
    /// (empty list if none). The aim is recomputed only while not charging, so a charged range
    /// keeps its direction. When charging and action is true, the hits are scheduled through
    /// useSkill, which clears charging.
    /// </summary>
    public List<BattleObject> getRushAttackTarget(Transform range, bool action = true)
    {
        // Local z is set opposite to the boss's world z.
        range.localPosition = new Vector3(0, 0, coin.transform.position.z * -1);
        // The target is looked up even while charging, only to bail out when no hero is left.
        BattleObject SearchTarget = getSearchTarget(action1);
        if (SearchTarget == null)
        {
            return new List<BattleObject>();
        }
        List<BattleObject> heroList = GetHeroInBattleObject();
        List<BattleObject> rushList = new List<BattleObject>();
        // The charge effect plays only on an uncharged call.
        if (!charging_HunterSkill)
        {
            attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
        }
        Vector2 dir = (SearchTarget.transform.position - transform.position).normalized;
        if (!charging_HunterSkill)
        {
            theAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
            if (theAngle > 360)
            {
                theAngle -= 360.0f;
            }
            else if (theAngle < 0)
            {
                theAngle += 360.0f;
            }
        }
        range.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
        // Uses the class rangeAngle as the rectangle width.
        rushList = CheckObjectInRange_Rectangle(range, heroList, theAngle, rangeAngle);
        // skillLock passes action false so previews never deal damage.
        if (charging_HunterSkill && action)
        {
            useSkill(rushList, range);
        }
        return rushList;
    }

    /// <summary>
    /// Schedules one delayed hit per target in proportion to its distance along the rush, then
    /// clears the charge flag. Example: a rush 10 units long at 0.05 s per unit lasts 0.5 s, so a
    /// target 4 units away is hit after 0.2 s.
    /// </summary>
    public void useSkill(List<BattleObject> rushAttackList , Transform range){
        // Rush length is the distance to the rectangle's far end.
        float dis = Vector2.Distance(range.GetChild(0).GetChild(0).position, transform.position);
        // Total flight time, matching the timePerUnit passed to fly.
        float flyTime = timePerUnit * dis;
        int totalauntity = rushAttackList.Count;
        for (int i = 0; i < totalauntity; i++)
        {
            float disRE = Vector2.Distance(transform.position, rushAttackList[i].transform.position);
            // The fraction is clamped to 0..1 so targets past the end are hit when the flight
            // finishes.
            float value = disRE / dis;
            if (value < 0)
            {
                value = 0;
            }
            else if (value > 1)
            {
                value = 1;
            }
            float delay = flyTime * value;
            bool lastTarget = false;
            // The last target in list order stops the running sound; this is not necessarily the
            // farthest target.
            if (i == totalauntity - 1)
            {
                lastTarget = true;
            }
            StartCoroutine(rushDamage(rushAttackList[i], delay, range, lastTarget));
        }
        // Clearing charge here ends the two-turn cycle for every caller.
        charging_HunterSkill = false;
    }

    /// <summary>
    /// Layout: b1 holds the charge flag and fList1 holds theAngle.
    /// </summary>
    public CommonBossData getSave_SkillRush(){
        CommonBossData data = new CommonBossData();
        data.b1 = charging_HunterSkill;
        data.fList1 = new List<float>();
        data.fList1.Add(theAngle);
        return data;
    }

    /// <summary>
    /// Restores charge and angle and shows the range when charged; the range length is not saved,
    /// so it keeps the size from setup.
    /// </summary>
    public void loadSave_SkillRush(CommonBossData data){
        charging_HunterSkill = data.b1;
        theAngle = data.fList1[0];
        skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
        skillRange.gameObject.SetActive(charging_HunterSkill);
    }

    /// <summary>
    /// Waits just under the scheduled delay. On the last target it stops the run sound of the
    /// configured skill. It skips the hit if the boss's collider is enabled at that moment.
    /// Otherwise it plays the hit effect and sound, deals single-target damage with the damage
    /// field, and adds attackStatus when set.
    /// </summary>
    private IEnumerator rushDamage(BattleObject target, float delay, Transform range, bool lastTarget = false)
    {
        // Subtracting 0.01 s keeps a hit scheduled exactly at the flight's end from landing after
        // it.
        yield return new WaitForSeconds(delay - 0.01f);
        // The sound stop happens before the collider check, so it happens even when the hit is
        // skipped.
        if (lastTarget)
        {
            if (data_SkillRush != null){
                AudioController.StopSound("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_element01_run");    
            }
            if(data_SkillTransform != null){
                AudioController.StopSound("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_crustacean01_run");
            }
        }
        // The hit only lands while the collider is disabled.
        if (mCollider.enabled)
        {
            yield break;
        }
        attackEffectController.playBossAttackCircleEffect(element, range.position);
        if (data_SkillRush != null){
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_element01_Hit");
        }
        if(data_SkillTransform != null){
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_crustacean01_hit");
        }
        // Uses the shared damage field, which PoolMaster may have switched to its second value.
        damageHero(target, damage);
        // This add is unconditional when attackStatus is set, on top of any chance-based add
        // inside damageHero.
        if (attackStatus != 0)
        {
            (target as Coins).AddStatus(this, (CoinsStatus.status)attackStatus);
        }
    }

    /// <summary>
    /// True when the nearest prop inside the rush rectangle is closer to the boss than the nearest
    /// hero inside it, or when there is a prop and no hero. The test uses skillRange, theAngle and
    /// rangeAngle from the fields.
    /// </summary>
    private bool CheckPropsFrontHero(Vector2 from, Vector2 dir, float dis)
    {
        List<Transform> allObjectList = new List<Transform>();
        // Props and heroes are merged as transforms so one rectangle test can cover both.
        List<Transform> propsList = Common.convertPropsToTransform(mBattleScene.propsController.propsList);
        List<Transform> herosList = Common.convertHerosToTransform(mBattleScene.heroesList);
        allObjectList.AddRange(propsList);
        allObjectList.AddRange(herosList);
        // The collider-width allowance from the Transform overload applies here.
        List<Transform> rushList = CheckObjectInRange_Rectangle(skillRange, allObjectList, theAngle, rangeAngle);
        Transform prospObjects = null;
        Transform herosObjects = null;
        for (int i = 0; i < rushList.Count; i++)
        {
            // The boss's own transform is never counted.
            if (rushList[i] != transform)
            {
                // A prop counts directly only if it has its own collider.
                if (propsList.Contains(rushList[i]) && rushList[i].GetComponent<Collider2D>() != null)
                {
                    if (prospObjects == null)
                    {
                        prospObjects = rushList[i];
                    }
                    else
                    {
                        float originalDis = Vector2.Distance(prospObjects.position, transform.position);
                        float compareDis = Vector2.Distance(rushList[i].position, transform.position);
                        if (compareDis < originalDis)
                        {
                            prospObjects = rushList[i];
                        }
                    }
                }
                // A child collider in range counts as its parent prop, and distance is measured to
                // the parent.
                if (rushList[i].parent != null && propsList.Contains(rushList[i].parent))
                {
                    if (prospObjects == null)
                    {
                        prospObjects = rushList[i].parent;
                    }
                    else
                    {
                        float originalDis = Vector2.Distance(prospObjects.position, transform.position);
                        float compareDis = Vector2.Distance(rushList[i].parent.position, transform.position);
                        if (compareDis < originalDis)
                        {
                            prospObjects = rushList[i].parent;
                        }
                    }
                }
                // Heroes are matched through their Heros component.
                if (mBattleScene.heroesList.Contains(rushList[i].GetComponent<Heros>()))
                {
                    if (herosObjects == null)
                    {
                        herosObjects = rushList[i];
                    }
                    else
                    {
                        float originalDis = Vector2.Distance(herosObjects.position, transform.position);
                        float compareDis = Vector2.Distance(rushList[i].position, transform.position);
                        if (compareDis < originalDis)
                        {
                            herosObjects = rushList[i];
                        }
                    }
                }
            }
        }
        // No prop in the path means nothing blocks.
        if (prospObjects == null)
        {
            return false;
        }
        // A prop with no hero in the path counts as blocking.
        if (herosObjects == null)
        {
            return true;
        }
        // Both distances are to the boss's current position.
        float setPropsDis = Vector2.Distance(prospObjects.position, transform.position);
        float setHerosDis = Vector2.Distance(herosObjects.position, transform.position);
        if (setPropsDis < setHerosDis)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region transform

    /// <summary>
    /// Second range: a middle-size circle for SkillTransform's phase 2 and a rectangle for
    /// PoolMaster's return rush.
    /// </summary>
    protected Transform skillRange2 = null;

    public int shapeID = 0; // current shape

    /// <summary>
    /// Each shape list holds the normal sprite at 0 and the hurt sprite at 1; all three must be
    /// non-empty for setup to enable shapes.
    /// </summary>
    public List<GameObject> shape1 = new List<GameObject>();

    public List<GameObject> shape2 = new List<GameObject>();

    public List<GameObject> shape3 = new List<GameObject>();

    /// <summary>
    /// Particle objects whose shader setup_SkillTransform replaces.
    /// </summary>
    public List<GameObject> animPartical = new List<GameObject>();

    /// <summary>
    /// HP-bar anchor per shape index; setBossShape and setHunterBossPartPos index it with the shape
    /// id.
    /// </summary>
    public List<Transform> hpBarPosPoint = new List<Transform>();

    /// <summary>
    /// Built by setup() from the three shape lists, or left empty.
    /// </summary>
    private List<List<GameObject>> shapeList;

    /// <summary>
    /// Marks SkillTransform's second phase, entered once HP drops below underHP of max; PoolMaster
    /// also saves and restores it.
    /// </summary>
    public bool isVersion2 = false;

    /// <summary>
    /// SkillTransform settings; its presence also selects sounds and the EndSelfRound branch.
    /// </summary>
    private CommonBoss.CommonBoss_SkillData data_SkillTransform;

    /// <summary>
    /// PoolMaster's first-phase damage, restored into damage before its in-pool strike.
    /// </summary>
    protected float damageVersion1;

    protected float damageVersion2;

    /// <summary>
    /// HP fraction below which SkillTransform enters phase 2; example: max 1000 and underHP 0.5
    /// switch once HP is under 500.
    /// </summary>
    protected float underHP;

    /// <summary>
    /// version1 and version2 are copies of the data's nested dictionaries, read during setup only.
    /// </summary>
    protected System.Collections.Generic.Dictionary<string, object> version1;

    protected System.Collections.Generic.Dictionary<string, object> version2;

    /// <summary>
    /// Teleport point source for SkillTransform, found on the first action; phase 2 requires it.
    /// </summary>
    protected Props_TranslatePointController translatePointController = null;

    /// <summary>
    /// Reads both version dictionaries, which must be non-null. It builds a rectangle for the rush
    /// and a hidden middle circle for phase 2, and marks the boss a hunter boss aiming at the
    /// farthest hero (12 is FAR). It sets attackStatus 1 for rush hits and the broken status and
    /// turns, then replaces the particle shaders.
    /// </summary>
    protected void setup_SkillTransform(CommonBoss.CommonBoss_SkillData data)
    {
        data_SkillTransform = data;
        status = CoinsStatus.status.AttackNoDamage;
        version1 = data.version1;
        version2 = data.version2;
        // Each version value defaults to 0 when its key is absent.
        damage = Parser.JsonParse<float>(version1.ContainsKey("damage") ? version1["damage"] : 0);
        rangeAngle = Parser.JsonParse<int>(version1.ContainsKey("rangeAngle") ? version1["rangeAngle"] : 0);
        // underHP 0 means HP can never drop below the threshold, so phase 2 never starts.
        underHP = Parser.JsonParse<float>(version2.ContainsKey("underHP") ? version2["underHP"] : 0);
        damageVersion2 = Parser.JsonParse<float>(version2.ContainsKey("damage") ? version2["damage"] : 0);
        charging_HunterSkill = false;
        skillRange = getSkillRange_Rect(data.size, rangeAngle);
        // The circle size comes from the superskill definition for a middle circle.
        skillRange2 = getSkillRange_Circle(SuperSkillDefine.GetSuperSkillRange(SuperSkillRangeType.CIRCLE, SuperSkillRange.MIDDLE));
        skillRange2.gameObject.SetActive(false);
        theAngle = 0f;
        isHunterBoss = true;
        // 12 is searchType.FAR.
        action1 = 12;
        timePerUnit = 0.05f;
        // Status id 1 is added to every rush hit through rushDamage.
        attackStatus = 1;
        translatePointController = null;
        hunterBossPart = null;
        // The configured status is added to the boss after each rush.
        brokenStatus = (CoinsStatus.status)data.brokenStatus;
        // A non-zero fixed value is used directly; otherwise the factor is scaled by hero count.
        if (data.fixBrokenRemain != 0){
            brokenRemain = data.fixBrokenRemain;
        }else{
            brokenRemain = data.brokenRemain;
            ResetBrokenRemain();
        }
        // Every particle needs a Renderer, since GetComponent is not null-checked.
        foreach(var particle in animPartical){
            particle.GetComponent<Renderer>().material.shader = Shader.Find("Sam/Sprite/CG_Sprite");
        }
    }

    /// <summary>
    /// Finds the part and translate points on first use, then takes one of three paths. First,
    /// entering phase 2 when HP falls below the threshold: burrow, teleport, and strike the circle
    /// at once if the cooldown allows. Second, a phase-1 rush in two turns like SkillRush. Third,
    /// phase 2: circle strike, then burrow and teleport.
    /// </summary>
    protected IEnumerator action_SkillTransform()
    {
        yield return new WaitForSeconds(0.5f);
        // The first HunterBossPart_Transform monster in the battle list becomes the part.
        if (hunterBossPart == null)
        {
            List<Monster> monsters = mBattleScene.monstersList;
            foreach (var monster in monsters)
            {
                if (monster.AI == AItype.HunterBossPart_Transform)
                {
                    hunterBossPart = monster as HunterBossPart;
                    break;
                }
            }
        }
        // When several translate controllers exist, the last one in the prop list is used.
        if (translatePointController == null)
        {
            for (int i = 0; i < mBattleScene.propsController.propsList.Count; i++)
            {
                if (mBattleScene.propsController.propsList[i].propsType == Stage.PropsType.TRANSLATE_POINT_CONTROLLER)
                {
                    translatePointController = mBattleScene.propsController.propsList[i] as Props_TranslatePointController;
                }
            }
        }

        // Checked before the rush branches, so a charged rush is abandoned when the boss drops
        // below the threshold.
        if (!isVersion2 && (float)mHP < (float)mMaxHP * underHP)
        {
            shapeID = 0;
            setBossShape(shapeID);
            ResetRemainSkillCD();
            isVersion2 = true;
            ReleaseAllAim();
            showSkillRange(skillRange, false);
            // Immunity is added only if not already present, so its duration is not reset.
            if (!CheckContainStatus(status))
            {
                AddStatus(this, status, 99999);
            }
            CoinsAnimationController animCointroller = GetComponent<CoinsAnimationController>();
            // The animator must have clips with these names.
            animCointroller.actor.Play("hunting_area2-04_boss");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_digging_down");
            yield return new WaitForSeconds(1f);
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_digging_up");
            // The teleport is not awaited, so the come-out animation starts with it.
            StartCoroutine(teleport(translatePointController.GetRandomTranslatePoint().transform.position, true));
            animCointroller.actor.Play("hunting_area2-04_boss_comeout");
            yield return new WaitForSeconds(1f);
            // Cooldown below one means the phase-2 strike happens in the same turn.
            if ((int)mRemainRound < 1)
            {
                yield return new WaitForSeconds(0.5f);
                showSkillRange(skillRange2, true);
                yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this) + 1.0f);
                // Circle targets are chosen after the camera wait, at the boss's new position.
                List<BattleObject> attackList = checkObjectInRange_Circle(skillRange2.transform, GetHeroInBattleObject());
                ReleaseAllAim();
                attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
                yield return new WaitForSeconds(1.5f);
                showSkillRange(skillRange2, false);
                attackEffectController.playBossAttackCirclePoison(transform.position);
                damageHero(attackList, damageVersion2);
                yield return new WaitForSeconds(1);
            }
        }
        else if (!isVersion2)
        {
            // Phase 1 follows SkillRush's charge-and-rush pattern but ends each rush by adding the
            // broken status and switching to shape 1.
            List<BattleObject> rushAttackList = new List<BattleObject>();
            if (!charging_HunterSkill)
            {
                // The normal shape is restored before aiming.
                shapeID = 0;
                setBossShape(shapeID);
                BattleObject SearchTarget = getSearchTarget(action1);
                if (SearchTarget == null)
                {
                    yield break;
                }
                attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
                yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, SearchTarget.transform));
                yield return new WaitForSeconds(1.5f);
                Transform target = SearchTarget.transform;
                // The rush ends half a coin beyond the target, rather than disExtra past it as in
                // SkillRush.
                float dis = Vector2.Distance(transform.position, target.position) + (float)SearchTarget.coinSize / 2;
                getSkillRange(skillRange, dis, true, rangeAngle);
                Vector2 dir = (target.position - transform.position).normalized;
                theAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
                if (theAngle > 360)
                {
                    theAngle -= 360.0f;
                }
                else if (theAngle < 0)
                {
                    theAngle += 360.0f;
                }
                skillRange.rotation = Quaternion.Euler(0, 0, theAngle);
                charging_HunterSkill = true;
                showSkillRange(skillRange, charging_HunterSkill);
                ResetRemainSkillCD();
                // Immunity is re-added during the charge if it has lapsed.
                if (!CheckContainStatus(status))
                {
                    AddStatus(this, status, 99999);
                }
                if ((int)mRemainRound < 1)
                {
                    yield return new WaitForSeconds(0.5f);
                    ReleaseAllAim();
                    showSkillRange(skillRange, false);
                    // Hits are scheduled before the rush effect is chosen; this boss always uses
                    // the poison effect.
                    rushAttackList = getRushAttackTarget(skillRange, true);
                    if (rushEffect == null)
                    {
                        rushEffect = attackEffectController.playBossRushPoison(Vector3.zero, transform);
                    }
                    else
                    {
                        rushEffect.gameObject.SetActive(true);
                    }
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_crustacean01_run");
                    // The flight always receives 3 here instead of brokenRemain.
                    yield return StartCoroutine(fly(skillRange.GetChild(0).GetChild(0).position, timePerUnit, true, true, 3));
                    rushEffect.gameObject.SetActive(false);
                    yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, rushAttackList));
                    // Rushing in the same turn as the charge adds one extra broken turn compared
                    // with the charged-turn path.
                    AddStatus(this, brokenStatus, (int)brokenRemain + 1);
                    shapeID = 1;
                    setBossShape(shapeID);
                }
            }
            else
            {
                // Charged turn: rush along the stored range.
                ReleaseAllAim();
                showSkillRange(skillRange, false);
                rushAttackList = getRushAttackTarget(skillRange, true);
                if (rushEffect == null)
                {
                    rushEffect = attackEffectController.playBossRushPoison(Vector3.zero, transform);
                }
                else
                {
                    rushEffect.gameObject.SetActive(true);
                }
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_crustacean01_run");
                yield return StartCoroutine(fly(skillRange.GetChild(0).GetChild(0).position, timePerUnit, true, true, 3));
                rushEffect.gameObject.SetActive(false);
                yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, rushAttackList));
                // The broken status lasts brokenRemain turns, truncated.
                AddStatus(this, brokenStatus, (int)brokenRemain);
                shapeID = 1;
                setBossShape(shapeID);
            }
        }
        else if (isVersion2)
        {
            // In phase 2 a broken boss loses every status and shows shape 2; otherwise it shows
            // shape 0.
            if (isBroke)
            {
                // Clears every status, including the immunity, while broken.
                removeAllStatus();
                shapeID = 2;
                setBossShape(shapeID);
            }
            else
            {
                shapeID = 0;
                setBossShape(shapeID);
            }
            // The circle follows the boss, so it is centred where the boss stands before
            // teleporting.
            showSkillRange(skillRange2, true);
            yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this) + 1.0f);
            List<BattleObject> attackList = checkObjectInRange_Circle(skillRange2.transform, GetHeroInBattleObject());
            ReleaseAllAim();
            attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
            yield return new WaitForSeconds(1.5f);
            showSkillRange(skillRange2, false);
            attackEffectController.playBossAttackCirclePoison(transform.position);
            damageHero(attackList, damageVersion2);
            yield return new WaitForSeconds(1);
            // After the strike the boss burrows and teleports, leaving it at a random point for
            // the next turn.
            CoinsAnimationController animCointroller = GetComponent<CoinsAnimationController>();
            animCointroller.actor.Play("hunting_area2-04_boss");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_digging_down");
            yield return new WaitForSeconds(1f);
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/Hunt_Boss_Skill_digging_up");
            StartCoroutine(teleport(translatePointController.GetRandomTranslatePoint().transform.position, true));
            animCointroller.actor.Play("hunting_area2-04_boss_comeout");
            yield return new WaitForSeconds(0.5f);
        }
        // Every path ends with this half-second wait, except the early breaks.
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Layout: b1 holds the charge flag; b2 holds isVersion2; fList1 holds theAngle then shapeID.
    /// </summary>
    public CommonBossData getSave_SkillTransform()
    {
        CommonBossData data = new CommonBossData();
        data.b1 = charging_HunterSkill;
        data.b2 = new System.Collections.Generic.List<bool>();
        data.b2.Add(isVersion2);
        data.fList1 = new List<float>();
        data.fList1.Add(theAngle);
        data.fList1.Add(shapeID);
        return data;
    }

    /// <summary>
    /// Restores phase, angle and shape id and shows the rush range when charged; it does not redraw
    /// the shape.
    /// </summary>
    public void loadSave_SkillTransform(CommonBossData data)
    {
        charging_HunterSkill = data.b1;
        isVersion2 = data.b2[0];
        theAngle = data.fList1[0];
        shapeID = (int)data.fList1[1];
        skillRange.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
        skillRange.gameObject.SetActive(charging_HunterSkill);
    }
    #endregion

    #region transform2 poolmaster

    /// <summary>
    /// Remaining prop hits before the boss leaves the pool; PropsAttack decrements it and a return
    /// to the pool resets it.
    /// </summary>
    public int protectCount;

    /// <summary>
    /// The configured protectCount, kept for resets.
    /// </summary>
    private int _protectCount;

    private CommonBoss.CommonBoss_SkillData data_PoolMaster;

    /// <summary>
    /// Reads both version dictionaries, which must be non-null. It builds a size-10 circle for
    /// in-pool strikes and a rectangle for the return rush, both hidden. It resets the pool state
    /// and marks the boss a hunter boss. It also sets the broken turns, which become the stun
    /// length after leaving the pool.
    /// </summary>
    protected void setup_PoolMaster(CommonBoss.CommonBoss_SkillData data)
    {
        data_PoolMaster = data;
        status = CoinsStatus.status.AttackNoDamage;
        version1 = data_PoolMaster.version1;
        version2 = data_PoolMaster.version2;
        // damage starts at the version-1 value and is switched per strike.
        damageVersion1 = Parser.JsonParse<float>(version1.ContainsKey("damage") ? version1["damage"] : 0);
        damage = damageVersion1;
        rangeAngle = Parser.JsonParse<int>(version1.ContainsKey("rangeAngle") ? version1["rangeAngle"] : 0);
        protectCount = Parser.JsonParse<int>(version1.ContainsKey("protectCount") ? version1["protectCount"] : 0);
        _protectCount = protectCount;
        damageVersion2 = Parser.JsonParse<float>(version2.ContainsKey("damage") ? version2["damage"] : 0);
        // Fixed size 10 for the in-pool strike circle.
        skillRange = getSkillRange_Circle((float)10);
        skillRange2 = getSkillRange_Rect(data_PoolMaster.size, rangeAngle);
        skillRange.gameObject.SetActive(false);
        skillRange2.gameObject.SetActive(false);
        timePerUnit = 0.05f;
        theAngle = 0f;
        isHunterBoss = true;
        // Point lists start empty and are filled from props on the first action.
        inSidePoint = new List<Transform>();
        outSidePoint = new List<Transform>();
        // −1 means no point has been used yet.
        curPosIndex = -1;
        inSide = true;
        if (data.fixBrokenRemain != 0){
            brokenRemain = data.fixBrokenRemain;
        }else{
            brokenRemain = data.brokenRemain;
            ResetBrokenRemain();
        }
    }

    /// <summary>
    /// Props of type POOL_INSIDE, collected once.
    /// </summary>
    private List<Transform> inSidePoint;

    private List<Transform> outSidePoint;

    /// <summary>
    /// Index of the last point moved to; shared by the inside and outside lists.
    /// </summary>
    private int curPosIndex;

    /// <summary>
    /// Destination of the current move, reused as the return-rush end.
    /// </summary>
    private Transform targetPoint = null;

    /// <summary>
    /// True while the boss moves between pool points; false after it has jumped out and is waiting,
    /// stunned, to rush back.
    /// </summary>
    private bool inSide = true;

    /// <summary>
    /// Two-state cycle. Inside with protection left, the boss glides to another inside point and
    /// strikes a random hero with the circle. Inside with protection exhausted, it jumps to an
    /// outside point, stuns itself and ends its round early. Outside, it shows a rectangle toward a
    /// random inside point, then rushes back, hitting heroes on the way, and restores protection.
    /// </summary>
    protected IEnumerator action_PoolMaster()
    {
        yield return new WaitForSeconds(0.5f);
        // get pro object point.run only once
        if (inSidePoint.Count == 0)
        {
            // Collected once, because the lists stay non-empty afterwards.
            foreach (var prop in mBattleScene.propsController.propsList)
            {
                if (prop.propsType == Stage.PropsType.EMPTY_POINT)
                {
                    if ((prop as Props_EmptyPoint).GetPointType() == Props_EmptyPoint.PointType.POOL_INSIDE)
                    {
                        inSidePoint.Add(prop.transform);
                    }
                    if ((prop as Props_EmptyPoint).GetPointType() == Props_EmptyPoint.PointType.POOL_OUTSIDE)
                    {
                        outSidePoint.Add(prop.transform);
                    }
                }
            }
        }
        // dis and rand are reused across both branches.
        float dis = 0;
        int rand = 0;
        // jump in
        if (inSide)
        {
            // With protection left the boss stays among inside points; at zero it heads for an
            // outside point.
            List<Transform> pointList = new List<Transform>();
            // protectCount reaching 0 is what makes the boss leave the pool.
            if (protectCount > 0)
            {
                pointList = inSidePoint;
            }
            else
            {
                pointList = outSidePoint;
            }
            // Rerolls until the point differs from the last one, so the chosen list needs at least
            // two points once curPosIndex is set, or this never ends.
            do
            {
                rand = TempSceneController.GetInstance().getRandomRange(0, pointList.Count);
            } while (rand == curPosIndex);
            // The index is stored without noting which list it came from.
            curPosIndex = rand;
            targetPoint = pointList[rand];
            dis = Vector3.Distance(transform.position, pointList[rand].position);
            var time = 0f;
            float TotalTime = 0;
            // Gliding inside the pool takes 0.1 s per unit; jumping out takes 0.05 s per unit.
            if (protectCount > 0)
            {
                TotalTime = dis * 0.1f;
            }
            else
            {
                TotalTime = dis * 0.05f;
            }
            Vector3 fromPos = transform.position;
            var _x = pointList[rand].position.x - fromPos.x;
            var _y = pointList[rand].position.y - fromPos.y;
            // Jumping out plays the jump animation and shows shape 1, or shape 2 once broken, and
            // reveals the part while not broken.
            if (protectCount == 0)
            {
                // The jump scale peak is halved.
                JumpAnimation(TotalTime, 0.5f);
                if(!isBroke){
                    shapeID = 1;
                    setBossShape(shapeID, false);
                }else{
                    shapeID = 2;
                    setBossShape(shapeID, false);
                }
                if(!isBroke){
                    hunterBossPart.gameObject.SetActive(true);
                }
            }
            // The camera call's return value is ignored here; the move starts at once.
            BattleFieldCamera.getInstance().monsterUseSkill(this);
            // Manual per-frame linear move from the start point to the target, with z pinned to 0
            // and depth refreshed.
            while (time < TotalTime)
            {
                float _time = time / TotalTime;
                // time / TotalTime runs from 0 toward 1; the last frame may stop just short of the
                // target.
                transform.position = new Vector3(fromPos.x + _x * _time, fromPos.y + _y * _time, 0);
                updateZ();
                time += Time.deltaTime;
                yield return 0;
            }
            // Protection exhausted: the boss lands outside, stuns itself and ends its turn here.
            if (protectCount == 0)
            {
                // The stun lasts brokenRemain turns, truncated; the return rush removes it.
                AddStatus(this, CoinsStatus.status.Stunned, (int)brokenRemain);
                inSide = false;
                ResetRemainSkillCD();
                UpdateRemainSkillCD();
                // Ends the turn from inside the action.
                EndSelfRound();
                yield break;
            }
            // In-pool strike: markers are released, then a random hero is chosen.
            ReleaseAllAim();
            // Rerolls until it finds a non-null, spawned, living hero, so at least one must exist
            // or this never ends.
            do
            {
                rand = TempSceneController.GetInstance().getRandomRange(0, mBattleScene.heroesList.Count);
            } while (mBattleScene.heroesList[rand] == null
            || mBattleScene.heroesList[rand].spawned == false 
            || mBattleScene.heroesList[rand].isDie());
            // The circle is placed on that hero's current position.
            Transform hero = mBattleScene.heroesList[rand].transform;
            skillRange.position = hero.position;
            showSkillRange(skillRange, true);
            // Targets are every hero inside the circle, not just the chosen one.
            List<BattleObject> targetList = checkObjectInRange_Circle(skillRange, Common.convertHeroToBattleObject(mBattleScene.heroesList));
            
            // Waits for the camera shot on the targets.
            yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, targetList) + 1.0f);
            showSkillRange(skillRange, false);
            attackEffectController.playBossAttackCircleEffect(element, skillRange.position);
            yield return new WaitForSeconds(0.5f);
            // Restores the version-1 damage.
            damage = damageVersion1;
            foreach (BattleObject _hero in targetList)
            {
                damageHero(_hero, damage);
            }
            // The cooldown resets and updates, and the turn ends here too.
            ResetRemainSkillCD();
            UpdateRemainSkillCD();
            EndSelfRound();
            
        }
        // jump out into water.
        else
        {
            // First outside turn: charge, aim the rectangle at a random inside point, show it and
            // restart the cooldown. The rush happens now if the cooldown is already below one,
            // otherwise on the next turn.
            if (!charging_HunterSkill)
            {
                attackEffectController.playChargeEffect(element, new Vector3(0, 0, 0), transform);
                yield return new WaitForSeconds(1.5f);
                // A random inside point becomes the return destination.
                rand = TempSceneController.GetInstance().getRandomRange(0, inSidePoint.Count);
                targetPoint = inSidePoint[rand];
                dis = Vector2.Distance(transform.position, inSidePoint[rand].position);
                // The rectangle's length is the exact distance to the point.
                getSkillRange(skillRange2, dis, true, rangeAngle);
                Vector2 dir = (inSidePoint[rand].position - transform.position).normalized;
                float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
                if (angle > 360)
                {
                    angle -= 360.0f;
                }
                else if (angle < 0)
                {
                    angle += 360.0f;
                }
                skillRange2.rotation = Quaternion.Euler(0, 0, angle);
                charging_HunterSkill = true;
                showSkillRange(skillRange2, charging_HunterSkill);
                ResetRemainSkillCD();
                // Cooldown below one means the return rush happens immediately.
                if ((int)mRemainRound < 1)
                {
                    // Cleared before the rush, so getRushAttackTarget_PoolMaster and skillLock see
                    // it as resolved.
                    charging_HunterSkill = false;
                    yield return new WaitForSeconds(0.5f);
                    // The stun from jumping out is lifted before the boss moves.
                    RemoveStatus(CoinsStatus.status.Stunned);
                    ReleaseAllAim();
                    showSkillRange(skillRange2, charging_HunterSkill);
                    attackEffectController.playBossAttackCircleEffect(element, skillRange2.position);
                    // The flight is not awaited and is passed false, false and 3.
                    StartCoroutine(fly(targetPoint.position, timePerUnit, false, false, 3));
                    // Schedules the version-2 hits along the path.
                    List<BattleObject> rushTarget = getRushAttackTarget_PoolMaster(skillRange2);
                    yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, rushTarget) + 1.0f);
                    // Protection refills, so the next turn starts a new in-pool cycle.
                    protectCount = _protectCount;
                    inSide = true;
                    shapeID = 0;
                    setBossShape(shapeID);
                    // The part is hidden again only while not broken.
                    if(!isBroke){
                        hunterBossPart.gameObject.SetActive(false);
                    }
                }
            }
            else
            {
                // Charged turn: the same return rush along the stored target point.
                charging_HunterSkill = false;
                RemoveStatus(CoinsStatus.status.Stunned);
                ReleaseAllAim();
                showSkillRange(skillRange2, charging_HunterSkill);
                attackEffectController.playBossAttackCircleEffect(element, skillRange2.position);
                StartCoroutine(fly(targetPoint.position, timePerUnit, false, false, 3));
                List<BattleObject> rushTarget = getRushAttackTarget_PoolMaster(skillRange2);
                yield return new WaitForSeconds(BattleFieldCamera.getInstance().monsterUseSkill(this, rushTarget) + 1.0f);
                protectCount = _protectCount;
                inSide = true;
                shapeID = 0;
                setBossShape(shapeID);
                if(!isBroke){
                    hunterBossPart.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Aims the range at targetPoint every call, regardless of charge, and returns heroes in the
    /// rectangle. With action true it switches damage to the version-2 value and schedules hits
    /// through useSkill, which clears the charge flag. targetPoint must already be set by
    /// action_PoolMaster.
    /// </summary>
    public List<BattleObject> getRushAttackTarget_PoolMaster(Transform range, bool action = true)
    {
        BattleFieldCamera.getInstance().addTarget(transform);
        List<BattleObject> heroList = GetHeroInBattleObject();
        List<BattleObject> rushList = new List<BattleObject>();
        // Unlike getRushAttackTarget, the angle is never frozen while charging; targetPoint itself
        // stays fixed.
        Vector2 dir = (targetPoint.position - transform.position).normalized;
        theAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        if (theAngle > 360)
        {
            theAngle -= 360.0f;
        }
        else if (theAngle < 0)
        {
            theAngle += 360.0f;
        }
        range.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
        rushList = CheckObjectInRange_Rectangle(range, heroList, theAngle, rangeAngle);
        // skillLock previews with action false, which leaves damage and charge untouched.
        if (action)
        {
            // Version-2 damage stays in damage until the next in-pool strike restores version 1.
            damage = damageVersion2;
            useSkill(rushList, range);
        }
        return rushList;
    }

    /// <summary>
    /// Builds and plays a legacy animation on the attack animator's actor. X/y scale rises to a
    /// peak held from 40% to 75% of flyTime, then returns to 1, while local z moves from −20 to 0.
    /// Example: flyTime 0.5 with scale 0.5 gives a peak of (0.5 / 0.51 × 0.8 + 1.4) × 0.5 ≈ 1.09.
    /// </summary>
    public void JumpAnimation(float flyTime, float scale = 1)
    {
        // The curve starts from the actor's current x scale and ends at 1.
        float _scale = tempAttackAnimator.actor.transform.localScale.x;
        // Longer flights give a taller peak: 0.8 extra scale per 0.51 s of flight on top of 1.4.
        float _scaleTime = flyTime / 0.51f * 0.8000001f + 1.4f;
        _scaleTime *= scale;
        float _scale1 = 1;
        float _z = 0;
        // The same curve drives x and y, so the sprite scales uniformly in the plane.
        var scaleCurve = new AnimationCurve();
        scaleCurve.AddKey(0, _scale);
        scaleCurve.AddKey(flyTime * 0.4f, _scaleTime);
        scaleCurve.AddKey(flyTime * 0.75f, _scaleTime);
        scaleCurve.AddKey(flyTime, 1f);
        // Local z starts at −20 and settles at 0 when the flight ends.
        var zCurve = new AnimationCurve();
        zCurve.AddKey(0, -20);
        zCurve.AddKey(flyTime, _z);
        var scaleZCurve = new AnimationCurve();
        scaleZCurve.AddKey(0, _scale1);
        scaleZCurve.AddKey(flyTime, _scale1);
        // legacy must be true for Animation.AddClip and Play.
        var curveClip = new AnimationClip();
        curveClip.legacy = true;
        curveClip.SetCurve("", typeof(Transform), "localScale.x", scaleCurve);
        curveClip.SetCurve("", typeof(Transform), "localScale.y", scaleCurve);
        curveClip.SetCurve("", typeof(Transform), "localScale.z", scaleZCurve);
        curveClip.SetCurve("", typeof(Transform), "localPosition.z", zCurve);
        curveClip.name = "ff";
        // The clip is added under the fixed name "ff" on each call.
        tempAttackAnimator.actor.AddClip(curveClip, "ff");
        tempAttackAnimator.actor.Play("ff");
    }

    /// <summary>
    /// Counts one prop hit against the boss's pool protection; it stops at 0, and reaching 0 makes
    /// the next action jump out of the pool.
    /// </summary>
    public void PropsAttack()
    {
        if (protectCount > 0)
        {
            protectCount--;
        }
    }

    /// <summary>
    /// Layout: b1 holds the charge flag; b2 holds isVersion2, inSide, isBroke; fList1 holds
    /// theAngle, curPosIndex, shapeID.
    /// </summary>
    public CommonBossData getSave_PoolMaster(){
        CommonBossData data = new CommonBossData();
        data.b1 = charging_HunterSkill;
        data.b2 = new System.Collections.Generic.List<bool>();
        data.b2.Add(isVersion2);
        data.b2.Add(inSide);
        data.b2.Add(isBroke);
        data.fList1 = new List<float>();
        data.fList1.Add(theAngle);
        data.fList1.Add(curPosIndex);
        data.fList1.Add(shapeID);
        return data;
    }

    /// <summary>
    /// Restores the pool state and shows the return rectangle when charged. protectCount and
    /// targetPoint are not saved, so they keep their current values.
    /// </summary>
    public void loadSave_PoolMaster(CommonBossData data){
        charging_HunterSkill = data.b1;
        isVersion2 = data.b2[0];
        inSide = data.b2[1];
        isBroke = data.b2[2];
        theAngle = data.fList1[0];
        curPosIndex = (int)data.fList1[1];
        shapeID = (int)data.fList1[2];
        skillRange2.rotation = Quaternion.Euler(new Vector3(0, 0, theAngle));
        skillRange2.gameObject.SetActive(charging_HunterSkill);
    }

    #endregion

    #region common_boss poolmaster

    /// <summary>
    /// Cannon hits left before the boss breaks; reset from the data after each break.
    /// </summary>
    public int brokeCount;

    /// <summary>
    /// Set when cannon hits break the boss; PoolMaster, SkillTransform and EndSelfRound branch on
    /// it.
    /// </summary>
    public bool isBroke = false;

    /// <summary>
    /// Found by getIceBlockController a second after the start effect; EndSelfRound and PropsDamage
    /// use it.
    /// </summary>
    private Props_IceBlockController iceBlockController;

    /// <summary>
    /// Protection settings; brokeCount is refilled from them.
    /// </summary>
    private CommonBoss.CommonBoss_SkillData data_Protection;

    /// <summary>
    /// Marks the boss as a protected hunter boss with the immune status, full cannon count and not
    /// broken.
    /// </summary>
    protected void setup_Protection(CommonBoss.CommonBoss_SkillData data)
    {
        data_Protection = data;
        brokeCount = data.brokeCount;
        status = CoinsStatus.status.AttackNoDamage;
        isBroke = false;
        isHunterBoss = true;
    }

    /// <summary>
    /// Waits a second, then takes the last ICE_BLOCK_CONTROLLER prop in the list.
    /// </summary>
    private IEnumerator getIceBlockController()
    {
        yield return new WaitForSeconds(1f);
        // The scan continues past a match, so a later controller replaces an earlier one.
        foreach (var prop in PropsController.getInstance().propsList)
        {
            if (prop.propsType == Stage.PropsType.ICE_BLOCK_CONTROLLER)
            {
                iceBlockController = prop.gameObject.GetComponent<Props_IceBlockController>();
            }
        }
    }
    /// <summary>
    /// Only waits a second; the protection behaviour lives in PropsDamage and EndSelfRound.
    /// </summary>
    protected IEnumerator action_Protection()
    {
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Prop damage. Each cannon hit while the boss is not stunned counts down brokeCount. At zero
    /// the count refills, all statuses are cleared, the boss is stunned and marked broken, and all
    /// ice blocks hide. Other prop damage, and any prop damage while stunned, becomes 1. The
    /// ignoreStatus argument is always passed to the base as false.
    /// </summary>
    public override ObscuredInt PropsDamage(ObscuredFloat attackPoint, DamageText.DamageType damageType = DamageText.DamageType.NORMAL, Nature.Element element = Nature.Element.NO, Props from = null, bool countCombo = true, bool ignoreStatus = false)
    {
        // from must be non-null, since its prop type is read when the boss is not stunned.
        if (!CheckContainStatus(CoinsStatus.status.Stunned) && from.propsType == Stage.PropsType.CANNON)
        {
            brokeCount--;
            // Example: brokeCount 3 breaks the boss on the third cannon hit.
            if (brokeCount == 0)
            {
                // Refilled so the next break needs the full count again.
                brokeCount = data_Protection.brokeCount;
                removeAllStatus();
                AddStatus(this, CoinsStatus.status.Stunned);
                isBroke = true;
                iceBlockController.AllHide();
            }
        }
        else
        {
            // Non-cannon props, and cannon hits while stunned, deal 1.
            attackPoint = 1;
        }
        // Cannon hits on an unstunned boss keep their full attack point.
        return base.PropsDamage(attackPoint, damageType, element, from, countCombo, false);
    }

    /// <summary>
    /// Layout: b1 holds isBroke and fList1 holds brokeCount.
    /// </summary>
    public CommonBossData getSave_Protection()
    {
        CommonBossData saveData = new CommonBossData();
        saveData.b1 = isBroke;
        saveData.fList1 = new System.Collections.Generic.List<float>();
        saveData.fList1.Add(brokeCount);
        return saveData;
    }

    /// <summary>
    /// Restores the broken flag and count, and re-adds the stun when broken; ice blocks are not
    /// restored.
    /// </summary>
    public void loadSave_Protection(CommonBossData saveData)
    {
        isBroke = saveData.b1;
        brokeCount = (int)saveData.fList1[0];
        // Uses the stun's default duration, not the remaining turns at save time.
        if (isBroke)
        {
            AddStatus(this, CoinsStatus.status.Stunned);
        }
    }
    #endregion

    #region  revive monster
    /// <summary>
    /// Group number matched against other monsters' BossReviveMonster lists.
    /// </summary>
    private CommonBoss.CommonBoss_GroupData data_ReviveMonster;

    protected void setup_ReviveMonster(CommonBoss.CommonBoss_GroupData data)
    {
        data_ReviveMonster = data;
    }

    
    /// <summary>
    /// Revives every dead monster, other than the boss, whose BossReviveMonster list contains this
    /// boss's group. Each is placed at the spawn position with the same index in the monster list
    /// for the current wave, and the camera frames it. The effect and waits happen only when at
    /// least one qualifies.
    /// </summary>
    protected IEnumerator action_ReviveMonster()
    {
        bool revive = false;

        List<Monster> reviveList = new List<Monster>();
        List<Monster> monsterList = TempSceneController.GetInstance().monstersList;
        // The scene's monster list is read directly; its order must match the wave's spawn
        // positions.
        for (int i = 0; i < monsterList.Count; i++)
        {
            // The boss is never a candidate, even if its own paramData lists the group.
            if (monsterList[i] != this
                && monsterList[i].isDie()
                && monsterList[i].paramData != null
                && monsterList[i].paramData.ContainsKey("BossReviveMonster")
                && Parser.JsonParse<List<object>>(monsterList[i].paramData["BossReviveMonster"]).Contains(data_ReviveMonster.group)
                )
            {
                reviveList.Add(monsterList[i]);
                revive = true;
            }
        }
        // With nothing to revive the action returns immediately, without waits.
        if (revive)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/MagicCircle/red_moon_show");
            attackEffectController.playEffectByPath("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/Boss/Attack/BossAttackRevive", transform.position, 2);
            yield return new WaitForSeconds(1f);
            for (int i = 0; i < reviveList.Count; i++)
            {
                // The list index picks the spawn slot.
                int x = monsterList.IndexOf(reviveList[i]);
                Vector3 pos = mBattleScene.monsterSpawnPosition[(int)mBattleScene.wave - 1][x];
                // The position is set both before and after Revive, so the monster ends at its
                // spawn point whatever Revive does to its position.
                reviveList[i].setPosition(pos.x, pos.y);
                reviveList[i].Revive();
                reviveList[i].setPosition(pos.x, pos.y);
                BattleFieldCamera.getInstance().addTarget(reviveList[i]);
            }
            yield return new WaitForSeconds(2f);
        }
    }
    #endregion

}
