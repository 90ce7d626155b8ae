/*
 * Sets up and runs one hero's super skill, from aiming through damage, statuses and cleanup. SetUp
 * reads the skill's status list into flags and numbers, fixes the SP cap and builds the range
 * indicator (rotateObject, and sometimes baseObject). Touch input moves or rotates that indicator
 * through UpdateAngle, updatePos and the reportTarget methods, and GetObjectInRange turns it into
 * a target list. A UseSkill variant plays the camera, cut-scene and charge steps, then FireSkill
 * hands the targets to afterFireSkill. From there ApplyEffect and SkillEffectOnBattleObject run in
 * an order set by the flags, and the chain always ends in CompleteSkill, which resets SP and tells
 * the scene controller the skill is done. WriteData and LoadData save and restore SP and aiming
 * state; the flags themselves are rebuilt only by SetUp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

public class SuperSkills : MonoBehaviour
{
    /// <summary>
    /// Reads mMaxSP, which SetUp sets to skillCd * 30 less any passive reductions and LoadData can
    /// overwrite.
    /// </summary>
    public int maxSP { get { return mMaxSP; } }
    public int currentSP { get { return mCurrentSP; } }

    /// <summary>
    /// The skill record looked up in SetUp; null until SetUp has run, and nearly every other member
    /// reads it.
    /// </summary>
    public SuperSkillData superSkillData {
        get { return mSuperSkillData; }
    }

    /// <summary>
    /// Fetched from the singleton on every access rather than cached, so it follows whatever
    /// instance getInstance returns at the time.
    /// </summary>
    private AttackEffectController attackEffectController
    {
        get { return AttackEffectController.getInstance(); }
    }
    
    /// <summary>
    /// Seconds useSkill1 waits after starting the charge effect; shortChargeTime cuts it by 0.5, so
    /// 1.7 becomes 1.2.
    /// </summary>
    protected const float CHARGETIME = 1.7f;
    /// <summary>
    /// Besides its own name, this 0.3 is one of the four random buff strengths picked in
    /// randomAddStatus.
    /// </summary>
    protected const float SKILLEFFECTTIME = 0.3f;
    /// <summary>
    /// Pause after damage in SkillEffectOnBattleObject, skipped when applyEffectFirst is set
    /// because ApplyEffect then runs before the damage step.
    /// </summary>
    protected const float HITTIME = 1f;
    /// <summary>
    /// Pause at the end of ApplyEffect when any effect was applied, unless the skill is SIXFLY or
    /// ends with a pull.
    /// </summary>
    protected const float STATUSTIME = 1.5f;    //調整時間為1.5s
    /// <summary>
    /// The hero that owns this skill; set once in SetUp and used for stats, position, passives and
    /// SP bonuses.
    /// </summary>
    protected Heros mMaster;
    protected TempSceneController tempSceneController;
    /// <summary>
    /// SP cap and current SP; GainSP and setSP clamp current SP to the cap, and ResetSP puts it
    /// back to zero after a cast.
    /// </summary>
    protected int mMaxSP;
    protected int mCurrentSP;
    /// <summary>
    /// Effect resource keys resolved in SetUp: the charge key uses the hero's element and the
    /// attack key uses Nature.Element.NO.
    /// </summary>
    protected string chargeEffectKey; //charge
    protected string skillEffectKey; //killing
    /// <summary>
    /// Same object the superSkillData property returns; the code reads both names for it.
    /// </summary>
    private SuperSkillData mSuperSkillData;     //超級技能的資料

    /// <summary>
    /// Range indicator shown while aiming. SetUp sets it to null for FULLSCREEN, TARGET_ONE and
    /// TARGET_TWO skills, so any method that reads it without a null check belongs to the other
    /// range types.
    /// </summary>
    public Transform rotateObject;

    /// <summary>
    /// Second, middle-sized circle indicator, created only when SIXFLY or SIXFlower is set and
    /// scaled to 3.75 in SetUpRangeDisplay.
    /// </summary>
    public Transform rotateObject2;	//6star heroes

    /// <summary>
    /// Overwritten in SetUpRangeDisplay as a small circle so that a circle range can be computed
    /// from it.
    /// </summary>
    public SuperSkillData circleD;

    /// <summary>
    /// First child of rotateObject; UpdateFan rewrites its mesh UVs, and WriteData and LoadData
    /// save and restore its transform.
    /// </summary>
    private Transform displayObject;

    private Transform displayObject2;	//just for six star 范圍!

    /// <summary>
    /// Built by setupBaseObject for skills that fly or move their range; UseSkill_FlyToPosition
    /// flies to its position, and summon range previews are parented under it.
    /// </summary>
    public Transform baseObject;	//	給可以移動OR輸送角色范圍鎖定技能用的

    /// <summary>
    /// For FAN ranges this is the spread angle in degrees; for RECTANGLE ranges the same value is
    /// used as the rectangle's width, and the hit test compares against half of it.
    /// </summary>
    private float rangeAngle;

    /// <summary>
    /// Full size of the range: circle and fan tests use half of it as the radius, and a
    /// fixed-length rectangle uses all of it as its length. Zero when the range is NO.
    /// </summary>
    private float rangeDistance;

    private float changeAngle;
    /// <summary>
    /// Source UVs for UpdateFan, which rotates them around (0.5, 0.5).
    /// </summary>
    private Vector2[] uv1List;
    private Vector2[] uv2List;
    /// <summary>
    /// Rotation at the end of the last drag; UpdateAngle adds the new drag's swing to it.
    /// </summary>
    private float lastRotate;

    private float setRotate;

    /// <summary>
    /// Finger angle at the start of the current drag; -999 means no drag is in progress, and
    /// UpdateAngle captures the angle on its next call.
    /// </summary>
    private float touchRotate = -999f;

    /// <summary>
    /// Current aim in degrees, kept between 0 and 360 by UpdateAngle; the fan and rectangle tests
    /// read it, and FireSkill sets it to 0 for ranges without direction.
    /// </summary>
    public float newAngle;

    private Transform flyAttackEffect;

    /// <summary>
    /// This flag and most of the flags and numbers below are filled by SetUp from the skill's
    /// status list.
    /// </summary>
    public bool canMove;	//	可否自由移動放置範圍

    public bool isPush;	//	推開敵人

    public bool isPull;	//	吸過來

    /// <summary>
    /// True for a PULL entry, which pulls targets at the start of FireSkill; false for PULL_END,
    /// which pulls at the end of ApplyEffect.
    /// </summary>
    public bool pullInStart;	//	先吸過來

    public bool isExchange;	//	交換位置

    public bool isTeleport;	//	移動至...

    public bool isSummon;	//	召喚

    public bool isComboSkillAttack;	//	連擊技

    public bool isTargetTeam;	//	鎖定隊伍某英雄

    public bool isTargetMonster2;	//	鎖定雙Monster

    public bool isTargetMonster;	//	鎖定Monster

    /// <summary>
    /// Set by any of the four magic-circle status types and passed to GetSuperSkillRange, so it
    /// changes how big the range comes out.
    /// </summary>
    public bool isMagicCircle;	//	魔法陣

    public bool isSuckHp;	//	吸血

    /// <summary>
    /// Fraction of each target's attack point handed to mMaster.suckHp, taken before the target's
    /// own reductions are applied.
    /// </summary>
    public float suckValue;	//	吸血量

    /// <summary>
    /// Chance per target to miss; with 0.3, each target whose random value falls below 0.3 is
    /// dropped from the list and shows a miss effect instead.
    /// </summary>
    public float damageMiss;	//	有X%的機率MISS傷害

    public bool isRandomAttack;	//	隨機目標攻擊

    /// <summary>
    /// Number of picks checkIsRandomAttack makes; it comes from a float param truncated toward
    /// zero, so a param of 2.9 gives 2.
    /// </summary>
    public int randomAttackTime;	//	隨機目標攻擊的次數

    public bool effectOnTarget;	//	目標所在位置撥放特效

    /// <summary>
    /// When set, the rectangle's length follows the finger between minScale and maxScale, and the
    /// rectangle hit test reads the live y scale.
    /// </summary>
    public bool canScaleRange;	//	用戶可拉伸攻擊範圍

    /// <summary>
    /// Bounds for the rectangle's length, used both for the starting length of 8 and for the finger
    /// distance in UpdateAngle.
    /// </summary>
    public float minScale;	//	攻擊範圍最小值

    public float maxScale;	//	攻擊範圍最大值

    /// <summary>
    /// Set by FLY_TO_POSITION; it adds a base object at the rectangle's tip and makes CompleteSkill
    /// wait for every per-target hit.
    /// </summary>
    public bool isFly;

    /// <summary>
    /// Count of per-target hits still pending in a fly skill; UseSkill_FlyToPosition sets it to the
    /// target count and CompleteSkill counts it down.
    /// </summary>
    public int flyAttackingCount;

    /// <summary>
    /// When set, FireSkill hits targets one at a time, waiting attackOneByOneTime between them,
    /// instead of all at once.
    /// </summary>
    public bool attackOneByOne;	//	連續攻擊的技能改為一個一個異時攻擊

    public float attackOneByOneTime;	//	攻擊之間的間隔時間

    /// <summary>
    /// Remaining one-by-one hits; FireSkill sets it to the target count and CompleteSkill finishes
    /// only when it reaches zero.
    /// </summary>
    public int attackOneByOneCount;	//	攻擊KEY

    /// <summary>
    /// Scales damage by distance from the indicator's centre, from circleDamageReduce_max at the
    /// centre down to circleDamageReduce_min at the edge.
    /// </summary>
    public bool isCircleDamageReduce;	//	離圓心越遠，傷害量越少

    /// <summary>
    /// Damage multipliers at the edge (min) and at the centre (max) of the circle, read in
    /// SkillEffectOnBattleObject.
    /// </summary>
    public float circleDamageReduce_min;	//	傷害減免 min值

    public float circleDamageReduce_max;	//	傷害減免 max值

    /// <summary>
    /// When set, FireSkill plays no skill effect or sound and skips its two 0.15 s waits.
    /// </summary>
    private bool noEffect=false;	//	沒有技能圖

    /// <summary>
    /// Set by a HEAL_DAMAGE status. It sends afterFireSkill to ApplyEffect first, and the damage
    /// step then uses its computed value as the attack instead of multiplying by attack.
    /// </summary>
    public bool healDamage;	//	判斷是否以血量回復的方式決定傷害

    /// <summary>
    /// Marking skills also run ApplyEffect before damage, so the mark is in place when damage is
    /// computed.
    /// </summary>
    public bool isMarking;	//	Marking攻擊類型

    /// <summary>
    /// Set by ATKUP_SELF. ApplyEffect runs first (the self buff is added before the hit), and the
    /// attack effect plays after the damage.
    /// </summary>
    public bool applyEffectFirst;	//	BUFF先計算

    /// <summary>
    /// Index of the COMBO_SKILL_ATTACK entry whose param is the number of hits in
    /// USE_COMBO_SKILL_ATTACK.
    /// </summary>
    private int skillComboAttackIndex;	//	連續攻擊參數的KEY值

    /// <summary>
    /// Index of the CLEAR_MARKING_DAMAGE entry whose param multiplies the mark level; it stays 0 if
    /// no such entry exists.
    /// </summary>
    private int clearMarkingDamageIndex;	//	ClearMarking攻擊參數的KEY值

    /// <summary>
    /// Push variant read from the PUSH entry's remain value.
    /// </summary>
    public SuperSkillPushType pushType = SuperSkillPushType.DEFAULT;

    /// <summary>
    /// Working list for the six-star fly skill: monsters near the landing point are gathered here,
    /// handed to superpull, then cleared.
    /// </summary>
    public List<BattleObject> Range = new List<BattleObject>();

    /// <summary>
    /// Radius around the hero for pulling; -1 means pull the targets already hit and take bombs
    /// from the indicator circle instead.
    /// </summary>
    public float pullDistance;	//	吸引技能的吸引範圍

    /// <summary>
    /// Strength passed to mMaster.pull.
    /// </summary>
    public float pullForce;

    /// <summary>
    /// Indices of chosen targets into heroesList or monstersList, depending on the skill.
    /// TARGET_TWO keeps the two most recent choices, and every other range type keeps one.
    /// </summary>
    public List<int> targetTeamId = new List<int>();

    /// <summary>
    /// -1 turns this off; otherwise GetObjectInRange keeps only this many targets, nearest to the
    /// hero first.
    /// </summary>
    private int targetClosely = -1;

    /// <summary>
    /// -1 turns this off; otherwise GetObjectInRange picks this many random targets, and a target
    /// can be picked more than once.
    /// </summary>
    private int targetRandom = -1;

    /// <summary>
    /// Cleared whenever a target is deselected and set again when one is chosen, so it reflects the
    /// last tap.
    /// </summary>
    public bool canFire = true;

    /// <summary>
    /// Chooses the pull animation in pullControl: DEFAULT pulls directly, and RAFFLESIA first draws
    /// flower lines and binds the monsters.
    /// </summary>
    public SuperSkillPullType pullType;	//	不同的吸引方式

    /// <summary>
    /// Collider size class from the CAN_MOVE param; it sets the base object's size in
    /// setupBaseObject, and NO turns off the moving collider.
    /// </summary>
    public SuperSkillMoveRangeColliderSize rangeColliderSize;	//	可移動範圍的偵測範圍大小(S.M.L)

    /// <summary>
    /// Status-list indices of SUMMON and SIX_STAR_MOVEAGAIN entries; their param3 JSON sets up both
    /// the range previews and the spawned summons.
    /// </summary>
    private List<int> summonIndex = new List<int>();

    /// <summary>
    /// Flower lines drawn by a RAFFLESIA pull; the list is reused between casts and FireSkill
    /// releases the lines after the attack effect.
    /// </summary>
    private List<FlowerLine> lineList;

    /// <summary>
    /// Monsters pulled by the last pullControl; FireSkill reads it again to remove the RAFFLESIA
    /// binds.
    /// </summary>
    public List<Monster> pullList;

    /// <summary>
    /// Overflow healing gathered by HEAL_DAMAGE statuses and turned into damage by the HEAL_DAMAGE
    /// damage type; reset to zero at the end of SkillEffectOnBattleObject.
    /// </summary>
    public float healAllValue;

    public List<Monster> SixPulllist = new List<Monster>();	    //	for star6 hero

    /// <summary>
    /// True while the ValueUpBySP passive bonuses are applied; GainSP and ResetSP check it so the
    /// bonuses are added or removed only once.
    /// </summary>
    public bool SPBuff = false;

    /// <summary>
    /// Six-star fly mode: the hero turns into a beast effect, and superpull hits monsters around
    /// the landing point.
    /// </summary>
    public bool SIXFLY;

    /// <summary>
    /// Six-star summon mode that also makes the team move again; SetUp also turns on isSummon for
    /// it.
    /// </summary>
    public bool SIXFlower;

    /// <summary>
    /// Set during a SIXFLY landing and cleared at the end of superpull.
    /// </summary>
    public bool isbject2 = false;

    /// <summary>
    /// These star6 and status6 fields mean different things depending on which six-star status set
    /// them; when several six-star entries are present, the last one in the list wins.
    /// </summary>
    public float star6Dmg1;

    public float star6Dmg2;

    public int status6Round1;

    public int status6Round2;

    public int status6star1;

    public int status6star2;

    public bool isStart;

    public bool SIXPULL;

    public bool pullpull;

    /// <summary>
    /// Set by SIX_STAR_SUPER_CIRCLE; it shortens the charge wait by 0.5 seconds.
    /// </summary>
    public bool shortChargeTime;

    /// <summary>
    /// Must run before anything else, since it assigns mMaster, tempSceneController and
    /// mSuperSkillData that every other method reads. It turns status entries into flags, resolves
    /// the effect keys, builds the range display for directional range types, and sets up SP.
    /// </summary>
    public virtual void SetUp(Heros theMaster, int skillID, int skillLv, int skillCd)
    {
        mMaster = theMaster;
        tempSceneController = TempSceneController.GetInstance();
        // The skill data is looked up by hero, so skillID and skillLv are not used to find it.
        mSuperSkillData = tempSceneController.GetSuperSkillData(mMaster);		//連結到對應的超級技能資料
        // With no status list, all flags keep their defaults and the skill is a plain hit.
        if (mSuperSkillData.statusList != null)
        {
            // Entries are read in list order, so when two entries write the same field (pullType,
            // star6Dmg1, status6Round1), the later one decides its value.
            for (int i = 0; i < mSuperSkillData.statusList.Count; i++)
            {
                switch (mSuperSkillData.statusList[i].statusType)
                {
                    case SuperSkillStatusType.ATKUP_SELF:
                        {
                            // A self attack-up skill applies its buff before dealing damage; see
                            // afterFireSkill and ApplyEffect.
                            applyEffectFirst = true;
                            break;
                        }
                    case SuperSkillStatusType.PUSH:
                        {
                            isPush = true;
                            // The entry's remain integer is cast straight to the push type enum.
                            pushType = (SuperSkillPushType)mSuperSkillData.statusList[i].remain;
                            break;
                        }
                    case SuperSkillStatusType.PULL:
                        {
                            // PULL and PULL_END share their parameters; only pullInStart differs,
                            // and it decides whether pullControl runs in FireSkill or at the end
                            // of ApplyEffect.
                            pullInStart = true;
                            isPull = true;
                            pullDistance = mSuperSkillData.statusList[i].param;
                            pullForce = mSuperSkillData.statusList[i].param2;
                            pullType = (SuperSkillPullType)mSuperSkillData.statusList[i].remain;
                            break;
                        }
                    case SuperSkillStatusType.PULL_END:
                        {
                            pullInStart = false;
                            isPull = true;
                            pullDistance = mSuperSkillData.statusList[i].param;
                            pullForce = mSuperSkillData.statusList[i].param2;
                            pullType = (SuperSkillPullType)mSuperSkillData.statusList[i].remain;
                            break;
                        }
                    case SuperSkillStatusType.EXCHANGE:
                        {
                            isExchange = true;
                            break;
                        }
                    case SuperSkillStatusType.TELEPORT:
                        {
                            isTeleport = true;
                            break;
                        }
                    case SuperSkillStatusType.SUMMON:
                        {
                            // remain holds the summoned character's id here; its image is
                            // preloaded so the spawn in ApplyEffect does not have to load it.
                            SceneResources.GetInstance().PreloadSingleCharacterImage(mSuperSkillData.statusList[i].remain);

                            isSummon = true;
                            // Only the index is stored; SetUpRangeDisplay and ApplyEffect later
                            // parse that entry's param3 JSON.
                            summonIndex.Add(i);
                            break;
                        }
                    case SuperSkillStatusType.CAN_MOVE:
                        {
                            canMove = true;

                            // The float param is truncated to int and then cast to the
                            // collider-size enum, so 2.0 and 2.7 give the same size.
                            rangeColliderSize = (SuperSkillMoveRangeColliderSize)(int)mSuperSkillData.statusList[i].param;
                            break;
                        }
                    case SuperSkillStatusType.COMBO_SKILL_ATTACK:
                        {
                            isComboSkillAttack = true;
                            // The combo hit count is read later through this index instead of
                            // being copied now.
                            skillComboAttackIndex = i;
                            break;
                        }
                    case SuperSkillStatusType.TARGET_TEAM:
                        {
                            isTargetTeam = true;
                            break;
                        }
                    case SuperSkillStatusType.TARGET_MONSTER2:
                        {
                            isTargetMonster2 = true;
                            break;
                        }
                    case SuperSkillStatusType.DAMAGE_DOWN_HEAL_MAGIC_CIRCLE:
                        {
                            // The four magic-circle types only set isMagicCircle here; ApplyEffect
                            // creates the actual circle from the entry.
                            isMagicCircle = true;
                            break;
                        }
                    case SuperSkillStatusType.ATTACK_UP_HEAL_MAGIC_CIRCLE:
                        {
                            isMagicCircle = true;
                            break;
                        }
                    case SuperSkillStatusType.CACTUS_MAGIC_CIRCLE:
                        {
                            isMagicCircle = true;
                            break;
                        }
                    case SuperSkillStatusType.HEAL_MAGIC_CIRCLE:
                        {
                            isMagicCircle = true;
                            break;
                        }
                    case SuperSkillStatusType.SUCK_HP:
                        {
                            isSuckHp = true;
                            // For example, param 0.2 with an attack point of 1000 gives suckHp an
                            // amount of 200.
                            suckValue = mSuperSkillData.statusList[i].param;
                            break;
                        }
                    case SuperSkillStatusType.TARGET_MONSTER:
                        {
                            isTargetMonster = true;
                            break;
                        }
                    case SuperSkillStatusType.DAMAGE_MISS:
                        {
                            // DAMAGE_MISS sets only the chance; there is no separate on/off flag,
                            // and a value of 0 means no misses.
                            damageMiss = mSuperSkillData.statusList[i].param;
                            break;
                        }
                    case SuperSkillStatusType.RANDOM_ATTACK_ONE:
                        {
                            isRandomAttack = true;
                            // Truncated to int, so a param of 3.0 means three random picks.
                            randomAttackTime = (int)mSuperSkillData.statusList[i].param;
                            break;
                        }
                    case SuperSkillStatusType.EFFECT_ON_TARGET:
                        {
                            effectOnTarget = true;
                            break;
                        }
                    case SuperSkillStatusType.CAN_SCALE:
                        {
                            canScaleRange = true;
                            // param is the minimum and param2 the maximum rectangle length.
                            minScale = mSuperSkillData.statusList[i].param;
                            maxScale = mSuperSkillData.statusList[i].param2;
                            break;
                        }
                    case SuperSkillStatusType.FLY_TO_POSITION:
                        {
                            isFly = true;
                            break;
                        }
                    case SuperSkillStatusType.ATTACK_ONE_BY_ONE:
                        {
                            attackOneByOne = true;
                            // param is the delay in seconds between one-by-one hits.
                            attackOneByOneTime = mSuperSkillData.statusList[i].param;
                            break;
                        }
                    case SuperSkillStatusType.CIRCLE_DAMAGE_REDUCE:
                        {
                            isCircleDamageReduce = true;
                            // param is the multiplier at the edge and param2 the multiplier at the
                            // centre.
                            circleDamageReduce_min = mSuperSkillData.statusList[i].param;
                            circleDamageReduce_max = mSuperSkillData.statusList[i].param2;
                            break;
                        }
                    case SuperSkillStatusType.TARGET_CLOSELY:
                        {
                            // remain is the number of nearest targets to keep.
                            targetClosely = mSuperSkillData.statusList[i].remain;
                            break;
                        }
                    case SuperSkillStatusType.TARGET_RANDOM:
                        {
                            // remain is the number of random picks.
                            targetRandom = mSuperSkillData.statusList[i].remain;
                            break;
                        }
                    case SuperSkillStatusType.NO_EFFECT:
                        {
                            // Besides hiding the effect, noEffect removes FireSkill's two 0.15 s
                            // waits.
                            noEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.HEAL_DAMAGE:
                        {
                            healDamage = true;
                            break;
                        }
                    case SuperSkillStatusType.MARKING:
                        {
                            isMarking = true;
                            break;
                        }
                    case SuperSkillStatusType.CLEAR_MARKING_DAMAGE:
                        {
                            // Only the index is stored; the damage type itself chooses the
                            // clear-marking formula in SkillEffectOnBattleObject.
                            clearMarkingDamageIndex = i;
                            break;
                        }
                    case SuperSkillStatusType.SIX_STAR_HERO_FLY_TO_POSITION:
                        {
                            // Field layout for this entry: param2 is the damage multiplier, remain
                            // the status rounds, and param the status type id used by superpull.
                            SIXFLY = true;
                            star6Dmg1 = mSuperSkillData.statusList[i].param2;
                            status6Round1 = mSuperSkillData.statusList[i].remain;
                            status6star1 = (int)mSuperSkillData.statusList[i].param;
                            break;
                        }
                    case SuperSkillStatusType.SIX_STAR_SUPER_CIRCLE:
                        {
                            // For this entry, remain is the rounds, param is written to each
                            // active hero's sixDamageDown, and param2 to sixDamageUp in
                            // ApplyEffect.
                            shortChargeTime = true;
                            status6Round1 = mSuperSkillData.statusList[i].remain;
                            star6Dmg1 = mSuperSkillData.statusList[i].param;
                            star6Dmg2 = mSuperSkillData.statusList[i].param2;
                            break;
                        }
                    case SuperSkillStatusType.SIX_STAR_PULL:
                        {
                            SIXPULL = true;
                            // This entry uses its Star6 parameters, read by superpull2: a damage
                            // multiplier, two round counts and two status ids.
                            star6Dmg1 = mSuperSkillData.statusList[i].Star6param1;//dmg
                            status6Round1 = (int)mSuperSkillData.statusList[i].Star6param2;//Down
                            status6Round2 = mSuperSkillData.statusList[i].Star6param3;//attack
                            status6star1 = mSuperSkillData.statusList[i].Star6param4;//上吉
                            status6star2 = mSuperSkillData.statusList[i].status6star;//上凶
                            break;
                        }
                    case SuperSkillStatusType.SIX_STAR_MOVEAGAIN:
                        {
                            // Counts as a summon as well, so its index joins summonIndex and its
                            // character image is preloaded.
                            SceneResources.GetInstance().PreloadSingleCharacterImage(mSuperSkillData.statusList[i].remain);
                            SIXFlower = true;
                            isSummon = true;
                            summonIndex.Add(i);
                            star6Dmg1 = mSuperSkillData.statusList[i].Star6param1;
                            break;
                        }
                    case SuperSkillStatusType.SIX_STAR_LINK:
                        {
                            // param is the stat share that SIX_STAR_LINK gives to the other heroes
                            // in ApplyEffect.
                            star6Dmg1 = mSuperSkillData.statusList[i].param;
                            break;
                        }
                }
            }
        }

        // The keys are worked out once here; WriteData and LoadData carry them, so a restored
        // skill keeps the same effects.
        chargeEffectKey = attackEffectController.GetSkillResName(
            mSuperSkillData, AttackEffectController.AttackEffectStep.CHARGE, theMaster.element);
        skillEffectKey = attackEffectController.GetSkillResName(
            mSuperSkillData, AttackEffectController.AttackEffectStep.ATTACK, Nature.Element.NO);
        // Skills that hit the whole screen or chosen targets have no indicator, and later code
        // uses the null rotateObject to tell them apart.
        if (superSkillData.rangeType == SuperSkillRangeType.FULLSCREEN ||
            superSkillData.rangeType == SuperSkillRangeType.TARGET_ONE ||
            superSkillData.rangeType == SuperSkillRangeType.TARGET_TWO)
        {
            rotateObject = null;
            rotateObject2 = null;
        }
        else
        {
            // The hero is passed as a Coins, the base type SetUpRangeDisplay works with.
            SetUpRangeDisplay(theMaster, skillID);
        }

        // Base SP cap: a cooldown of 10 gives 300 SP.
        mMaxSP = skillCd * 30;
        mCurrentSP = 0;
        List<PassiveSkills> passiveList = theMaster.passiveList;
        // Each lowCostSpBuff passive cuts the cap by its SPP share of the value already reduced,
        // so the cuts compound: 300 with two 0.1 passives becomes 270 and then 243.
        foreach (PassiveSkills pp in passiveList)
        {
            // The passive's param must be a string-keyed dictionary; any other type fails this
            // cast.
            Dictionary<string, object> skillTable = (Dictionary<string, object>)pp.param;
            if (skillTable.ContainsKey("lowCostSpBuff"))
            {
                Dictionary<string, object> tmp = (Dictionary<string, object>)skillTable["lowCostSpBuff"];
                // A missing SPP key parses as 0, so that passive leaves the cap unchanged.
                float SPP = Parser.JsonParse<float>(tmp.ContainsKey("SPP") ? tmp["SPP"] : 0f);
                // maxSP reads mMaxSP, so this line subtracts a share of the current cap, which is
                // what makes several passives compound.
                mMaxSP -= Mathf.RoundToInt(maxSP * SPP);
            }
        }
    }

    /// <summary>
    /// Builds the aiming visuals for circle, fan and rectangle skills: gets the indicator, sizes
    /// it, and adds a base object and summon previews where the flags call for them. Expects
    /// SetUp's flags to be set already, since it reads SIXFLY, canMove, isFly and isSummon.
    /// </summary>
    public void SetUpRangeDisplay(Coins theMaster, int skillID)
    {
        // The indicator comes from scene resources and is picked by range type and size.
        rotateObject = SceneResources.GetInstance().GetSkillRange(
            superSkillData.rangeType, superSkillData.range);
        // Six-star fly and flower skills also get a fixed middle circle, used as the landing or
        // summon area.
        if (SIXFLY || SIXFlower)
        {
            rotateObject2 = SceneResources.GetInstance().GetSkillRange(SuperSkillRangeType.CIRCLE, SuperSkillRange.MIDDLE);
        }

        // Fan shaders take the spread in degrees: 60 for SMALL, 90 for MIDDLE and 120 for BIG
        // ranges.
        if (superSkillData.rangeType == SuperSkillRangeType.FAN)
        {
            if (superSkillData.range == SuperSkillRange.SMALL)
            {
                rotateObject.GetChild(0).GetComponent<MeshFilter>().
                    GetComponent<Renderer>().material.SetFloat("_Angle", 60);
            }
            else if (superSkillData.range == SuperSkillRange.MIDDLE)
            {
                rotateObject.GetChild(0).GetComponent<MeshFilter>().
                    GetComponent<Renderer>().material.SetFloat("_Angle", 90);
            }
            else if (superSkillData.range == SuperSkillRange.BIG)
            {
                rotateObject.GetChild(0).GetComponent<MeshFilter>().
                    GetComponent<Renderer>().material.SetFloat("_Angle", 120);
            }
        }
        // A NO-size range keeps the indicator object but hides its sprite, so targeting still has
        // a centre point.
        if (superSkillData.range == SuperSkillRange.NO)
        {
            if (rotateObject.GetChild(0).GetComponent<SpriteRenderer>() != null)
            {
                rotateObject.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
            }
        }
        // The indicator follows the hero's displayer, so it moves with the hero until updatePos or
        // a reportTarget call repositions it.
        rotateObject.SetParent(theMaster.displayController.displayer);
        rotateObject.localPosition = new Vector3(0, 0, 0);
        // World z of -1.6 is the depth used every time the indicator is placed (teleport,
        // updatePos, reportTarget).
        rotateObject.position = new Vector3(rotateObject.position.x, rotateObject.position.y, -1.6f);
        // circleD is edited in place here, so any other holder of the same SuperSkillData sees
        // SMALL CIRCLE afterwards.
        circleD.range = SuperSkillRange.SMALL;
        circleD.rangeType = SuperSkillRangeType.CIRCLE;

        // The magic-circle flag is passed along, so circle skills can come out a different size
        // from plain circles with the same range enum.
        rangeDistance = SuperSkillDefine.GetSuperSkillRange(superSkillData, 
            isMagicCircle);
        float circleRange = SuperSkillDefine.GetSuperSkillRange(circleD, false);
        // The indicator is scaled by rangeDistance, and the hit tests then treat rangeDistance / 2
        // as the radius.
        rotateObject.localScale = new Vector3(rangeDistance, rangeDistance, 1);

        if (SIXFLY || SIXFlower)
        {
            rotateObject2.localScale = new Vector3(3.75f, 3.75f, 1);
        }

        // Zeroed after scaling, so a NO-size range only catches objects within coinSize / 4 of the
        // centre.
        if (superSkillData.range == SuperSkillRange.NO)
        {
            rangeDistance = 0f;
        }

        // Hidden until aiming starts; showRangeObject also hides the base object once one exists.
        showRangeObject(false);
        // Saved for UpdateFan and for WriteData and LoadData.
        displayObject = rotateObject.GetChild(0);
        switch (superSkillData.rangeType)
        {
            case SuperSkillRangeType.FAN:
                // Fans only need the spread angle; the hit test reads rangeDistance and newAngle.
                rangeAngle = SuperSkillDefine.GetSuperSkillAngle(superSkillData);
                break;
            // Rectangles use rangeAngle as their width (x) and a length (y). Scalable ones start
            // at 8 clamped to [minScale, maxScale]: min 10 and max 20 give 10, while min 3 and max
            // 6 give 6.
            case SuperSkillRangeType.RECTANGLE:
                float length = 0;
                if (canScaleRange) {
                    length = 8;
                    if (length < minScale) {
                        length = minScale;
                    } else if (length > maxScale) {
                        length = maxScale;
                    }
                } else {
                    length = rangeDistance;
                }
                rangeAngle = SuperSkillDefine.GetSuperSkillAngle(superSkillData);
                // Scaling the indicator itself sets the rectangle's size, and the rectangle hit
                // test reads the y scale back when canScaleRange is set.
                rotateObject.localScale = new Vector3(rangeAngle, length, 1);
                // The edge child is given width / length as its ratio; for example, width 2 and
                // length 8 give 0.25.
                if (rotateObject.GetChild(0).GetChild(1) != null) {    //if with edge, setting the ratio of edge
                    rotateObject.GetChild(0).GetChild(1).GetComponent<Renderer>().material.SetFloat("_ratio", rangeAngle / length);
                }
                // Fly skills put the base object on the indicator's parent instead of the
                // indicator, so the rectangle's scale does not stretch it.
                if (isFly) {
                    setupBaseObject(rotateObject.parent);
                    // The base is placed at the rectangle's tip one frame later by
                    // _setRectFlyBasePosition, and UpdateAngle keeps it there while aiming.
                    StartCoroutine(_setRectFlyBasePosition());
                    baseObject.GetComponent<MoveRange>().enabled = true;
                    baseObject.GetComponent<CircleCollider2D>().enabled = true;
                    // A fixed 0.25 radius for the base object's trigger collider.
                    baseObject.GetComponent<CircleCollider2D>().radius = 0.25f;
                }
                break;
            case SuperSkillRangeType.CIRCLE:
                // Only movable circles with a real collider size get a base object; other circles
                // use the indicator alone.
                if (canMove && rangeColliderSize != SuperSkillMoveRangeColliderSize.NO) {
                    //範圍會跟著移動，也可以偵測到目標是否在範圍內
                    setupBaseObject (rotateObject);
                    // The base is a child of the indicator here, so moving the indicator with
                    // updatePos carries the base along.
                    baseObject.GetComponent<MoveRange>().enabled = true;
                    baseObject.GetComponent<CircleCollider2D>().enabled = true;
                    // The size chosen below only sets this local variable; the collider radius set
                    // after it is the fixed 0.25, and setupBaseObject sizes the sprite on its own.
                    float size = 0f;
                    switch (rangeColliderSize) {
                        case SuperSkillMoveRangeColliderSize.S:
                            size = BattleDefine.GetCoinSizeFactor (BattleDefine.CoinSize.S);
                            break;
                        case SuperSkillMoveRangeColliderSize.M:
                            size = BattleDefine.GetCoinSizeFactor (BattleDefine.CoinSize.M);
                            break;
                        case SuperSkillMoveRangeColliderSize.L:
                            size = BattleDefine.GetCoinSizeFactor (BattleDefine.CoinSize.L);
                            break;
                        default:
                            size = (float)mMaster.coinSize;
                            break;
                    }
                    baseObject.GetComponent<CircleCollider2D>().radius = 0.25f;
                    // The flower's second circle is hung on the base so it moves with the chosen
                    // spot, placed at z -100.
                    if (SIXFlower)
                    {
                        rotateObject2.SetParent(baseObject);
                        rotateObject2.transform.position = new Vector3(baseObject.transform.position.x, baseObject.transform.position.y, -100);
                    }
                }
                break;
            // Built the same way as RECTANGLE, including the clamped starting length, but six-star
            // fly skills also hang the second circle on the base.
            case SuperSkillRangeType.RECTANGLEANDCIRCLE:
                float Length = 0;
                if (canScaleRange) {
                    Length = 8;
                    if (Length < minScale) {
                        Length = minScale;
                    } else if (Length > maxScale) {
                        Length = maxScale;
                    }
                } else {
                    Length = rangeDistance;
                }
                rangeAngle = SuperSkillDefine.GetSuperSkillAngle(superSkillData);
                rotateObject.localScale = new Vector3(rangeAngle, Length, 1);
                if (rotateObject.GetChild(0).GetChild(1) != null) {    //if with edge, setting the ratio of edge
                    rotateObject.GetChild(0).GetChild(1).GetComponent<Renderer>().material.SetFloat("_ratio", rangeAngle / Length);
                }
                if (isFly) {
                    setupBaseObject(rotateObject.parent);
                    StartCoroutine(_setRectFlyBasePosition());
                    baseObject.GetComponent<MoveRange>().enabled = true;
                    baseObject.GetComponent<CircleCollider2D>().enabled = true;
                    baseObject.GetComponent<CircleCollider2D>().radius = 0.25f;

                    if (SIXFLY)
                    {
                        rotateObject2.SetParent(baseObject);
                        rotateObject2.transform.position = new Vector3(baseObject.transform.position.x, baseObject.transform.position.y, -100);
                    }
                }
                break;
        }

        // Each summon entry gets a preview of the summon's attack range under the base object, so
        // the player can see where it will reach.
        if (isSummon) 
        {
            for (int i = 0; i < summonIndex.Count; i++)
            {
                // param3 is JSON with atkType, range1 and range2; all three keys must be present,
                // or the dictionary lookups below throw.
                Dictionary<string, object> range = (Dictionary<string, object>)MiniJSON.Json.Deserialize(superSkillData.statusList[summonIndex[i]].param3);
                int atkType = Parser.JsonParse<int>(range["atkType"]);
                float range1 = Parser.JsonParse<float>(range["range1"]);
                float range2 = Parser.JsonParse<float>(range["range2"]);
                // A fresh Heros instance is passed only as an argument to GetRange; the preview
                // itself is chosen by atkType.
                Transform paTransform = SceneResources.GetInstance().GetRange((Coins.AttackRange)atkType, new Heros());
                // Parented to the base object at its centre, so the preview follows the spot where
                // the summon will appear.
                paTransform.SetParent(baseObject);
                paTransform.localPosition = Vector3.zero;

                // Circular and fan previews are scaled evenly by range1.
                if (atkType == (int)Coins.AttackRange.CIRCULAR)
                {
                    paTransform.localScale = new Vector3(range1, range1, range1);
                }
                else if (atkType == (int)Coins.AttackRange.FAN)
                {
                    paTransform.localScale = new Vector3(range1, range1, range1);
                }
                else if (atkType == (int)Coins.AttackRange.RECTANGLE)
                {	
                    // Rectangle previews size their display from range1 and range2 and then undo
                    // the base object's scale: a base scale of 2 gives a preview scale of 0.5.
                    paTransform.GetChild(0).GetComponent<SetUpRangeDisplay>().SetUp(range1, range2);
                    float scale = 1f / baseObject.localScale.x;
                    paTransform.localScale = new Vector3(scale, scale, 1);
                }
            }
        }
    }

    /// <summary>
    /// Shared opening step for every UseSkill variant: it raises the hero's coin, lets the camera
    /// frame the skill, then plays the cut-scene and the charge effect. Callers wait for it before
    /// moving or hitting anything.
    /// </summary>
    private IEnumerator useSkill1(List<BattleObject> targetInHit)
    {
        SuperSkills superSkill;

        // The layer change is undone by setCoinToTop(false) in CompleteSkill, so the coin stays on
        // top until the skill is finished.
        setCoinToTop(true);
        // For chosen-target skills, heroes from the start of heroesList are added to the camera's
        // target list, as many as the current hero's skill has chosen ids.
        if (isTargetTeam || isTargetMonster2)
        {
            superSkill = tempSceneController.heroesList[(int)tempSceneController.currentHeroID].mSuperSkillControl;
            for (int i = 0; i < superSkill.targetTeamId.Count; i++)
            {
                BattleFieldCamera.getInstance().targetList.Add(tempSceneController.heroesList[i].transform);
            }
        }

        // The camera call returns how long its move takes, and the coroutine waits that long.
        yield return new WaitForSeconds(BattleFieldCamera.getInstance().heroUseSkill(mMaster, targetInHit));

        // Movable skills also keep the indicator in frame.
        if (canMove)
        {
            BattleFieldCamera.getInstance().addTarget(rotateObject.transform);
        }

        // The charge effect is played at the hero's position pushed to z -125.
        Vector3 pos = mMaster.transform.localPosition;
        pos.z = -125f;
        // In hunter mode or with effects turned off, the cut-scene, charge effect and charge wait
        // are all skipped and the skill fires right away.
        if (!tempSceneController.battleUIController.isHunter && attackEffectController.getEnableEffect())
        { 
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_special_skill_animation_screen");
            yield return StartCoroutine(BattleUIController.getInstance().showCutScene(
                ServerConnection.GetInstance().GetSkillById(mSuperSkillData.skillId), (int)mMaster.characterID, mMaster.element));

            // Angle 0 means the charge effect is never rotated to follow the aim.
            PlaySkillEffect(chargeEffectKey, pos, 0);
            if (SIXFLY )
            {
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/SixStar/SixStar_ActiveSkill_753_Start");
            }
            else
            {
                playChargeSound();
            }
            // Six-star circle skills wait 1.2 seconds instead of 1.7.
            float shortTime = 0;
            if (shortChargeTime)
            {
                shortTime = 0.5f;
            }
            yield return new WaitForSeconds(CHARGETIME - shortTime);
        }
    }

    /// <summary>
    /// Starts FireSkill without waiting for it, so each UseSkill coroutine ends as soon as the
    /// attack begins; completion is signalled later by CompleteSkill.
    /// </summary>
    private void useSkill2(List<BattleObject> targetInHit)
    {
        StartCoroutine(FireSkill(targetInHit));
    }

    /// <summary>
    /// Delays one fly target's hit by the time the flying hero takes to pass it, then sends that
    /// single target through the normal hit path.
    /// </summary>
    private IEnumerator useSkill_Fly(BattleObject target, float delay)
    {
        yield return new WaitForSeconds(delay);
        this.afterFireSkill(new List<BattleObject> { target });
    }

    /// <summary>
    /// With random attack on and targets present, builds a new list of randomAttackTime picks,
    /// repeats allowed: targets [A, B] and three picks can give [A, A, B], so A is hit twice. A
    /// count of 0 gives an empty list.
    /// </summary>
    private List<BattleObject> checkIsRandomAttack(List<BattleObject> targetInHit)
    {
        if (isRandomAttack && targetInHit.Count > 0)
        {
            List<BattleObject> newtargetInHit = new List<BattleObject>();
            // The random result is used as a list index, so getRandomRange must return values
            // below targetInHit.Count.
            for (int i = 0; i < randomAttackTime; i++)
            {
                int ran = tempSceneController.getRandomRange(0, targetInHit.Count);
                newtargetInHit.Add(targetInHit[ran]);
            }
            return newtargetInHit;
        }
        else
        {
            // With the flag off, or with no targets to pick from, the same list instance is
            // returned unchanged.
            return targetInHit;
        }
    }

    /// <summary>
    /// Teleports the hero to toPos between the charge and the attack, so the hit is centred on the
    /// new spot.
    /// </summary>
    public virtual IEnumerator UseSkill_TELEPORT(List<BattleObject> targetInHit, Vector3 toPos)
    {
        targetInHit = checkIsRandomAttack(targetInHit);
        yield return StartCoroutine(useSkill1(targetInHit));
        //移動自己到該位置
        yield return StartCoroutine(mMaster.teleport(toPos, false));
        // The indicator is a child of the hero's display, so after the move it is recentred on the
        // hero and set back to z -1.6.
        rotateObject.localPosition = new Vector3(0, 0, 0);
        rotateObject.position = new Vector3(rotateObject.position.x, rotateObject.position.y, -1.6f);
        useSkill2(targetInHit);
    }

    /// <summary>
    /// Swaps positions between the hero and a chosen ally, or between two chosen monsters, after
    /// the charge step and before the attack.
    /// </summary>
    public virtual IEnumerator UseSkill_EXCHANGE(List<BattleObject> targetInHit)
    {
        targetInHit = checkIsRandomAttack(targetInHit);
        // The monster swap needs two chosen indices in targetTeamId; the hero swap reads only the
        // first.
        if ((isTargetMonster2 || isTargetMonster) && superSkillData.rangeType == SuperSkillRangeType.TARGET_TWO)
        {
            Coins exchangeMonster1 = tempSceneController.monstersList[targetTeamId[0]];
            Coins exchangeMonster2 = tempSceneController.monstersList[targetTeamId[1]];
            yield return StartCoroutine(useSkill1(targetInHit));
            // The first teleport is started without waiting and the second is waited on, so both
            // moves run at the same time and the attack begins after the second ends.
            StartCoroutine(exchangeMonster1.teleport(exchangeMonster2.transform.localPosition, false));
            yield return StartCoroutine(exchangeMonster2.teleport(exchangeMonster1.transform.localPosition, false));
        }
        else
        {
            // The ally is looked up by the first chosen index into heroesList.
            Heros exchangeHero = tempSceneController.heroesList[targetTeamId[0]];
            yield return StartCoroutine(useSkill1(targetInHit));
            StartCoroutine(mMaster.teleport(exchangeHero.transform.localPosition, false));
            yield return StartCoroutine(exchangeHero.teleport(mMaster.transform.localPosition, false));
        }

        // Attacks whatever targets were passed in, which GetObjectInRange gathered before the
        // swap.
        useSkill2(targetInHit);
    }

    /// <summary>
    /// Returns the index of the hero's first child whose name starts with Name, or 0 when none
    /// does. Callers read 0 as not found, so these effect children must never sit at index 0.
    /// </summary>
    public int CheckTransformChild(string Name)
    {
        for (int i = 0; i < mMaster.transform.childCount; i++)
        {
            // The length check guards Substring, which would throw on a child name shorter than
            // the prefix.
            if (mMaster.transform.GetChild(i).name.Length >= Name.Length && mMaster.transform.GetChild(i).name.Substring(0, Name.Length) == Name)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Flies the hero to the base object's position and hits each target when the hero passes it.
    /// Six-star skills also play the beast animation and finish with superpull around the landing
    /// point. An empty target list still completes the skill.
    /// </summary>
    public virtual IEnumerator UseSkill_FlyToPosition(List<BattleObject> targetInHit)
    {
        // Random picking happens before the flight, so a target picked twice gets two timed hits.
        targetInHit = checkIsRandomAttack(targetInHit);

        // The attackable marker is hidden before the charge step begins.
        mMaster.displayController.HideCanAttack();
        yield return StartCoroutine(useSkill1(targetInHit));
        // Six-star fly hides the character sprite and shows a beast effect, reusing an existing
        // Beast child or spawning one.
        if (SIXFLY) {
            ((Component)mMaster.HeroObject.FindChild ("character")).gameObject.SetActive(false);

            if (CheckTransformChild("Beast") == 0)
            {
                PlaySkillEffect("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/6starSkill/Beast", mMaster.transform, -1f);
            }
            else {
                mMaster.transform.GetChild (CheckTransformChild ("Beast")).gameObject.SetActive (true);
            }
            int ChildNum = CheckTransformChild ("Beast");
            Transform mon = mMaster.transform.GetChild (ChildNum);
            // The beast is raised one unit above its current position before its change animation
            // plays.
            mon.transform.position = new Vector3 (mon.transform.position.x, mon.transform.position.y+1.0f, mon.transform.position.z);
            Animation monster = mMaster.transform.GetChild (ChildNum).GetComponent<Animation> ();
            monster.Play ("beastchange", PlayMode.StopAll);
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/SixStar/SixStar_ActiveSkill_753_MonsterFall");
        }

        // Fixed 1.1-second pause before the flight starts.
        yield return new WaitForSeconds(1.1F);		//施放"起始"技能需要的時間

        // Hides the beast again if it exists as a child, so only the flight is shown.
        if(CheckTransformChild("Beast") != 0)
        {
            mMaster.transform.GetChild(CheckTransformChild("Beast")).gameObject.SetActive(false);
        }

        // Flight time grows with distance at 0.05 s per unit: 10 units take 0.5 s.
        float timePerUnit = 0.05f;
        // Distance from the landing point back to the hero before it moves.
        float totalDis = Vector2.Distance(baseObject.position, mMaster.transform.position);
        float totalTime = timePerUnit * totalDis;
        flyAttackingCount = targetInHit.Count;

        // flyAttackingCount was set to the target count just above, so CompleteSkill waits for all
        // these delayed hits.
        for (int i = 0; i < flyAttackingCount; i++)
        {
            // A target's hit time comes from how far it is from the landing point as a share of
            // the whole flight: with a 10-unit flight (0.5 s), a target 4 units from the landing
            // point is hit after 0.5 * (1 - 0.4) = 0.3 s.
            float dis = Vector2.Distance(baseObject.position, targetInHit[i].transform.position);
            float dis2 = dis / totalDis;
            if (dis2 < 0) dis2 = 0;
            else if (dis2 > 1) dis2 = 1;
            // The share is clamped to [0, 1] and inverted, so targets near the start are hit first
            // and a target farther away than the whole flight is hit at once.
            dis2 = 1 - dis2;
            float _time = totalTime * dis2;
            StartCoroutine(useSkill_Fly(targetInHit[i], _time));
        }

        // The attack effect is attached to the hero and given the flight time.
        PlaySkillEffect(skillEffectKey, mMaster.transform, totalTime);
        // The flight is started without waiting; the hits are timed by their own delays.
        StartCoroutine(mMaster.fly(baseObject.position, timePerUnit));
        AudioController.Play(superSkillData.sound);

        // isbject2 is set here and cleared when superpull ends.
        if (SIXFLY) {
            isbject2 = true;
        }
        // Waits until the flight has landed, then gathers every attackable monster within 7.5 +
        // coinSize / 4 of the hero and hits it with superpull.
        if (SIXFLY && isbject2) {
            yield return new WaitForSeconds(totalTime);
            List<BattleObject> CIR2 = tempSceneController.getCanAttackMonsterList();
            for(int i = 0 ; i<CIR2.Count ;i++)
            {
                Vector2 Mon = new Vector2(CIR2[i].transform.position.x, CIR2[i].transform.position.y);
                Vector2 Heo = new Vector2(mMaster.transform.position.x, mMaster.transform.position.y);
                float DIS = Vector2.Distance(Mon, Heo);
                // With coinSize 2, the cutoff is 7.5 + 0.5 = 8 units from the hero.
                if (DIS <= 7.5F + ((CIR2[i].coinSize) / 4))
                {
                    Range.Add(CIR2[i]);
                }
            }
            // The condition holds for any count, so superpull also runs with no monsters in range,
            // which still plays its effects and restores the character sprite.
            if (Range.Count >= 0)
            {
                yield return StartCoroutine(superpull(Range));
                Range.Clear();
            }
        }
        // With no targets no delayed hit will call CompleteSkill, so an empty hit is sent instead;
        // flyAttackingCount goes from 0 to -1, which is not above 0, so the skill completes.
        if(targetInHit.Count ==0){
            this.afterFireSkill(new List<BattleObject>());
        }
    }

    /// <summary>
    /// Standard path: optional random picks, then the charge step, then FireSkill.
    /// </summary>
    public virtual IEnumerator UseSkill(List<BattleObject> targetInHit)
    {
        targetInHit = checkIsRandomAttack(targetInHit);
        yield return StartCoroutine(useSkill1(targetInHit));
        useSkill2(targetInHit);
    }

    /// <summary>
    /// Plays the charge sound for the hero's element; elements without a case play no sound.
    /// </summary>
    private void playChargeSound()
    {
        switch (mMaster.element)
        {
            case Nature.Element.WATER:
                {
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_water");
                }
                break;
            case Nature.Element.FIRE:
                {
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_fire_v02");
                }
                break;
            case Nature.Element.WOOD:
                {
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_wood_v02");
                }
                break;
            case Nature.Element.LIGHT:
                {
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_light");
                }
                break;
            case Nature.Element.DARK:
                {
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_dark");
                }
                break;
        }
    }

    /// <summary>
    /// Hits the given monsters with the six-star pull damage and adds two statuses to each.
    /// </summary>
    public IEnumerator superpull2(List<Monster> targetInHit)
    {
        foreach (var Ba in targetInHit)
        {
            // Damage uses the shared defence formula: base = attack * star6Dmg1, then base squared
            // / (2 * defence), capped at base. Attack 1000 and multiplier 2 give a base of 2000;
            // defence 2000 gives 1000, while defence 500 gives 4000, which is capped to 2000.
            float dmg = mMaster.attack * star6Dmg1;
            dmg = (dmg * dmg) / (2 * Ba.defence);

            if (dmg > (mMaster.attack * star6Dmg1))
            {
                dmg = mMaster.attack * star6Dmg1;
            }
            // The elemental adjustment is applied after the cap, so it can raise the damage above
            // the base.
            dmg = Nature.elementEffectDamage(mMaster.element, Ba.element, dmg);
            Ba.Attacked_SuperSkill(mMaster.element, mMaster, dmg, false, Ba.isBlock(), true, false, true);
            Coins CO = (Monster)Ba;
            if (CO != null)
            {
                // The two status ids and round counts stored from the SIX_STAR_PULL entry are
                // added, each with a 0.5 value.
                CO.AddStatus(mMaster, (CoinsStatus.status)status6star1, new SuperSkillStatus( ((SuperSkillStatusType)status6star1), status6Round1, 0.5f, Nature.Element.NO, 0, string.Empty, 0, 0, 0, 0, 0, 0), Nature.Element.NO);
                CO.AddStatus(mMaster, (CoinsStatus.status)status6star2, new SuperSkillStatus(((SuperSkillStatusType)status6star2), status6Round2, 0.5f, Nature.Element.NO, 0, string.Empty, 0, 0, 0, 0, 0, 0), Nature.Element.NO);
            }
        }
        yield return new WaitForSeconds(0.6f);
    }

    /// <summary>
    /// Six-star landing blast: restarts the fire-circle effect, hits every monster in targetInHit
    /// with damage that falls off with distance, then plays the beast-vanishing sequence and shows
    /// the character sprite again.
    /// </summary>
    public IEnumerator superpull(List<BattleObject> targetInHit)
    {
        // An existing fire-circle child is reused; if it is already active it is switched off and
        // on so that it plays again.
        if (CheckTransformChild("skillFireCircle6star") != 0)
        {
            int ChildNum = CheckTransformChild ("skillFireCircle6star");

            if(!mMaster.gameObject.transform.GetChild(ChildNum).gameObject.activeSelf){
                mMaster.gameObject.transform.GetChild (ChildNum).gameObject.SetActive(true);
            }
            else
            {
                mMaster.gameObject.transform.GetChild (ChildNum).gameObject.SetActive(false);
                mMaster.gameObject.transform.GetChild (ChildNum).gameObject.SetActive(true);
            }
        }
        else {
            PlaySkillEffect ("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/6starSkill/SkillFireCircle6star",mMaster.transform, -1f);
        }

        // Every object in the list is hit; the distance only changes the damage, since the caller
        // has already filtered by range.
        foreach (var Ba in targetInHit)
        {
            // Damage multiplier falls linearly from star6Dmg1 at the centre to 1 at the edge: with
            // star6Dmg1 3 and coinSize 2, maxDis is 8, so distance 0 gives 3, distance 4 gives 2
            // and distance 8 gives 1.
            float maxDis = 7.5F + ((Ba.coinSize) / 4);
            Vector2 VBa = new Vector2 (Ba.transform.position.x,Ba.transform.position.y);
            Vector2 VmMaster =new Vector2(mMaster.transform.position.x , mMaster.transform.position.y);
            float dis = Vector2.Distance(VBa,VmMaster);
            float toTo = (((maxDis - dis) / maxDis) * (star6Dmg1 - 1)) + 1;
            float totaldmg = mMaster.attack * toTo;
            // Same defence formula as a normal hit: total squared / (2 * defence), capped at
            // total.
            float dmg = (totaldmg * totaldmg) / (2 * Ba.defence);

            if (dmg > totaldmg)
            {
                dmg = totaldmg;
            }
            dmg = Nature.elementEffectDamage(mMaster.element, Ba.element, dmg);
            bool monsterBlock = false;
            // Only monsters are checked for blocking; other objects are never treated as blocking.
            if(Ba is Monster){
                monsterBlock = (Ba as Coins).isBlock();
            }
            Ba.Attacked_SuperSkill(mMaster.element, mMaster, dmg, false, monsterBlock, true, false, true);
            Coins CO = Ba as Coins;

            if (CO != null)
            {
                // Adds the status id stored from the SIX_STAR_HERO_FLY_TO_POSITION entry for
                // status6Round1 rounds, to every object that is a Coins.
                CO.AddStatus(mMaster, (CoinsStatus.status)status6star1, status6Round1);
            }
        }

        // Timing of the landing: 0.15 s, camera shake and explosion sound, then 1.0 s before the
        // beast returns.
        yield return new WaitForSeconds(0.15f);

        BattleFieldCamera.getInstance().shake(0.2F);

        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/SixStar/SixStar_ActiveSkill_753_MonsterLand_Explosion");
        yield return new WaitForSeconds(0.4F);
        yield return new WaitForSeconds(0.6F);

        // The beast effect is reused or spawned again, placed one unit above the hero, and given
        // its disappear animation.
        if (CheckTransformChild("Beast") == 0)
        {
            PlaySkillEffect ("EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/6starSkill/Beast", mMaster.transform, -1f);
        }
        else {
            mMaster.gameObject.transform.GetChild (CheckTransformChild ("Beast")).gameObject.SetActive (true);
        }
        int BeastNum = CheckTransformChild ("Beast");
        Transform me = mMaster.gameObject.transform.GetChild (BeastNum);
        me.transform.position = new Vector3 (mMaster.transform.position.x, mMaster.transform.position.y+1, mMaster.transform.position.z);		
        Animation meA = me.gameObject.GetComponent<Animation>();
        meA.Play("beastdisappear");
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/SixStar/SixStar_ActiveSkill_753_MonsterDisappear");
        yield return new WaitForSeconds(0.23f);
        // After 0.23 s the beast and fire-circle children are hidden again, ready for the next
        // cast.
        if (CheckTransformChild("Beast") != 0)
        {
            mMaster.transform.GetChild(CheckTransformChild("Beast")).gameObject.SetActive(false);
        }
        if (CheckTransformChild("skillFireCircle6star") != 0)
        {
            mMaster.transform.GetChild(CheckTransformChild("skillFireCircle6star")).gameObject.SetActive(false);
        }
        // Clears the landing flag set in UseSkill_FlyToPosition.
        isbject2 = false;
        // Shows the character sprite again, undoing the hide at the start of
        // UseSkill_FlyToPosition.
        if (!((Component)mMaster.HeroObject.FindChild("character")).gameObject.activeSelf)
        {
            ((Component)mMaster.HeroObject.FindChild("character")).gameObject.SetActive(true);
        }

        yield return 0;
    }

    /// <summary>
    /// Chooses what to pull (hit monsters or everything within pullDistance of the hero), then runs
    /// the pull animation that pullType selects.
    /// </summary>
    private IEnumerator pullControl(List<BattleObject> targetInHit)
    {
        // The list is cleared instead of replaced, so FireSkill's later RemoveBind loop sees only
        // this pull's monsters.
        if (pullList != null)
        {
            pullList.Clear();
        }
        List<Bomb> bombList = tempSceneController.bombList;

        // -1 means pull the monsters already hit, plus any bombs inside the indicator circle.
        if (pullDistance == -1)
        {
            if (pullList == null)
            {
                pullList = new List<Monster>();
            }
            for (int i = 0; i < targetInHit.Count; i++)
            {
                Monster monster = targetInHit[i].GetComponent<Monster>();
                if (monster != null)
                {
                    pullList.Add(monster);
                }
            }

            // This form of the bomb check measures from the indicator with the rangeDistance
            // radius.
            bombList = CheckObjectInRange_Circle(bombList);
        }
        else
        {
            // Otherwise monsters and bombs within pullDistance of the hero are pulled, with no
            // allowance for coin size.
            pullList = CheckObjectInRange_Circle(tempSceneController.monstersList, mMaster.transform.position, pullDistance);
            bombList = CheckObjectInRange_Circle(bombList, mMaster.transform.position, pullDistance);
        }

        switch (pullType)
        {
            // Plain pull lasting 0.25 seconds.
            case SuperSkillPullType.DEFAULT:
                {
                    yield return StartCoroutine(mMaster.pull(0.25f, pullList, bombList, pullForce));
                }
                break;
            case SuperSkillPullType.RAFFLESIA:
                {
                    // RAFFLESIA ties a flower line from the hero to each monster and binds it;
                    // FireSkill releases the lines and unbinds the monsters after the attack
                    // effect.
                    if (lineList != null)
                    {
                        lineList.Clear();
                    }
                    else
                    {
                        lineList = new List<FlowerLine>();
                    }

                    for (int i = 0; i < pullList.Count; i++)
                    {
                        FlowerLine line = FlowerLineControl.GetInstance().RequireLine(mMaster, pullList[i].MonsterObject, 0);
                        lineList.Add(line);
                        pullList[i].AddBind();
                    }

                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Boss Flower Skills/boss_skill_flower_green_connect");
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Boss Flower Skills/boss_skill_flower_pull", 0.25f);

                    // The extra false is passed only on this path, so the RAFFLESIA pull runs
                    // differently from the DEFAULT one.
                    yield return StartCoroutine(mMaster.pull(0.25f, pullList, bombList, pullForce, false));
                }
                break;
        }
    }

    /// <summary>
    /// Runs the attack itself: optional opening pull, attack effect, line release, push, then hands
    /// targets to afterFireSkill either all at once or one at a time.
    /// </summary>
    public virtual IEnumerator FireSkill(List<BattleObject> targetInHit)
    {
        // After an opening pull the targets are recollected: every monster now inside the
        // indicator circle, found by distance alone, replaces the list passed in.
        if(isPull&& pullInStart){
            yield return StartCoroutine(pullControl(targetInHit));
            targetInHit = CheckObjectInRange_Circle(Common.convertMonsterToBattleObject(tempSceneController.monstersList));
        }

        // Skills without a direction reset the aim to 0, so their effect plays unrotated.
        if(superSkillData.rangeType == SuperSkillRangeType.CIRCLE ||
            superSkillData.rangeType == SuperSkillRangeType.FULLSCREEN ||
            superSkillData.rangeType == SuperSkillRangeType.TARGET_ONE ||
            superSkillData.rangeType == SuperSkillRangeType.TARGET_TWO){
            newAngle = 0;
        }

        Vector3 pos;
        // Where the effect plays: at the hero for movable summons, at the indicator for other
        // movable skills, at the first target for effect-on-target skills, and at the hero
        // otherwise.
        if (canMove) {
            if (isSummon) {
                pos = mMaster.transform.localPosition;
            } else {
                pos = rotateObject.position;
            }
        } else if (effectOnTarget) {
            // With no targets, effect-on-target skills fall back to the hero's position.
            if (targetInHit.Count > 0) {
                pos = targetInHit [0].transform.localPosition;
            } else {
                pos = mMaster.transform.localPosition;
            }
        } else {
            pos = mMaster.transform.localPosition;
        }
        // Skills with applyEffectFirst play this effect after damage instead, in
        // SkillEffectOnBattleObject.
        if (!noEffect &&!applyEffectFirst) {
            PlaySkillEffect (skillEffectKey, pos, newAngle);
            AudioController.Play (superSkillData.sound);
            yield return new WaitForSeconds (0.15f);
        }

        // Reads lineList, which pullControl fills only for RAFFLESIA pulls; it is set up only
        // after such a pull has run at least once.
        if (isPull && pullType == SuperSkillPullType.RAFFLESIA)
        {
            //結束蓮花技能
            for (int i = 0; i < lineList.Count; i++)
            {
                FlowerLineControl.GetInstance().ReleaseLine(lineList[i]);
            }
            for (int i = 0; i < pullList.Count; i++)
            {
                pullList[i].RemoveBind();
            }
        }
        
        // Pushes the hit monsters and any bombs inside the indicator circle away from the hero,
        // and waits for the push to end.
        if (isPush) {
            List<Bomb> bombList = tempSceneController.bombList;
            bombList = CheckObjectInRange_Circle (bombList);
            yield return StartCoroutine (mMaster.push (0f, Common.convertBattleObjectToMonster (targetInHit), bombList));
        }

        // Second 0.15 s pause, also skipped when noEffect is set.
        if (!noEffect)
        {
            yield return new WaitForSeconds(0.15f);
        }

        // Each target gets its own effect and its own hit chain; CompleteSkill counts
        // attackOneByOneCount down to zero before it finishes the skill.
        if (attackOneByOne)
        {
            attackOneByOneCount = targetInHit.Count;
            for (int i = 0; i < targetInHit.Count; i++)
            {
                // The per-target effect follows the target's transform with a time value of 3.
                PlaySkillEffect(skillEffectKey, targetInHit[i].transform, 3);
                afterFireSkill(new List<BattleObject> { targetInHit[i] });
                
                yield return new WaitForSeconds(attackOneByOneTime);
            }
        }
        else
        {
            // The whole list is handled in one chain, and CompleteSkill runs once at its end.
            afterFireSkill(targetInHit);
        }
    }

    /// <summary>
    /// Picks which step comes first. Skills with no damage, or with heal-damage, marking or
    /// self-buff-first, start with ApplyEffect, which later calls SkillEffectOnBattleObject where
    /// needed. All others start with damage, which then calls ApplyEffect. Either way ApplyEffect
    /// ends the chain with CompleteSkill.
    /// </summary>
    private void afterFireSkill(List<BattleObject> targetInHit)
    {
        if (superSkillData.damageType == SuperSkillDamageType.NO_DAMAGE||healDamage||isMarking||applyEffectFirst) {
            StartCoroutine(ApplyEffect(targetInHit));
        } else {
            StartCoroutine(SkillEffectOnBattleObject(targetInHit));
        }
    }

    /// <summary>
    /// Goes through the skill's status entries and applies each one: a status on targets, a heal, a
    /// circle, a summon or a stat change. It then runs the delayed damage, end pull or team attack
    /// as the flags require, and ends with CompleteSkill.
    /// </summary>
    public IEnumerator ApplyEffect(List<BattleObject> targetInHit)
    {
        bool haveEffect = false;
        List<Heros> callTeamToNormalAttackList = new List<Heros>();
        List<Summon> callSummonToNormalAttackList = new List<Summon>(); 

        if (mSuperSkillData.statusList != null)
        {
            // Declared outside the loop, so an entry that sets isStatus without choosing a status
            // would reuse the previous entry's choice; RANDOM_ADD_STATUS is the only such entry,
            // and it does not read this value.
            CoinsStatus.status status = CoinsStatus.status.no;
            for (int i = 0; i < mSuperSkillData.statusList.Count; i++)
            {
                bool forSelf = false;
                bool teleportBoth = false;
                bool isStatus = false;
                bool isRandomAddStatus = false;
                // Most statuses carry the skill's element; the element-specific cases below
                // override it for their entry only.
                Nature.Element element = superSkillData.element;

                switch (mSuperSkillData.statusList[i].statusType)
                {
                    case SuperSkillStatusType.POSION:
                        {
                            status = CoinsStatus.status.Posion;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.STUN:
                        {
                            status = CoinsStatus.status.Stunned;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.STOP:
                        {
                            status = CoinsStatus.status.Stopped;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.STOP_LIGHT:
                        {
                            status = CoinsStatus.status.Stopped_Light;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.STOP_DARK:
                        {
                            status = CoinsStatus.status.Stopped_Dark;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.HEALBOTH:
                        {
                            // Heals each target for (target recover + hero recover) * param, and a
                            // param of 0 counts as 1: recovers of 300 and 200 with param 1.5 heal
                            // 750. When the skill has an element, only targets of that element are
                            // healed.
                            foreach (var battleObject in targetInHit)
                            {
                                Coins coin = battleObject.GetComponent<Coins>();

                                float skillValue = mSuperSkillData.statusList[i].param;
                                if (skillValue == 0)
                                {
                                    skillValue = 1;
                                }
                                if (superSkillData.element == Nature.Element.NO)
                                {
                                    coin.ApplyHeal((coin.recover + (float)mMaster.recover) * skillValue);
                                }
                                else
                                {
                                    if (battleObject.element == superSkillData.element) {
                                        coin.ApplyHeal((coin.recover + (float)mMaster.recover) * skillValue); 
                                    }
                                }
                            }

                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.HEAL_DAMAGE:
                        {
                            // Heals every living, active hero of the entry's element (or all of
                            // them when the element is NO), and adds the part of each heal above
                            // max HP to healAllValue for the damage step.
                            foreach (Heros hero in tempSceneController.heroesList)
                            {
                                if (hero != null && hero.surival && hero.gameObject.activeSelf)
                                {
                                    Coins coin = hero.GetComponent<Coins>();
                                    float skillValue = mSuperSkillData.statusList[i].param;

                                    Nature.Element heroElement = mSuperSkillData.statusList[i].element;
                                    if (hero.element == heroElement || heroElement == Nature.Element.NO){

                                        if (skillValue == 0)
                                        {
                                            skillValue = 1;
                                        }

                                        // Overflow is worked out before healing: healing 750 at
                                        // 900 of 1000 HP gives 650 overflow, while a heal that
                                        // does not reach max HP gives a negative value that is
                                        // clamped to 0.
                                        float healHpValue = (coin.recover + (float)mMaster.recover) * skillValue;

                                        //計算回復後，溢出的值
                                        float OverHp = healHpValue + coin.hP - coin.maxHP;
                                        coin.ApplyHeal(healHpValue);
                                        if(OverHp < 0)
                                        {
                                            OverHp = 0;
                                        }
                                        healAllValue += OverHp;
                                    }
                                }
                            }

                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.TELEPORT_HEALBOTH:
                        {
                            // The hero and the first chosen ally both receive (hero recover + ally
                            // recover) * param; param is not replaced when it is 0.
                            float skillValue = mSuperSkillData.statusList[i].param;
                            float healValue = ((float)mMaster.recover + tempSceneController.heroesList[targetTeamId[0]].recover) * skillValue;
                            mMaster.ApplyHeal(healValue);
                            tempSceneController.heroesList[targetTeamId[0]].ApplyHeal(healValue);
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.HEAL:
                        {
                            foreach (var battleObject in targetInHit)
                            {
                                Coins coin = battleObject.GetComponent<Coins>();
                                // Heals a share of each target's max HP: param 0.3 with 5000 max
                                // HP heals 1500.
                                float HpValue = coin.maxHP * mSuperSkillData.statusList[i].param;
                                coin.ApplyHeal(HpValue);
                            }

                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.FIX_HEAL:
                        {
                            foreach (var battleObject in targetInHit)
                            {
                                Coins coin = battleObject.GetComponent<Coins>();
                                // Every target is healed a flat 1000, whatever the entry's params.
                                coin.ApplyHeal(1000);
                            }

                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.MARKING:
                        {
                            status = CoinsStatus.status.Marking;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ATKUP:
                        {
                            status = CoinsStatus.status.AtkUp;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ATKUP_SELF:
                        {
                            forSelf = true;
                            status = CoinsStatus.status.AtkUp;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ATKDOWN:
                        {
                            status = CoinsStatus.status.AtkDown;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.DEFUP:
                        {
                            status = CoinsStatus.status.DefUp;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.DEFUP_SELF:
                        {
                            forSelf = true;
                            status = CoinsStatus.status.DefUp;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.DEFDOWN:
                        {
                            status = CoinsStatus.status.DefDown;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.MOVE_AGAIN:
                        {
                            // Gives every target except the caster another move; each target must
                            // be a hero, since the Heros component is read without a null check.
                            foreach (var battleObject in targetInHit)
                            {
                                Heros hero = battleObject.GetComponent<Heros>();
                                if (hero != mMaster)
                                {
                                    hero.moveAgain = true;
                                }
                            }
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_DAMAGE_DOWN_WATER:
                        {
                            // The ELEMENT_DAMAGE_DOWN and ELEMENT_NO_DAMAGE cases share one status
                            // each and differ only in the element stored with it.
                            status = CoinsStatus.status.ElementDamageDown;
                            element = Nature.Element.WATER;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_DAMAGE_DOWN_FIRE:
                        {
                            status = CoinsStatus.status.ElementDamageDown;
                            element = Nature.Element.FIRE;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_DAMAGE_DOWN_WOOD:
                        {
                            status = CoinsStatus.status.ElementDamageDown;
                            element = Nature.Element.WOOD;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_DAMAGE_DOWN_LIGHT:
                        {
                            status = CoinsStatus.status.ElementDamageDown;
                            element = Nature.Element.LIGHT;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_DAMAGE_DOWN_DARK:
                        {
                            status = CoinsStatus.status.ElementDamageDown;
                            element = Nature.Element.DARK;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_DAMAGE_DOWN_ALL:
                        {
                            status = CoinsStatus.status.ElementDamageDown;
                            element = Nature.Element.AllElement;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_NO_DAMAGE_WATER:
                        {
                            status = CoinsStatus.status.ElementNoDamage;
                            element = Nature.Element.WATER;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_NO_DAMAGE_FIRE:
                        {
                            status = CoinsStatus.status.ElementNoDamage;
                            element = Nature.Element.FIRE;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_NO_DAMAGE_WOOD:
                        {
                            status = CoinsStatus.status.ElementNoDamage;
                            element = Nature.Element.WOOD;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_NO_DAMAGE_LIGHT:
                        {
                            status = CoinsStatus.status.ElementNoDamage;
                            element = Nature.Element.LIGHT;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_NO_DAMAGE_DARK:
                        {
                            status = CoinsStatus.status.ElementNoDamage;
                            element = Nature.Element.DARK;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ELEMENT_NO_DAMAGE_ALL:
                        {
                            // The "all elements" no-damage case is stored with element NO, unlike
                            // the damage-down "all" case, which uses AllElement.
                            status = CoinsStatus.status.ElementNoDamage;
                            element = Nature.Element.NO;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ATTACK_UP_HEAL_MAGIC_CIRCLE:
                        {
                            // Each magic circle is placed at the indicator's position, with the
                            // entry's remain, param, element and param2 plus the hero's team.
                            tempSceneController.magicCircleController.add(true, new FunctionalAreaServerData(0, rotateObject.position, Stage.FunctionalAreaType.ELEMENT_ATTACK_UP_HEAL, 4, mSuperSkillData.statusList[i].remain ,mSuperSkillData.statusList[i].param, 0, 0, 100), mSuperSkillData.statusList[i].element, mMaster.teamID,mSuperSkillData.statusList[i].param2);
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.DAMAGE_DOWN_HEAL_MAGIC_CIRCLE:
                        {
                            tempSceneController.magicCircleController.add(true, new FunctionalAreaServerData(0, rotateObject.position, Stage.FunctionalAreaType.ELEMENT_DAMAGE_DOWN_HEAL, 4, mSuperSkillData.statusList[i].remain, mSuperSkillData.statusList[i].param, 0, 0, 100), mSuperSkillData.statusList[i].element, mMaster.teamID,mSuperSkillData.statusList[i].param2);
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.HEAL_MAGIC_CIRCLE:
                        {
                            tempSceneController.magicCircleController.add(true, new FunctionalAreaServerData(0, rotateObject.position, Stage.FunctionalAreaType.HEALING, 4, mSuperSkillData.statusList[i].remain, mSuperSkillData.statusList[i].param, 0, 0, 100), mSuperSkillData.statusList[i].element, mMaster.teamID,mSuperSkillData.statusList[i].param2);
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.CACTUS_MAGIC_CIRCLE:
                        {
                            tempSceneController.magicCircleController.add(true, new FunctionalAreaServerData(0, rotateObject.position, Stage.FunctionalAreaType.CACTUS, 4, mSuperSkillData.statusList[i].remain, mSuperSkillData.statusList[i].param, 0, 0,100), mSuperSkillData.statusList[i].element, mMaster.teamID,mSuperSkillData.statusList[i].param2);
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.CALL_TEAM_ATTACK:
                        {
                            // Resets the combo and lists every living, spawned hero and every
                            // living summon, resetting their per-round passive buffs; they attack
                            // after the status loop ends.
                            tempSceneController.ResetCombo();
                            List<Heros> heroList = tempSceneController.heroesList;
                            List<Summon> summonList = tempSceneController.summonsList;
                            for ( int x = 0 ; x < heroList.Count ; x++ ){
                                if (heroList[x] != null && !heroList[x].isDie() && heroList[x].spawned)
                                {
                                    heroList[x].resetRoundPassiveBuff();
                                    callTeamToNormalAttackList.Add(heroList[x]);
                                }
                            }
                            for(int x = 0; x < summonList.Count ; x++){
                                if(summonList[x] != null && !summonList[x].isDie()){
                                    summonList[x].resetRoundPassiveBuff();
                                    callSummonToNormalAttackList.Add(summonList[x]);
                                }
                            }
                            break;
                        }
                    case SuperSkillStatusType.FROZON:
                        {
                            status = CoinsStatus.status.Frozen;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.FLOWER_POWDER:
                        {
                            status = CoinsStatus.status.FlowerPowder;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.BUG:
                        {
                            status = CoinsStatus.status.Bug;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.FIRE:
                        {
                            status = CoinsStatus.status.Fire;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.TELEPORT_ATKUP_BOTH:
                        {
                            status = CoinsStatus.status.AtkUp;
                            isStatus = true;
                            haveEffect = true;
                            teleportBoth = true;
                            break;
                        }
                    case SuperSkillStatusType.TELEPORT_DEFUP_BOTH:
                        {
                            status = CoinsStatus.status.DefUp;
                            isStatus = true;
                            haveEffect = true;
                            teleportBoth = true;
                            break;
                        }
                    case SuperSkillStatusType.CRI_UP:
                        {
                            status = CoinsStatus.status.CriUp;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.ATK_TO:
                    case SuperSkillStatusType.DEF_TO:
                    case SuperSkillStatusType.HP_TO:
                    case SuperSkillStatusType.RCV_TO:
                        {
                            // The four _TO cases move part of one of the hero's stats into another
                            // stat chosen by the entry's element. ATK_TO with param 0.2 and attack
                            // 1000 takes 200 from attack; with WATER it adds 200 HP, and with
                            // LIGHT it puts the 200 back into attack.
                            isStatus = false;
                            haveEffect = false;
                            int atk = 0;
                            int def = 0;
                            int rcv = 0;
                            int hp = 0;

                            int v = 0;
                            float param=mSuperSkillData.statusList[i].param;

                            // The amount is truncated to an int, and the source stat is reduced by
                            // it.
                            switch (mSuperSkillData.statusList[i].statusType)
                            {
                                case SuperSkillStatusType.DEF_TO:
                                    {
                                        v = (int)(mMaster.defence*param);                                        
                                        def = -v;
                                        break;
                                    }
                                case SuperSkillStatusType.RCV_TO:
                                    {
                                        v = (int)(mMaster.recover * param);
                                        rcv = -v;
                                        break;
                                    }
                                case SuperSkillStatusType.HP_TO:
                                    {
                                        v = (int)(mMaster.hP * param);
                                        hp = -v;
                                        break;
                                    }
                                case SuperSkillStatusType.ATK_TO:
                                    {
                                        v = (int)(mMaster.attack * param);
                                        atk = -v;
                                        break;
                                    }
                            }

                            // Element sets the destination stat: WATER gives hp, FIRE def, WOOD
                            // rcv and LIGHT atk; any other element adds nothing, so the stat is
                            // simply lost.
                            switch ((int)mSuperSkillData.statusList[i].element)
                            {
                                case (int)Nature.Element.WATER:
                                    {
                                        hp += v;
                                        break;
                                    }
                                case (int)Nature.Element.FIRE:
                                    {
                                        def += v;
                                        break;
                                    }
                                case (int)Nature.Element.WOOD:
                                    {
                                        rcv += v;
                                        break;
                                    }
                                case (int)Nature.Element.LIGHT:
                                    {
                                        atk += v;
                                        break;
                                    }
                            }

                            // Only targets whose element matches the entry, or every target when
                            // the element is NO, are counted. Each counted target installs one
                            // HiddenCoinValue built for the hero (not the target), kept on the
                            // hero's list for remain rounds.
                            foreach (var battleObject in targetInHit)
                            {
                                Coins coin = battleObject.GetComponent<Coins>();
                                if (coin != null)
                                {
                                    if (((int)mSuperSkillData.statusList[i].element != (int)Nature.Element.NO)
                                        && mSuperSkillData.statusList[i].element != coin.element)
                                    {
                                        continue;
                                    }
                                    HiddenCoinValue hcv = new HiddenCoinValue(this.mMaster, mSuperSkillData.statusList[i].remain, atk, def, rcv, hp);

                                    this.mMaster.hiddenCoinValueList.Add(hcv);
                                    hcv.install();
                                }
                            }

                            break;
                        }
                    case SuperSkillStatusType.SUMMON:
                        {                          
                            // Spawns one summon per recorded summon index at the indicator's
                            // position, each set up from that entry's param3, started from zero
                            // scale, and added to the scene's summon list.
                            for (int a = 0; a < summonIndex.Count; a++)
                            {
                                Transform bornHero = Instantiate(BattleResources.instance.summon, rotateObject.position, Quaternion.identity) as Transform;
                                Summon gogo = bornHero.gameObject.GetComponent<Summon>();
                                int myID = (int)mMaster.teamID;
                                gogo.setup(myID, mSuperSkillData.statusList[summonIndex[a]].param3, mMaster);
                                gogo.transform.localScale = new Vector3(0, 0, 0);
                                StartCoroutine(gogo.StartEffect());

                                tempSceneController.summonsList.Add(gogo);
                            }
                            break;
                        }
                    case SuperSkillStatusType.CLEAR_STATUS_HEAL:
                        {
                            float healValue;

                            List<Heros> heroList = tempSceneController.heroesList;
                            foreach (Heros hero in heroList)
                            {
                                if (hero != null)
                                {
                                    // Heal grows with the number of statuses removed: 3 statuses,
                                    // recovers 200 and 300, and param 0.5 give 750. A hero with no
                                    // statuses is healed 0, and the heal comes before the statuses
                                    // are cleared.
                                    healValue = (hero.statusList.Count * ((float)hero.recover + (float)mMaster.recover)) * mSuperSkillData.statusList[i].param;
                                    hero.ApplyHeal(healValue);
                                    hero.removeAllStatus();
                                }
                            }
                            break;
                        }
                    case SuperSkillStatusType.RANDOM_ADD_STATUS:
                        {
                            // param is how many different random statuses each target gets; see
                            // randomAddStatus.
                            isStatus = true;
                            isRandomAddStatus = true;
                            break;
                        }
                    case SuperSkillStatusType.CONFUSION:
                        {
                            status = CoinsStatus.status.Confusion;
                            isStatus = true;
                            haveEffect = true;
                            break;
                        }
                    case SuperSkillStatusType.BLEEDING:
                        {
                            status = CoinsStatus.status.Bleeding;
                            isStatus = true;
                            haveEffect = true;

                            break;
                        }
                    case SuperSkillStatusType.FULLCOUNTER:
                        {
                            // Sets the full-counter flag on the hero; randomAddStatus skips heroes
                            // that have it.
                            mMaster.fullfullcounter = true;

                            break;
                        }
                    case SuperSkillStatusType.SIX_STAR_SUPER_CIRCLE:
                        {
                            // An existing six-star water circle child is shown again instead of a
                            // second circle being added; either way, every active hero receives
                            // the damage-down and damage-up values.
                            if (CheckTransformChild("skillWaterMagicCircle6star") != 0)
                            {
                                mMaster.gameObject.transform.GetChild(CheckTransformChild("skillWaterMagicCircle6star")).gameObject.GetComponent<MagicCircle_SIXSTARSUPERCIRCLE>().showAgain();
                            }
                            else
                            {
                                this.tempSceneController.magicCircleController.add(true, new FunctionalAreaServerData(0, mMaster.transform.position, Stage.FunctionalAreaType.SIXSTARCIRCLE, 15, status6Round1, mSuperSkillData.statusList[i].param, 0, 0, 100), mSuperSkillData.statusList[i].element, mMaster.teamID, mSuperSkillData.statusList[i].param2);
                                this.tempSceneController.magicCircleController.GetSixStarSuperSkillteamID(mMaster);
                            }
                            {
                                List<Heros> herolist = new List<Heros>();
                                herolist = this.tempSceneController.getActiveHeroList();
                                for (int d = 0; d < herolist.Count; d++) {
                                    herolist[d].sixDamageDown = star6Dmg1;
                                    herolist[d].sixDamageUp = star6Dmg2;
                                }
                            }

                            haveEffect = false;
                            break;
                        }
                    case SuperSkillStatusType.SIX_STAR_LINK:
                        {
                            // Links the hero to every other active hero (drawing lines only when
                            // the line control allows it) and adds the hero's attack, defence and
                            // recover times star6Dmg1 to each other hero's real stats. Attack 1000
                            // with 0.1 adds 100, and each cast adds again.
                            List<Heros> herolist = new List<Heros>();

                            herolist = this.tempSceneController.getActiveHeroList();
                            bool enableSetSixLine = CollisionLineControl.GetInstance().enableSetSixLine(mMaster);

                            for (int v = 0; v < herolist.Count; v++)
                            {
                                if (herolist[v] != mMaster && herolist[v] != null)
                                {
                                    if(enableSetSixLine)
                                    {  
                                        CollisionLineControl.GetInstance().requireLineSix(mMaster.transform, herolist[v].transform, herolist.Count);
                                    }
                                    herolist[v].mRealNumAtk += (mMaster.attack * star6Dmg1);
                                    herolist[v].mRealNumDef += (mMaster.defence * star6Dmg1);  //  for other hero
                                    herolist[v].mRealNumRec += (mMaster.recover * star6Dmg1);
                                }
                            }

                            break;
                        }
                    case SuperSkillStatusType.SIX_STAR_MOVEAGAIN:
                        {
                            // Lets every active hero move again, then spawns each recorded summon
                            // with its physics frozen, waits 1 s, and places a six-star prop
                            // circle at the summon.
                            List<Heros> herolist = new List<Heros>();

                            herolist = this.tempSceneController.getActiveHeroList();
                            foreach (Heros HEO in herolist)
                            {
                                HEO.moveAgain = true;
                                HEO.MoveAgain();
                            }
                            haveEffect = true;

                            for (int v = 0; v < summonIndex.Count; v++) {

                                Transform bornHero = Instantiate(BattleResources.instance.summon, rotateObject.position, Quaternion.identity) as Transform;
                                Summon gogo = bornHero.gameObject.GetComponent<Summon>();
                                int myID = (int)mMaster.teamID;
                                gogo.setup(myID, mSuperSkillData.statusList[summonIndex[v]].param3, mMaster);
                                gogo.transform.localScale = new Vector3(0, 0, 0);
                                StartCoroutine(gogo.StartEffect());

                                tempSceneController.summonsList.Add(gogo);
                                // Freezing all rigidbody constraints keeps the summon from being
                                // pushed off its circle.
                                gogo.gameObject.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
                                yield return new WaitForSeconds(1f);
                                // Unlike the other magic circles, this one is centred on the
                                // summon, and the value 3 is passed where other circles pass the
                                // entry's remain.
                                this.tempSceneController.magicCircleController.add(true, new FunctionalAreaServerData(0, gogo.transform.position, Stage.FunctionalAreaType.SIXSTARCIRCLEPROPS, 15, 3, mSuperSkillData.statusList[i].param, 0, 0, 100), mSuperSkillData.statusList[i].element, mMaster.teamID, mSuperSkillData.statusList[i].param2);
                                this.tempSceneController.magicCircleController.GetSixStarSuperSkillteamID(mMaster);
                                mMaster.SIXMOVE = gogo;
                                // The hero keeps the summon and a heal amount of recover *
                                // star6Dmg1; recover 400 with 0.5 gives 200.
                                mMaster.SIXHeal = mMaster.recover * star6Dmg1;
                            }

                            break;
                        }
                }

                // Applies the chosen status: to the hero alone, to the hero and the first chosen
                // ally, or to each target.
                if (isStatus)
                {
                    if (forSelf)
                    {
                        // Each self buff waits 0.5 s, so several self buffs in one skill play one
                        // after another.
                        mMaster.AddStatus(mMaster, status, mSuperSkillData.statusList[i],element);
                        yield return new WaitForSeconds(0.5f);
                    }
                    else if(teleportBoth){
                        // Teleport buffs go to the hero and to the ally at the first chosen index
                        // in heroesList.
                        mMaster.AddStatus(mMaster, status, mSuperSkillData.statusList[i], element);
                        tempSceneController.heroesList[targetTeamId[0]].AddStatus(mMaster, status, mSuperSkillData.statusList[i], element);
                    }
                    else
                    {
                        foreach (var battleObject in targetInHit)
                        {
                            Coins coin = battleObject.GetComponent<Coins>();
                            if (coin != null)
                            {
                                // Heroes with full counter are skipped for random statuses;
                                // monsters and other coins always receive them.
                                if (isRandomAddStatus) {
                                    bool isfullcounter = false;
                                    if(coin is Heros && coin.fullfullcounter){
                                        isfullcounter = true;
                                    }
                                    if(!isfullcounter)
                                    {
                                        randomAddStatus(coin, mSuperSkillData.statusList[i].param);
                                    }
                                } else {
                                    // Element filter: a target is skipped unless the entry's
                                    // element is NO or AllElement or matches the target's. Marking
                                    // statuses ignore the element.
                                    if (superSkillData.statusList[i].element != Nature.Element.NO
                                        && superSkillData.statusList[i].element != coin.element
                                        && status != CoinsStatus.status.Marking
                                        && superSkillData.statusList[i].element != Nature.Element.AllElement)
                                    {
                                        continue;
                                    }
                                    coin.AddStatus(mMaster, status, mSuperSkillData.statusList[i],element);
                                }
                            }
                        }
                    }
                }
            }
        }

        // Skills that ran ApplyEffect first now do their damage; SkillEffectOnBattleObject checks
        // the same flags and does not call ApplyEffect again, so each step runs once.
        if(isMarking || healDamage ||applyEffectFirst){
            yield return StartCoroutine(SkillEffectOnBattleObject(targetInHit));
        }
        // A PULL_END skill pulls here instead of waiting STATUSTIME; the six-star fly also skips
        // the wait.
        if(isPull&&!pullInStart){
            yield return StartCoroutine(pullControl(targetInHit));
        }else if(haveEffect&&!SIXFLY){
            yield return new WaitForSeconds (STATUSTIME);
        }
        
        // The team attack is awaited before completing, so the next turn cannot start during it.
        if( callTeamToNormalAttackList.Count > 0 || callSummonToNormalAttackList.Count > 0 ){
            yield return StartCoroutine(tempSceneController.heroAttackControl(callTeamToNormalAttackList, true, tempSceneController.summonsList, true));
        }
        // Always the last step of a cast; counters in CompleteSkill decide whether it finishes now
        // or waits for more hits.
        CompleteSkill(targetInHit);
    }

    /// <summary>
    /// Gives a coin time different random statuses from a fixed pool of 15. Hunter bosses and their
    /// parts are skipped.
    /// </summary>
    public void randomAddStatus(Coins coin, float time)
    {
        if (coin as CommonBoss && (coin as CommonBoss).isHunterBoss
                || coin as HunterBossPart) {
            return;
        }
        // The code reads time as a count: with 3 it keeps drawing from the pool until it has 3
        // different statuses.
        CoinsStatus.status st = CoinsStatus.status.no;
        List<CoinsStatus.status> cl = new List<CoinsStatus.status>();
        // Counts repeated draws; more than 50 repeats end the method before any status is applied.
        int safeCount = 0;
        // Pool of 15 statuses to draw from; a count above 15 can never be met and always ends
        // through the repeat limit.
        cl.Add(CoinsStatus.status.Posion);
        cl.Add(CoinsStatus.status.Stunned);
        cl.Add(CoinsStatus.status.Stopped);
        cl.Add(CoinsStatus.status.AtkUp);
        cl.Add(CoinsStatus.status.AtkDown);
        cl.Add(CoinsStatus.status.DefUp);
        cl.Add(CoinsStatus.status.DefDown);
        cl.Add(CoinsStatus.status.ElementDamageDown);
        cl.Add(CoinsStatus.status.Frozen);
        cl.Add(CoinsStatus.status.Fire);
        cl.Add(CoinsStatus.status.Confusion);
        cl.Add(CoinsStatus.status.Bleeding);
        cl.Add(CoinsStatus.status.MissAttack);
        cl.Add(CoinsStatus.status.heartControl);
        cl.Add(CoinsStatus.status.HealSuckDown);

        List<CoinsStatus.status> sl = new List<CoinsStatus.status>();

        // A do-while loop, so at least one status is drawn even when time is 0 or less.
        do
        {
            // The random result is used as an index into the pool, so it must stay below the
            // pool's count.
            int n = this.tempSceneController.getRandomRange(0, cl.Count);
            st = cl[n];
            if (!sl.Contains(st))
            {
                sl.Add(st);
            }
            else
            {
                safeCount++;
            }
            if ( safeCount > 50 )
            {
                return;
            }
        } while (sl.Count < time);
        // Statuses are applied in the order they were drawn. Each case removes any status of the
        // same kind first, then installs a hero or monster version depending on the coin's type.
        for (int j = 0; j < sl.Count; j++)
        {
            // Coins that are neither heroes nor monsters get this plain CoinsStatus installed,
            // since neither type-specific branch replaces it.
            CoinsStatus s = new CoinsStatus();
            switch (sl[j])
            {
                case CoinsStatus.status.Posion:
                    {
                        // Poison is built from the caster's attack and lasts 3.
                        coin.RemoveStatus(CoinsStatus.status.Posion);
                        if (coin as Heros)
                        {
                            s = new StatusPoison(coin, mMaster.attack, 3);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusPoison(coin, mMaster.attack, 3);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.Frozen:
                    {
                        coin.RemoveStatus(CoinsStatus.status.Frozen);
                        if (coin as Heros)
                        {
                            s = new StatusFrozen(coin, 1);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusFrozen(coin, 1);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.Stunned:
                    {
                        // A coin that is already stunned ends the whole method here, so statuses
                        // later in the draw order are not applied and the HP bar is not refreshed.
                        if (coin.CheckStatus(CoinsStatus.status.Stunned))
                        {
                            return;
                        }
                        if (coin as Heros)
                        {
                            s = new StatusStun(coin, 1);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusStun(coin, 1);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.Stopped:
                    {
                        // All three stop kinds are removed first, so a random stop replaces a
                        // light or dark stop.
                        coin.RemoveStatus(CoinsStatus.status.Stopped);
                        coin.RemoveStatus(CoinsStatus.status.Stopped_Dark);
                        coin.RemoveStatus(CoinsStatus.status.Stopped_Light);
                        if (coin as Heros)
                        {
                            s = new StatusStopped(coin, 1);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusStopped(coin, 1);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.AtkUp:
                    {
                        // An attack up replaces whichever attack buff or debuff the coin holds,
                        // keeping at most one of the pair.
                        if (coin.CheckStatus(CoinsStatus.status.AtkUp))
                        {
                            coin.RemoveStatus(CoinsStatus.status.AtkUp);
                        }
                        else if (coin.CheckStatus(CoinsStatus.status.AtkDown))
                        {
                            coin.RemoveStatus(CoinsStatus.status.AtkDown);
                        }
                        float value = 0;
                        // The four branches cover results 0 to 3, giving strengths of 0.3, 0.5,
                        // 0.7 or 1 for 1 round.
                        int random = tempSceneController.getRandomRange(0, 4);
                        if(random == 0)
                        {
                            value = SKILLEFFECTTIME;
                        }
                        else if(random == 1)
                        {
                            value = 0.5f;
                        }
                        else if (random == 2)
                        {
                            value = 0.7f;
                        }
                        else if (random == 3)
                        {
                            value = 1;
                        }
                        if (coin as Heros)
                        {
                            s = new StatusAtkUpBuff(coin, value, 1);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusAtkUpBuff(coin, value, 1);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.AtkDown:
                    {
                        if (coin.CheckStatus(CoinsStatus.status.AtkUp))
                        {
                            coin.RemoveStatus(CoinsStatus.status.AtkUp);
                        }
                        else if (coin.CheckStatus(CoinsStatus.status.AtkDown))
                        {
                            coin.RemoveStatus(CoinsStatus.status.AtkDown);
                        }
                        // Attack down uses a fixed 0.5 for 3 rounds, unlike the random strength of
                        // attack up.
                        if (coin as Heros)
                        {
                            s = new StatusAtkDownBuff(coin, 0.5f, 3);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusAtkDownBuff(coin, 0.5f, 3);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.DefUp:
                    {
                        if (coin.CheckStatus(CoinsStatus.status.DefUp))
                        {
                            coin.RemoveStatus(CoinsStatus.status.DefUp);
                        }
                        else if (coin.CheckStatus(CoinsStatus.status.DefDown))
                        {
                            coin.RemoveStatus(CoinsStatus.status.DefDown);
                        }
                        float value = 0;
                        int random = tempSceneController.getRandomRange(0, 4);
                        if (random == 0)
                        {
                            value = SKILLEFFECTTIME;
                        }
                        else if (random == 1)
                        {
                            value = 0.5f;
                        }
                        else if (random == 2)
                        {
                            value = 0.7f;
                        }
                        else if (random == 3)
                        {
                            value = 1;
                        }
                        if (coin as Heros)
                        {
                            s = new StatusDefUpBuff(coin, value, 1);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusDefUpBuff(coin, value, 1);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.DefDown:
                    {
                        if (coin.CheckStatus(CoinsStatus.status.DefUp))
                        {
                            coin.RemoveStatus(CoinsStatus.status.DefUp);
                        }
                        else if (coin.CheckStatus(CoinsStatus.status.DefDown))
                        {
                            coin.RemoveStatus(CoinsStatus.status.DefDown);
                        }
                        if (coin as Heros)
                        {
                            s = new StatusDefDownBuff(coin, 0.5f, 1);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusDefDownBuff(coin, 0.5f, 1);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.ElementDamageDown:
                    {
                        coin.RemoveStatus(CoinsStatus.status.ElementDamageDown);
                        // The random number is cast straight to an element; the range 1 to 5 is
                        // meant to skip the no-element and all-element values.
                        int n = tempSceneController.getRandomRange(1, 6);	//	隨機套用在物屬與 AllElement 以外的屬性
                        if (coin as Heros)
                        {
                            s = new StatusElementDeduction(coin, (Nature.Element)n, 0.5f, 1,false);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusElementDeduction(coin, (Nature.Element)n, 0.5f, 1,false);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.Fire:
                    {
                        coin.RemoveStatus(CoinsStatus.status.Fire);
                        if (coin as Heros)
                        {
                            s = new StatusFire(coin, 3);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusFire(coin, 3);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.Confusion:
                    {
                        coin.RemoveStatus(CoinsStatus.status.Confusion);
                        if (coin as Heros)
                        {
                            s = new StatusConfusion(coin, 3);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusConfusion(coin, 3);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.Bleeding:
                    {
                        coin.RemoveStatus(CoinsStatus.status.Bleeding);
                        if (coin as Heros)
                        {
                            s = new StatusBleeding(coin, 2, 1, 3);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusBleeding(coin, 2, 1, 3);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.MissAttack:
                    {
                        coin.RemoveStatus(CoinsStatus.status.MissAttack);
                        if (coin as Heros)
                        {
                            s = new StatusMissAttack(coin, 0.5f, 3);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusMissAttack(coin, 0.5f, 3);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.heartControl:
                    {
                        coin.RemoveStatus(CoinsStatus.status.heartControl);
                        if (coin as Heros)
                        {
                            s = new StatusheartControl(coin, 3);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusheartControl(coin, 3);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
                case CoinsStatus.status.HealSuckDown:
                    {
                        coin.RemoveStatus(CoinsStatus.status.HealSuckDown);
                        if (coin as Heros)
                        {
                            s = new StatusHealSuckDown(coin, 0.5f, 3);
                        }
                        if (coin as Monster)
                        {
                            s = new MonsterStatusHealSuckDown(coin, 0.5f, 3);
                        }
                        coin.InstallStatus(s);
                        break;
                    }
            }                       
        }
        // Refreshes the status icons once, after all drawn statuses are installed.
        coin.HpBar.UpdateCoinStatus(coin.statusList);
    }

    /// <summary>
    /// Works out and deals super-skill damage to each target, then plays the hit sound and waits.
    /// It calls ApplyEffect only when ApplyEffect has not already run first. Misses are removed
    /// from targetInHit, so the later status step skips them.
    /// </summary>
    public virtual IEnumerator SkillEffectOnBattleObject(List<BattleObject> targetInHit)
    {
        bool isBoss = false;

        // These flags and baseDamage are declared outside the loop, so once one target sets them
        // they stay set for every later target in the same call.
        bool one_hp_Damage = false;
        bool fixDamage = false;
        bool percentDamage = false;

        bool isBaseExtraDamage = false;
        float baseDamage = 0;

        // Walks backwards so that removing a missed target does not shift the targets still to
        // come.
        for (int i = targetInHit.Count-1; i >= 0; i--)
        {
            // Rolls a miss for each target; missed targets skip damage, life steal and statuses.
            if (damageMiss > 0 && tempSceneController.getRandomValue() < damageMiss)
            {
                attackEffectController.playMissEffect(targetInHit[i].transform, 0.2f);
                targetInHit.RemoveAt(i);
                continue;
            }

            float theattackPoint = 0;

            // Fixed damage is dealt exactly as the damage value, with no attack scaling, defence
            // or element.
            if(superSkillData.damageType == SuperSkillDamageType.FIX_DAMAGE) {
                theattackPoint = superSkillData.damage;
                fixDamage = true;
            } else if(superSkillData.damageType == SuperSkillDamageType.LOWER_HP_KILL) {
                // Finishes off targets below a share of their max HP: with 0.2 and 10000 max HP, a
                // target at 1500 takes 1500, while one at 3000 takes 0.
                if(targetInHit[i].hP < targetInHit[i].maxHP * superSkillData.damage){
                    theattackPoint = targetInHit[i].hP;
                }
                fixDamage = true;	
            } else {
                float skillDamage = 1f;
                // Damage falls off with distance from the indicator's centre. rangeDistance 8 and
                // coinSize 2 give an edge of 4.5, so with min 0.5 and max 2 the multiplier is 2 at
                // the centre, 1.25 at 2.25 and 0.5 at the edge.
                if (isCircleDamageReduce)
                {
                    float maxDis = ((rangeDistance/2) + (targetInHit[i].coinSize / 4));
                    float dis = Vector2.Distance(targetInHit[i].transform.position, rotateObject.position);

                    skillDamage = (((maxDis - dis) / maxDis) * (circleDamageReduce_max - circleDamageReduce_min)) + circleDamageReduce_min;
                }
                else
                {
                    // Base multiplier is the skill's damage value; the entries below can change
                    // it, but only for targets that are Coins.
                    skillDamage = superSkillData.damage;

                    if (targetInHit[i] is Coins && mSuperSkillData.statusList != null)
                    {
                        for (int j = 0; j < mSuperSkillData.statusList.Count; j++)
                        {
                            // Uses the entry's param as the multiplier when the target has the
                            // status whose id is stored in remain; a later matching entry
                            // overrides an earlier one.
                            if (mSuperSkillData.statusList[j].statusType == SuperSkillStatusType.STATUS_DAMAGE)	//	STATUS_DAMAGE 的攻擊算法
                            {
                                CoinsStatus.status status = (CoinsStatus.status)mSuperSkillData.statusList[j].remain;
                                if (((Coins)targetInHit[i]).CheckStatus(status))
                                {
                                    skillDamage = mSuperSkillData.statusList[j].param;
                                }
                            }
                            // Adds (mHP - 1) * param for each active hero: multiplier 1 with mHP 3
                            // and 1 and param 500 gives 1001. The result is dealt as fixed damage,
                            // and the heroes then lose that amount of HP after the loop.
                            if (mSuperSkillData.statusList[j].statusType == SuperSkillStatusType.ONE_HP_DAMAGE)		//	扣除玩家的所有LIFE，傷害等於(攻擊 * (扣除LIFE - 1))
                            {
                                foreach(Heros hero in tempSceneController.heroesList)
                                {
                                    if(hero!=null &&hero.gameObject.activeSelf)
                                        skillDamage += (hero.mHP - 1) * mSuperSkillData.statusList[j].param;
                                }
                                one_hp_Damage = true;
                                fixDamage = true;
                            }
                            // Damage grows with the target's status count and then clears its
                            // statuses: attack 1000, base 2, 3 statuses and param 0.2 give 1000 *
                            // 2 * (1 + 0.6) = 3200.
                            if (mSuperSkillData.statusList[j].statusType == SuperSkillStatusType.STATUS_COUNT_DAMAGE)	//	當前狀態 BUFF/DEBUFF 的數量 * 攻擊倍率 = 傷害量
                            {
                                baseDamage = skillDamage;
                                skillDamage = ((Coins)targetInHit[i]).statusList.Count * mSuperSkillData.statusList[j].param;
                                isBaseExtraDamage = true;
                                ((Coins)targetInHit[i]).removeAllStatus();
                            }
                            // Uses the level of the first mark whose element matches the entry,
                            // times param, as the extra part, and updates that mark; with no
                            // matching mark the extra part is 0.
                            if (mSuperSkillData.statusList[j].statusType == SuperSkillStatusType.ATK_BUFF_BY_MARKING)	//	計算 MARKING 狀態的傷害量
                            {
                                baseDamage = skillDamage;
                                float damageValue = 0;
                                foreach (CoinsStatus status in ((Coins)targetInHit[i]).statusList)
                                {
                                    if (status.theStatus == CoinsStatus.status.Marking)
                                    {
                                        if (((MonsterStatusMarking)status).curElement== mSuperSkillData.statusList[j].element){
                                            damageValue = status.level * mSuperSkillData.statusList[j].param;
                                            status.UpdateStatus();
                                            break;
                                        }
                                    }
                                }
                                skillDamage = damageValue;
                                isBaseExtraDamage = true;
                            }
                        }
                    }
                }

                // Heal-damage skills skip heroes, hero NPCs and props heroes cannot attack. Other
                // targets take the stored overflow times the damage value: 650 overflow with 2
                // gives 2000 before defence.
                if (superSkillData.damageType == SuperSkillDamageType.HEAL_DAMAGE)
                {
                    if (targetInHit[i].battleObjectType != BattleObject.BattleObjectType.HERO && targetInHit[i].battleObjectType != BattleObject.BattleObjectType.HERO_NPC)
                    {
                        if (targetInHit[i].battleObjectType == BattleObject.BattleObjectType.PROPS)
                        {
                            Props_HpObject hpObject = targetInHit[i].GetComponent<Props_HpObject>();
                            if (hpObject!=null && !hpObject._HERO_CAN_ATTACK)
                            {
                                continue;
                            }
                        }

                        skillDamage = healAllValue * superSkillData.damage;
                    }
                    else
                    {
                        continue;
                    }
                }
                // Uses the level of the first mark of any element, times the CLEAR_MARKING_DAMAGE
                // param, as an extra part on top of the skill's damage value, and updates that
                // mark.
                if(superSkillData.damageType == SuperSkillDamageType.CLEAR_MARKING_DAMAGE ){
                    List<CoinsStatus> targetStatusList = ((Coins)targetInHit[i]).statusList;
                    for(int j = 0; j < targetStatusList.Count ; j++){
                        if(targetStatusList[j].theStatus==CoinsStatus.status.Marking)
                        {
                            baseDamage = superSkillData.damage;
                            skillDamage = targetStatusList[j].level * superSkillData.statusList[clearMarkingDamageIndex].param;
                            isBaseExtraDamage = true;
                            targetStatusList[j].UpdateStatus();
                            break;
                        }
                    }
                }
                // Percent damage is a share of the target's current HP: 0.1 of 8000 gives 800.
                // With no element it is fixed; otherwise only the element adjusts it.
                if(superSkillData.damageType == SuperSkillDamageType.PERCENT_DAMAGE){
                    if(superSkillData.element == Nature.Element.NO){
                        fixDamage = true;
                    }
                    skillDamage= targetInHit[i].hP * superSkillData.damage;
                    percentDamage = true;
                }

                float atk = 0;

                // With an extra part, the attack is attack * base * (1 + extra); heal and percent
                // damage use their value as the attack directly; everything else is attack *
                // multiplier.
                if(isBaseExtraDamage){
                    atk=mMaster.attack * baseDamage * (1f+skillDamage);
                }
                else if (healDamage || percentDamage)
                {
                    atk = skillDamage;
                }
                else
                {
                    atk = mMaster.attack * skillDamage;
                }

                // The life-cost damage bypasses defence and element.
                if(one_hp_Damage){
                    theattackPoint = skillDamage;
                    fixDamage = true;     //多HP技能傷害改為固定，不需要再額外扣除防禦力
                }
                else
                {
                    float damage = atk;
                    // Defence formula: atk squared / (2 * defence), capped at atk. Attack 2000
                    // against defence 500 gives 4000, capped to 2000; against defence 4000 it
                    // gives 500.
                    if (!fixDamage)
                    {
                        if (!percentDamage)
                        {
                            damage = (atk * atk) / (2 * targetInHit[i].defence);
                            if (damage > atk)
                            {
                                damage = atk;
                            }
                        }
                        // The element adjustment is skipped for fixed damage, but percent damage
                        // with an element still gets it.
                        damage = Nature.elementEffectDamage (superSkillData.element, targetInHit [i].element, damage);
                    }
                    theattackPoint = damage;
                }
            }

            // Combo hits are started without waiting; each repeats the same attack point every 0.2
            // s and never passes fixDamage.
            if (isComboSkillAttack)
            {
                StartCoroutine(USE_COMBO_SKILL_ATTACK(targetInHit[i], theattackPoint));
            }
            else
            {
                // The amount returned by the hit feeds the hunter score.
                int damage = targetInHit[i].Attacked_SuperSkill(superSkillData.element, mMaster, theattackPoint, false, false, true, fixDamage, true);
                tempSceneController.hunterScore_onAttack(mMaster, damage);
            }

            // Life steal uses the computed attack point, not the amount the target actually lost.
            if (isSuckHp)
            {
                mMaster.suckHp(targetInHit[i].GetComponent<Coins>(), theattackPoint * suckValue);
            }

            if (targetInHit[i].GetComponent<Boss>() != null)
            {
                isBoss = true;
            }
        }

        // Pays the life cost: every active, living hero above 1 is hit for mHP - 1, which leaves
        // it at 1.
        if(one_hp_Damage){
            foreach(Heros hero in tempSceneController.heroesList){
                if (hero != null && hero.gameObject.activeSelf && hero.surival)
                {
                    float atkPoint = 0;
                    if((float)hero.mHP > 1){
                        atkPoint = (float)hero.mHP -1f;
                        int damage = hero.Attacked_SuperSkill(superSkillData.element, mMaster, atkPoint, false, false, false, fixDamage, false);
                        tempSceneController.hunterScore_onHurt(hero,damage);
                    }
                }
            }
        }

        // Self-buff-first skills play their attack effect here, after the damage, at the hero's
        // position.
        if(applyEffectFirst){
            PlaySkillEffect(skillEffectKey, mMaster.transform.position, newAngle);
            AudioController.Play(superSkillData.sound);
        }

        // Overflow is used once per cast, so the next heal-damage cast starts again from zero.
        if (healAllValue > 0)	//	用過的溢出回復量歸零，供上面計算使用
        {
            healAllValue = 0;
        }

        if(targetInHit.Count>0 ){
            if(isBoss){
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_special_skill_hit_boss");
            }else{
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_special_skill_hit_enemy");
            }
        }

        // Self-buff-first skills skip the wait, because ApplyEffect waits and then completes right
        // after this call returns.
        if(!applyEffectFirst){
            yield return new WaitForSeconds(HITTIME);		//adjust wait time for music
        }

        // Matches afterFireSkill and ApplyEffect: when none of these flags is set, ApplyEffect has
        // not run yet and is started here.
        if(!healDamage && !isMarking && !applyEffectFirst){
            StartCoroutine(ApplyEffect(targetInHit));
        }
    }

    /// <summary>
    /// Hits one target param times with the same attack point, 0.2 s apart; param 3 gives three
    /// hits. A fractional param counts up to the next whole number, so 2.5 gives three hits.
    /// </summary>
    public IEnumerator USE_COMBO_SKILL_ATTACK(BattleObject targetInHit, float theattackPoint)
    {
        for (int i = 0; i < superSkillData.statusList[skillComboAttackIndex].param; ++i)
        {
            int damage = targetInHit.Attacked_SuperSkill(superSkillData.element, mMaster, theattackPoint, false, false, true, false, false);
            tempSceneController.hunterScore_onAttack(mMaster, damage);
            yield return new WaitForSeconds(0.2f); 
        }
    }

    /// <summary>
    /// Collects candidates by the skill's target side, narrows them by range type, then applies the
    /// element, nearest-N or random-N filters from the status list.
    /// </summary>
    public virtual List<BattleObject> GetObjectInRange()
    {
        List<BattleObject> theObjectList = new List<BattleObject>();
        // ALL collects both heroes and enemies; SELF adds only the hero.
        if (mSuperSkillData.target == SuperSkillTarget.TEAM || mSuperSkillData.target == SuperSkillTarget.ALL)
        {
            foreach (Heros hero in TempSceneController.GetInstance().heroesList)
            {
                if (hero != null && hero.surival && hero.gameObject.activeSelf)
                {
                    // Only non-damaging skills with an element filter allies by element; damaging
                    // team skills take every living ally.
                    if (superSkillData.damageType == SuperSkillDamageType.NO_DAMAGE
                        && superSkillData.element != Nature.Element.NO
                        && hero.element != superSkillData.element)
                    {
                        continue;
                    }
                    theObjectList.Add(hero);
                }
            }
            foreach (HeroNpc npc in TempSceneController.GetInstance().heroNpcList)
            {
                if (npc != null && npc.surival && npc.gameObject.activeSelf)
                {
                    if (superSkillData.damageType == SuperSkillDamageType.NO_DAMAGE
                        && superSkillData.element != Nature.Element.NO
                        && npc.element != superSkillData.element)
                    {
                        continue;
                    }
                    theObjectList.Add(npc);
                }
            }
        }
        // Enemy candidates are living active monsters plus props the scene lets heroes attack.
        if (mSuperSkillData.target == SuperSkillTarget.ENEMY || mSuperSkillData.target == SuperSkillTarget.ALL)
        {
            foreach (Monster monster in TempSceneController.GetInstance().monstersList)
            {
                if (monster != null && monster.surival && monster.gameObject.activeSelf)
                {
                    theObjectList.Add(monster);
                }
            }

            PropsController p = PropsController.getInstance();
            if (p != null)
            {
                for (int i = 0; i < p.heroCanAttackList.Count; i++) {
                    if (p.heroCanAttackList[i] != null && p.heroCanAttackList[i].surival && p.heroCanAttackList[i].gameObject.activeSelf)
                    {
                        theObjectList.Add(p.heroCanAttackList[i]);
                    }
                }
            }
        }

        if (mSuperSkillData.target == SuperSkillTarget.SELF)
        {
            theObjectList.Add(mMaster);
        }

        // Ranges not listed in the switch leave the list empty, and so does a circle whose
        // indicator is hidden.
        List<BattleObject> theTargetList = new List<BattleObject>();
        switch (mSuperSkillData.rangeType)
        {
            case SuperSkillRangeType.CIRCLE:
                {
                    // The circle test measures from the indicator, so moving or hiding it changes
                    // the result.
                    if (rotateObject != null && rotateObject.gameObject.activeSelf)
                    {
                        theTargetList = CheckObjectInRange_Circle(theObjectList);
                    }
                    break;
                }
            case SuperSkillRangeType.FAN:
                {
                    theTargetList = CheckObjectInRange_Fan(newAngle, theObjectList);
                    break;
                }
            case SuperSkillRangeType.FULLSCREEN:
                {
                    theTargetList = CheckObjectInRange_FullScreen(theObjectList);
                    break;
                }
            case SuperSkillRangeType.RECTANGLE:
                {
                    theTargetList = CheckObjectInRange_Rectangle(newAngle, theObjectList);
                    break;
                }
            case SuperSkillRangeType.RECTANGLEANDCIRCLE:
                {
                    theTargetList = CheckObjectInRange_Rectangle(newAngle, theObjectList);
                    break;
                }
            case SuperSkillRangeType.TARGET_ONE:
            case SuperSkillRangeType.TARGET_TWO:
                {
                    // Chosen-target skills ignore the candidate list and take the chosen indices
                    // straight from heroesList or monstersList; when neither flag is set, the
                    // result is empty.
                    if (isTargetTeam)
                    {
                        for (int i = 0; i < targetTeamId.Count; i++)
                        {
                            theTargetList.Add(tempSceneController.heroesList[targetTeamId[i]]);
                        }
                    }
                    else if (isTargetMonster)
                    {
                        for (int i = 0; i < targetTeamId.Count; i++)
                        {
                            theTargetList.Add(tempSceneController.monstersList[targetTeamId[i]]);
                        }
                    }
                    break;
                }
        }

        //當攻擊象性為 TARGET_ELEMENT，攻唯範圍內必須符合屬性
        List<Nature.Element> elementList = new List<Nature.Element>();
        // Every TARGET_ELEMENT entry adds one allowed element, and targets of any other element
        // are removed.
        if (mSuperSkillData.statusList != null)
        {
            for (int i = 0; i < mSuperSkillData.statusList.Count; ++i)
            {
                if (mSuperSkillData.statusList[i].statusType == SuperSkillStatusType.TARGET_ELEMENT)
                {
                    Nature.Element element = (Nature.Element)mSuperSkillData.statusList[i].remain;
                    elementList.Add(element);
                }
            }
        }
        if (elementList.Count > 0)
        {
            for (int i = theTargetList.Count - 1; i >= 0; --i)
            {
                if (!elementList.Contains(theTargetList[i].element))
                {
                    theTargetList.RemoveAt(i);
                }
            }
        }

        //鎖定前N名的目標
        if(theTargetList.Count>0){
            // Nearest-N takes priority over random-N. When N or fewer targets remain, they are
            // returned in list order.
            if (targetClosely != -1)
            {
                if(theTargetList.Count <= targetClosely){
                    return theTargetList;
                }
                // Distances are computed once; each round takes the smallest and removes it from
                // both lists so they stay aligned. Distances [5, 2, 8, 1] with N = 2 give the
                // targets at 1 and 2, nearest first.
                List<float> targetDistanceFromMasterList = new List<float>();
                List<BattleObject> tempList = new List<BattleObject> ();
                for (int i = 0; i < theTargetList.Count; ++i) {
                    targetDistanceFromMasterList.Add(Vector2.Distance(new Vector2(mMaster.transform.position.x,mMaster.transform.position.y), new Vector2(theTargetList[i].transform.position.x,theTargetList[i].transform.position.y)));
                }
                for (int i = 0; i < targetClosely; ++i) {
                    BattleObject closestTarget = null;
                    float dis = 99999;
                    int closestID = -1;

                    for(int j = 0 ; j < targetDistanceFromMasterList.Count ; j++){
                        if(targetDistanceFromMasterList[j] < dis){
                            dis = targetDistanceFromMasterList[j];
                            closestTarget = theTargetList[j];
                            closestID = j;
                        }
                    }
                    targetDistanceFromMasterList.RemoveAt(closestID);
                    theTargetList.RemoveAt(closestID);

                    tempList.Add(closestTarget);
                }
                theTargetList = tempList;
            } else if (targetRandom != -1) {
                List<BattleObject> tempList = new List<BattleObject> ();
                for (int i = 0; i < targetRandom; i ++) {
                    int ran = tempSceneController.getRandomRange(0, theTargetList.Count);
                    tempList.Add(theTargetList[ran]);
                }
                theTargetList = tempList;
            }
        }
        return theTargetList;
    }

    /// <summary>
    /// Pushes along the line from sourcePos to the object with the given force and marks it knocked
    /// back; an object exactly at sourcePos gets a zero direction and no force.
    /// </summary>
    protected void PushEnemy(BattleObject bObj, Vector2 sourcePos, float force)
    {
        Vector2 targetPosition = new Vector2(bObj.transform.position.x, bObj.transform.position.y);
        Vector2 direction = (targetPosition - sourcePos).normalized;
        bObj.GetComponent<Rigidbody2D>().AddForce(direction * force);
        bObj.KnockBacked();
    }

    /// <summary>
    /// Spawns the particle at the camera's x and y with z set to 0, so it plays at the centre of
    /// the view.
    /// </summary>
    protected void PlayChargeSkillEffect(Transform theParticle)
    {
        Vector3 playPosition = BattleFieldCamera.getInstance().transform.position;
        playPosition.z = 0;
        Instantiate(theParticle, playPosition, Quaternion.identity);
    }

    /// <summary>
    /// Attaches the effect to a transform and passes time through to PlayEffect.
    /// </summary>
    public void PlaySkillEffect(string skillName, Transform master ,float time)
    {   // skill全螢幕效果
        attackEffectController.PlayEffect(skillName, time, master);
    }

    /// <summary>
    /// Plays at a fixed point rotated by angle degrees around z, always with 5 as the time value.
    /// </summary>
    protected void PlaySkillEffect(string skillName, Vector3 effectPos, float angle)	//	技能開啟的效果
    {
        Quaternion rotation = Quaternion.Euler(0, 0, angle);
        attackEffectController.PlayEffect(skillName, 5, effectPos, rotation);
    }

    /// <summary>
    /// Moves the hero's coin face to the CoinsUI layer while the skill runs and back to Player
    /// afterwards.
    /// </summary>
    private void setCoinToTop(bool b)
    {
        if (b)
        {
            mMaster.displayController.CoinFaceSprite.gameObject.layer = LayerMask.NameToLayer("CoinsUI");
        }
        else
        {
            mMaster.displayController.CoinFaceSprite.gameObject.layer = LayerMask.NameToLayer("Player");
        }
    }

    /// <summary>
    /// Zeroes SP, then checks each ValueUpBySP passive again and removes its bonus once SP is below
    /// the bar. Finally it refreshes the SP display.
    /// </summary>
    public void ResetSP()	//	技能放完歸零!
    {
        mCurrentSP = 0;
        // Every passive's param must be a string-keyed dictionary for this cast.
        List<PassiveSkills> passiveList = mMaster.passiveList;
        foreach (PassiveSkills pp in passiveList)
        {
            Dictionary<string, object> skillTable = (Dictionary<string, object>)pp.param;
            if (skillTable.ContainsKey("ValueUpBySP"))
            {
                Dictionary<string, object> tmp = (Dictionary<string, object>)skillTable["ValueUpBySP"];
                float SPbar = Parser.JsonParse<float>(tmp.ContainsKey("SPbar") ? tmp["SPbar"] : 0f);
                float hpp = Parser.JsonParse<float>(tmp.ContainsKey("hpp") ? tmp["hpp"] : 0f);
                float atkp = Parser.JsonParse<float>(tmp.ContainsKey("atkp") ? tmp["atkp"] : 0f);
                float defp = Parser.JsonParse<float>(tmp.ContainsKey("defp") ? tmp["defp"] : 0f);
                float rcvp = Parser.JsonParse<float>(tmp.ContainsKey("rcvp") ? tmp["rcvp"] : 0f);

                // Floats are used so the ratio is a fraction; with ints, 150 / 300 would be 0.
                float _currentSP = currentSP;
                float _maxSP = maxSP;
                float curSP = _currentSP / _maxSP;
                // After the reset the ratio is 0, so the bonus stays only when SPbar is 0 or less.
                // A cap of 0 makes the ratio NaN, which fails this test and goes to the removal
                // branch.
                if (curSP >= SPbar)
                {
                    if (!SPBuff)
                    {
                        // Adding HP percent raises current HP by as much as max HP rose, so the
                        // hero's missing HP stays the same.
                        float _curHP = mMaster.maxHP;
                        mMaster.mPassiveBuffHPPercent += hpp;
                        mMaster.mHP += (mMaster.maxHP - _curHP);
                        mMaster.mPassiveBuffAtkPercent += atkp;
                        mMaster.mPassiveBuffDefPercent += defp;
                        mMaster.mPassiveBuffRecPercent += rcvp;
                        mMaster.mSuperSkillControl.SPBuff = true;
                    }
                }
                else
                {
                    // Removing the bonus lowers current HP by as much as max HP fell. SPBuff is
                    // one flag for all passives, so with two ValueUpBySP passives only the first
                    // one's bonus is added or removed.
                    if (SPBuff)
                    {
                        float _curHP = mMaster.maxHP;
                        mMaster.mPassiveBuffHPPercent -= hpp;
                        mMaster.mHP -= (_curHP - mMaster.maxHP);
                        mMaster.mPassiveBuffAtkPercent -= atkp;
                        mMaster.mPassiveBuffDefPercent -= defp;
                        mMaster.mPassiveBuffRecPercent -= rcvp;
                        mMaster.mSuperSkillControl.SPBuff = false;
                    }
                }
            }
        }
        BattleUIController.getInstance().updateSp(mMaster);
    }

    /// <summary>
    /// Finishes a cast once its last pending hit has arrived, wakes the heroes it targeted, resets
    /// SP and the coin layer, then hands control back to the scene controller.
    /// </summary>
    protected void CompleteSkill(List<BattleObject> targetInHit)
    {	//	完成技能後，相關的初始化動作!
        // Each fly hit and each one-by-one hit calls this; with 3 fly targets the first two calls
        // return here and the third finishes the skill.
        if (isFly)
        {
            flyAttackingCount--;
            if (flyAttackingCount > 0) return;
        }

        if (attackOneByOne)
        {
            attackOneByOneCount--;
            if (attackOneByOneCount > 0) return;
        }

        // Living, active heroes among the targets get MoveAgain.
        foreach (BattleObject BO in targetInHit)
        {
            Heros tempH = BO.GetComponent<Heros>();
            if ( tempH != null && tempH.surival && tempH.gameObject.activeSelf)
            {
                tempH.MoveAgain();
            }
        }

        // SP is reset before FinishSkill, so the next turn starts with the cleared SP and any SP
        // bonus removed.
        ResetSP();
        setCoinToTop(false);
        mMaster.spawned = true;
        mMaster.spawned2 = true;
        if (tempSceneController.propsController != null)
        {
            tempSceneController.propsController.afterUseSkill(mMaster, this);
        }
        // The scene controller is told last, after props have reacted to the skill.
        tempSceneController.FinishSkill();
    }

    /// <summary>
    /// Rotates the fan's UV set by +(90 - rangeAngle) degrees for uv and by the opposite angle for
    /// uv2, both around the texture centre; a 60-degree fan gives ±30 degrees.
    /// </summary>
    public void UpdateFan()
    {
        MeshFilter meshFilter = displayObject.GetComponent<MeshFilter>();

        // Stored in radians and flipped before the second pass, so changeAngle ends up negative.
        changeAngle = (90 - rangeAngle) * Mathf.Deg2Rad;

        Vector2[] uv1ChangeList = new Vector2[uv1List.Length];

        // A plain 2D rotation about (0.5, 0.5): shift to the origin, rotate, shift back.
        for (int i = 0; i < uv1ChangeList.Length; ++i)
        {
            uv1ChangeList[i].x = (uv1List[i].x - 0.5f) * Mathf.Cos(changeAngle) - (uv1List[i].y - 0.5f) * Mathf.Sin(changeAngle);
            uv1ChangeList[i].y = (uv1List[i].x - 0.5f) * Mathf.Sin(changeAngle) + (uv1List[i].y - 0.5f) * Mathf.Cos(changeAngle);
            uv1ChangeList[i].x += 0.5f;
            uv1ChangeList[i].y += 0.5f;
        }

        // Both passes rotate the same source uv1List, so the two sets mirror each other.
        changeAngle *= -1;
        Vector2[] uv2ChangeList = new Vector2[uv1List.Length];
        for (int i = 0; i < uv2ChangeList.Length; ++i)
        {
            uv2ChangeList[i].x = (uv1List[i].x - 0.5f) * Mathf.Cos(changeAngle) - (uv1List[i].y - 0.5f) * Mathf.Sin(changeAngle);
            uv2ChangeList[i].y = (uv1List[i].x - 0.5f) * Mathf.Sin(changeAngle) + (uv1List[i].y - 0.5f) * Mathf.Cos(changeAngle);
            uv2ChangeList[i].x += 0.5f;
            uv2ChangeList[i].y += 0.5f;
        }

        // Writing mesh.uv and mesh.uv2 through MeshFilter.mesh changes the filter's own mesh copy.
        meshFilter.mesh.uv = uv1ChangeList;
        meshFilter.mesh.uv2 = uv2ChangeList;
    }

    /// <summary>
    /// Tests each living object against a rectangle that starts at the indicator and points along
    /// currentAngle. Its length runs forward from the indicator and its width is rangeAngle, and
    /// each object's edge allowance is coinSize / 4.
    /// </summary>
    public List<BattleObject> CheckObjectInRange_Rectangle(float currentAngle, List<BattleObject> theObjectList)
    {
        List<BattleObject> theBattleObjectList = new List<BattleObject>();
        //檢測可攻擊的sphere
        foreach (BattleObject BO in theObjectList)
        {
            // Dead objects are skipped; the list is expected to contain no nulls, since surival is
            // read directly.
            if (!BO.surival)
            {
                continue;
            }
            //計算向量
            Transform heroTransform = BO.transform;
            Vector3 targetPosition = new Vector2(heroTransform.position.x, heroTransform.position.y);
            Vector2 rotatePointPosition = new Vector2(rotateObject.position.x, rotateObject.position.y);
            float targetDistance = Vector2.Distance(targetPosition, rotatePointPosition);
            Vector2 heroVectorDiff = new Vector2(targetPosition.x - rotatePointPosition.x,
                                                 targetPosition.y - rotatePointPosition.y).normalized;
            // Angle of the object seen from the indicator, measured from straight up (hence the -
            // 90), wrapped into [0, 360) to match newAngle.
            float theTargetAngle = Mathf.Atan2(heroVectorDiff.y, heroVectorDiff.x) * Mathf.Rad2Deg - 90;

            if (theTargetAngle > 360)
            {
                theTargetAngle -= 360;
            }
            else if (theTargetAngle < 0)
            {
                theTargetAngle += 360;
            }
            // The difference is folded into [0, 180], so aiming at 350 and an object at 10 differ
            // by 20.
            float diffAngle = Mathf.Abs(theTargetAngle - currentAngle);
            if (diffAngle > 180) diffAngle = 360 - diffAngle;
            //計算y
            float xLineDistance = Mathf.Cos(diffAngle * Mathf.Deg2Rad) * targetDistance;
            // Splits the distance into a forward part (cos) and a sideways part (sin) along the
            // aim.
            float yLineDistance = Mathf.Sin(diffAngle * Mathf.Deg2Rad) * targetDistance;

            // A scalable rectangle uses the live y scale set by UpdateAngle; otherwise the length
            // is rangeDistance.
            float length = 0;
            if (canScaleRange) {
                length = rotateObject.localScale.y;
            } else {
                length = rangeDistance;
            }
            // A negative forward part means the object is behind the hero, more than 90 degrees
            // off the aim.
            if(xLineDistance < 0)
            {
                continue;
            }
            // Forward limit: an object 8.4 ahead with coinSize 2 still counts for length 8, since
            // 8 + 0.5 = 8.5.
            if (xLineDistance > length + BO.coinSize/4)
            {
                continue;
            }
            // Sideways limit is half the width plus the allowance: width 2 and coinSize 2 allow
            // 1.5, so an object 4 units away at 30 degrees off the aim (2 to the side) is left
            // out.
            if(yLineDistance > (rangeAngle / 2 + BO.coinSize/4))
            {
                continue;
            }
            theBattleObjectList.Add(BO);
        }
        return theBattleObjectList;
    }

    /// <summary>
    /// Keeps bombs inside the indicator's circle, with the same radius rule as the BattleObject
    /// version.
    /// </summary>
    public List<Bomb> CheckObjectInRange_Circle(List<Bomb> theObjectList)
    {
        List<Bomb> theBattleBombList = new List<Bomb>();
        foreach (Bomb BO in theObjectList)
        {
            if ( BO == null || !BO.surival)
            {
                continue;
            }
            //計算
            Transform heroTransform = BO.transform;
            Vector3 targetPosition = new Vector2(heroTransform.position.x, heroTransform.position.y);
            Vector2 rotatePointPosition = new Vector2(rotateObject.position.x, rotateObject.position.y);
            float targetDistance = Vector2.Distance(targetPosition, rotatePointPosition);
            // Radius is rangeDistance / 2 plus a quarter of the object's size: rangeDistance 6 and
            // coinSize 2 give 3.5.
            if (targetDistance > (rangeDistance / 2 + BO.coinSize / 4))
            {
                continue;
            }
            theBattleBombList.Add(BO);
        }
        return theBattleBombList;
    }

    /// <summary>
    /// Keeps living objects within rangeDistance / 2 + coinSize / 4 of the indicator's centre; null
    /// entries are skipped.
    /// </summary>
    public List<BattleObject> CheckObjectInRange_Circle(List<BattleObject> theObjectList)
    {
        List<BattleObject> theBattleObjectList = new List<BattleObject>();
        foreach (BattleObject BO in theObjectList)
        {
            if ( BO == null || !BO.surival)
            {
                continue;
            }
            //計算
            Transform heroTransform = BO.transform;
            Vector3 targetPosition = new Vector2(heroTransform.position.x, heroTransform.position.y);
            Vector2 rotatePointPosition = new Vector2(rotateObject.position.x, rotateObject.position.y);
            float targetDistance = Vector2.Distance(targetPosition, rotatePointPosition);
            // Uses the indicator's current world position, so after updatePos or a reportTarget
            // call the circle is measured from the moved spot.
            if (targetDistance > (rangeDistance / 2 + BO.coinSize / 4))
            {
                continue;
            }
            theBattleObjectList.Add(BO);
        }
        return theBattleObjectList;
    }

    /// <summary>
    /// Keeps living monsters within _distance of a given centre, with no size allowance;
    /// pullControl uses it with the hero as the centre.
    /// </summary>
    public List<Monster> CheckObjectInRange_Circle(List<Monster> theObjectList, Vector2 centre, float _distance)
    {
        List<Monster> theBattleObjectList = new List<Monster>();
        foreach (Monster BO in theObjectList)
        {
            if ( BO == null || !BO.surival)
            {
                continue;
            }
            //計算
            Transform heroTransform = BO.transform;
            Vector3 targetPosition = new Vector2(heroTransform.position.x, heroTransform.position.y);
            float targetDistance = Vector2.Distance(targetPosition, centre);
            // Objects exactly at _distance are kept, since only strictly farther ones are skipped.
            if (targetDistance > _distance)
            {
                continue;
            }
            theBattleObjectList.Add(BO);
        }
        return theBattleObjectList;
    }

    /// <summary>
    /// Bomb form of the fixed-centre check, with the same rule.
    /// </summary>
    public List<Bomb> CheckObjectInRange_Circle(List<Bomb> theObjectList, Vector2 centre, float _distance)
    {
        List<Bomb> theBattleObjectList = new List<Bomb>();
        foreach (Bomb BO in theObjectList)
        {
            if (BO == null || !BO.surival)
            {
                continue;
            }
            //計算
            Transform heroTransform = BO.transform;
            Vector3 targetPosition = new Vector2(heroTransform.position.x, heroTransform.position.y);
            float targetDistance = Vector2.Distance(targetPosition, centre);
            if (targetDistance > _distance)
            {
                continue;
            }
            theBattleObjectList.Add(BO);
        }
        return theBattleObjectList;
    }

    /// <summary>
    /// Full-screen skills take every non-null living candidate.
    /// </summary>
    public List<BattleObject> CheckObjectInRange_FullScreen(List<BattleObject> theObjectList)
    {
        List<BattleObject> theBattleObjectList = new List<BattleObject>();
        foreach (BattleObject BO in theObjectList)
        {
            if ( BO == null || !BO.surival)
            {
                continue;
            }
            theBattleObjectList.Add(BO);
        }
        return theBattleObjectList;
    }

    /// <summary>
    /// Tests living objects against a fan from the indicator: inside the radius and less than
    /// rangeAngle degrees off currentAngle, or just past that angle but within coinSize / 4 of its
    /// edge line.
    /// </summary>
    public List<BattleObject> CheckObjectInRange_Fan(float currentAngle, List<BattleObject> theObjectList)
    {
        List<BattleObject> theBattleObjectList = new List<BattleObject>();
        foreach (BattleObject BO in theObjectList)
        {
            if (BO == null || !BO.surival)
            {
                continue;
            }
            // 計算向量
            Transform heroTransform = BO.transform;
            Vector3 targetPosition = new Vector2(heroTransform.position.x, heroTransform.position.y);
            Vector2 rotatePointPosition = new Vector2(rotateObject.position.x, rotateObject.position.y);
            float targetDistance = Vector2.Distance(targetPosition, rotatePointPosition);
            Vector2 heroVectorDiff = new Vector2(targetPosition.x - rotatePointPosition.x,
                                                 targetPosition.y - rotatePointPosition.y).normalized;
            // Same angle convention as the rectangle test: measured from up and wrapped into [0,
            // 360).
            float theTargetAngle = Mathf.Atan2(heroVectorDiff.y, heroVectorDiff.x) * Mathf.Rad2Deg - 90;

            if (theTargetAngle > 360)
            {
                theTargetAngle -= 360;
            }
            else if (theTargetAngle < 0)
            {
                theTargetAngle += 360;
            }

            // 判斷 distance 和 angle
            float diffAngle = Mathf.Abs(theTargetAngle - currentAngle);
            // Folded into [0, 180] so the shorter way round is used.
            if (diffAngle > 180) diffAngle = 360 - diffAngle;

            // Same radius as the circle test: rangeDistance / 2 + coinSize / 4.
            if (targetDistance > rangeDistance / 2 + BO.coinSize / 4)
            {
                continue;
            }
            // The difference is compared with the whole rangeAngle value on each side of the aim.
            if (diffAngle < rangeAngle)
            {
                theBattleObjectList.Add(BO);
                continue;
            }

            // 計算 y
            float yLineDistance = Mathf.Sin((diffAngle - rangeAngle) * Mathf.Deg2Rad) * targetDistance;
            // For objects beyond the angle, the distance from the edge line decides: 70 degrees
            // off a 60-degree fan at distance 2 gives about 0.35, under 0.5 for coinSize 2, so the
            // object counts.
            if (yLineDistance < BO.coinSize / 4)
            {
                theBattleObjectList.Add(BO);
            }
        }
        return theBattleObjectList;
    }

    // 滑動角度轉數據
    public void UpdateAngle(Vector2 touchPos)
    {
        // Turns a drag into an aim angle around the hero's screen position and, for scalable
        // rectangles, into a length. The angle at the start of a drag sets the zero point, so the
        // aim turns by as much as the finger turns, counted from the last drag's result.
        Vector2 posOnScreen = BattleFieldCamera.getInstance().battleFieldCamera.WorldToScreenPoint(mMaster.transform.position);
        Vector2 direction = new Vector2(touchPos.x - posOnScreen.x, touchPos.y - posOnScreen.y).normalized;

        // -999 marks a new drag, so the first frame only records the starting angle.
        if(touchRotate == -999){
            touchRotate = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        }
        setRotate = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // The drag's swing is added to the previous aim: last aim 30, drag from 90 to 120 degrees,
        // new aim 60.
        newAngle = setRotate - touchRotate + lastRotate;

        // Wrapped once by 360, which brings anything within one turn of the range back into [0,
        // 360].
        if (newAngle > 360)
        {
            newAngle -= 360;
        }
        else if (newAngle < 0)
        {
            newAngle += 360;
        }

        rotateObject.rotation = Quaternion.Euler(new Vector3(0f, 0f, newAngle));

        // The finger's world distance from the hero becomes the rectangle's length, clamped to
        // [minScale, maxScale].
        if (canScaleRange) {
            Vector3 fingerWorldPos = BattleFieldCamera.getInstance().battleFieldCamera.ScreenToWorldPoint(touchPos);
            float fingerDistance = Vector2.Distance(fingerWorldPos, mMaster.transform.position);

            if (fingerDistance < minScale) {
                fingerDistance = minScale;
            } else if (fingerDistance > maxScale) {
                fingerDistance = maxScale;
            }
            rotateObject.localScale = new Vector3(rotateObject.localScale.x, fingerDistance, rotateObject.localScale.z);
        } 
        // The fly base is kept on the rectangle's tip while aiming.
        if (isFly)
        {
            setRectFlyBasePosition();
        }
        // On release the current aim becomes the base for the next drag, and the sentinel is
        // restored.
        if (Common.IsTouchUp())
        {
            lastRotate = newAngle;
            touchRotate = -999;
        }
    }

    /// <summary>
    /// Moves the indicator by a world-space delta, clamps it inside the map bounds, and keeps it at
    /// z -1.6.
    /// </summary>
    public void updatePos(Vector2 detla)
    {
        Vector3 pos = new Vector3(rotateObject.position.x + detla.x, rotateObject.position.y + detla.y, -1.6f);
        Vector3 screenPos = BattleFieldCamera.getInstance().battleFieldCamera.WorldToScreenPoint(pos);

        // Each axis is clamped separately, so a drag past a corner slides along the edge.
        if(pos.x <= tempSceneController.mapLeft ){
            pos.x = tempSceneController.mapLeft;
        }
        else if(pos.x >= tempSceneController.mapRight ){
            pos.x = tempSceneController.mapRight;
        }

        if(pos.y <= tempSceneController.mapBottom ){
            pos.y = tempSceneController.mapBottom;
        }
        else if(pos.y >= tempSceneController.mapTop ){
            pos.y = tempSceneController.mapTop;
        }

        rotateObject.position = pos;
    }

    /// <summary>
    /// Adds SP, caps it at the maximum, and switches the ValueUpBySP passive bonuses on or off
    /// depending on the new fill ratio. Returns the new SP value.
    /// </summary>
    public int GainSP(int value)
    {
        mCurrentSP += value;
        // Only the top is capped, so a negative value lowers SP with no floor.
        if (mCurrentSP > mMaxSP)
        {
            mCurrentSP = mMaxSP;
        }

        List<PassiveSkills> passiveList = mMaster.passiveList;
        foreach (PassiveSkills pp in passiveList)
        { 
            Dictionary<string, object> skillTable = (Dictionary<string, object>)pp.param;
            // Each ValueUpBySP passive compares SP / max SP with its bar; missing keys read as 0.
            if (skillTable.ContainsKey("ValueUpBySP"))
            {
                Dictionary<string, object> tmp = (Dictionary<string, object>)skillTable["ValueUpBySP"];
                float SPbar = Parser.JsonParse<float>(tmp.ContainsKey("SPbar") ? tmp["SPbar"] : 0f);
                float hpp = Parser.JsonParse<float>(tmp.ContainsKey("hpp") ? tmp["hpp"] : 0f);
                float atkp = Parser.JsonParse<float>(tmp.ContainsKey("atkp") ? tmp["atkp"] : 0f);
                float defp = Parser.JsonParse<float>(tmp.ContainsKey("defp") ? tmp["defp"] : 0f);
                float rcvp = Parser.JsonParse<float>(tmp.ContainsKey("rcvp") ? tmp["rcvp"] : 0f);

                // Converted to float first so the ratio keeps its fraction.
                float _currentSP = currentSP;
                float _maxSP = maxSP;
                float curSP = _currentSP / _maxSP;

                // With max 300 and bar 0.5, the bonus is added once SP reaches 150 and taken away
                // if SP falls below it again.
                if (curSP >= SPbar)
                {
                    if (!SPBuff)
                    {
                        // Raising max HP also raises current HP by the same amount, so the HP
                        // bar's missing part stays the same.
                        float _curHP = mMaster.maxHP;
                        mMaster.mPassiveBuffHPPercent += hpp;
                        mMaster.mHP += (mMaster.maxHP - _curHP);
                        mMaster.mPassiveBuffAtkPercent += atkp;
                        mMaster.mPassiveBuffDefPercent += defp;
                        mMaster.mPassiveBuffRecPercent += rcvp;
                        mMaster.mSuperSkillControl.SPBuff = true;
                    }
                }
                else
                {
                    if (SPBuff)
                    {
                        // Removal lowers current HP by as much as max HP fell.
                        float _curHP = mMaster.maxHP;
                        mMaster.mPassiveBuffHPPercent -= hpp;
                        mMaster.mHP -= (_curHP - mMaster.maxHP);
                        mMaster.mPassiveBuffAtkPercent -= atkp;
                        mMaster.mPassiveBuffDefPercent -= defp;
                        mMaster.mPassiveBuffRecPercent -= rcvp;
                        mMaster.mSuperSkillControl.SPBuff = false;
                    }
                }
            }
        }

        // Callers receive the capped value.
        return mCurrentSP;
    }

    /// <summary>
    /// Sets SP directly, capped at the maximum, and updates the SP display with its gain animation.
    /// Unlike GainSP, it does not check the SP-linked passives.
    /// </summary>
    public void setSP(int value)
    {
        mCurrentSP = value;
        if (mCurrentSP > mMaxSP)
        {
            mCurrentSP = mMaxSP;
        }
        BattleUIController.getInstance().updateSp(mMaster);
        BattleUIController.getInstance().playIconGainSpAnim(mMaster);
    }

    /// <summary>
    /// Handles a tap on a hero for chosen-target skills. Tapping a chosen hero deselects it and
    /// blocks firing; tapping another selects it (TARGET_TWO keeps the two most recent), allows
    /// firing, and moves the indicator over it.
    /// </summary>
    public void reportTargetHero(int teamId)
    {
        // Any deselection clears canFire, even when a second chosen target remains.
        if (targetTeamId.Contains(teamId))
        {
            canFire = false;
            targetTeamId.Remove(teamId);
            if (rotateObject != null)
            {
                showRangeObject(false);
            }
        }
        else
        {
            canFire = true;
            // TARGET_TWO keeps a first-in, first-out pair: [1, 3] followed by 5 becomes [3, 5].
            if (mSuperSkillData.rangeType == SuperSkillRangeType.TARGET_TWO)
            {
                if (targetTeamId.Count >= 2)
                {
                    targetTeamId.RemoveAt(0);
                }
                targetTeamId.Add(teamId);
            }
            else
            {
                // Other range types hold a single target in slot 0, replacing the earlier choice.
                if (targetTeamId.Count > 0)
                {
                    targetTeamId[0] = teamId;
                }
                else
                {
                    targetTeamId.Add(teamId);
                }
            }
            // Chosen-target skills have no indicator after SetUp, so this step runs only when one
            // has been assigned.
            if (rotateObject != null)
            {
                showRangeObject(true);
                Vector3 heroPos = tempSceneController.heroesList[teamId].transform.position;
                rotateObject.position = new Vector3(heroPos.x, heroPos.y, -1.6f);
            }
        }
    }

    /// <summary>
    /// Same selection rules as reportTargetHero, with indices into monstersList.
    /// </summary>
    public void reportTargetMonster(int index)
    {
        if (targetTeamId.Contains(index))
        {
            canFire = false;
            targetTeamId.Remove(index);
            if (rotateObject != null)
            {
                showRangeObject(false);
            }
        }
        else
        {
            canFire = true;
            if (mSuperSkillData.rangeType == SuperSkillRangeType.TARGET_TWO)
            {
                if (targetTeamId.Count >= 2)
                {
                    targetTeamId.RemoveAt(0);
                }
                targetTeamId.Add(index);
            }
            else
            {
                if (targetTeamId.Count > 0)
                {
                    targetTeamId[0] = index;
                }
                else
                {
                    targetTeamId.Add(index);
                }
            }
            if (rotateObject != null)
            {
                showRangeObject(true);
                Vector3 heroPos = tempSceneController.monstersList[index].transform.position;
                rotateObject.position = new Vector3(heroPos.x, heroPos.y, -1.6f);
            }
        }
    }

    /// <summary>
    /// Creates the base marker: a half-transparent sprite with a trigger collider and a MoveRange
    /// component on the moveRange layer. It is parented to the given transform and starts hidden
    /// until showRangeObject turns it on.
    /// </summary>
    public void setupBaseObject(Transform parent){	
        GameObject b = new GameObject("base");
        SpriteRenderer circle = b.AddComponent<SpriteRenderer>();

        // Summon skills use a fixed base sprite loaded from resources; others use the current base
        // sprite.
        if (isSummon) 
        {
            circle.sprite = Resources.Load<Sprite>("Base/base_0");
        } 
        else 
        {
            circle.sprite = UIResource.getCurrentBase();
        }

        circle.transform.SetParent(parent);

        // Sprite size comes from the collider-size class, or from the hero's coin size when the
        // class has no case.
        float size = 0;
        switch (rangeColliderSize) {
            case SuperSkillMoveRangeColliderSize.S:
                size = BattleDefine.GetCoinSizeFactor(BattleDefine.CoinSize.S);
                break;
            case SuperSkillMoveRangeColliderSize.M:
                size = BattleDefine.GetCoinSizeFactor(BattleDefine.CoinSize.M);
                break;
            case SuperSkillMoveRangeColliderSize.L:
                size = BattleDefine.GetCoinSizeFactor(BattleDefine.CoinSize.L);
                break;
            default:
                size = (float)mMaster.coinSize;
                break;
        }
        // Under the indicator, the size is divided by the indicator's scale so the marker keeps
        // its world size: size 2 under a scale of 8 becomes 0.25.
        if (parent == rotateObject) {
            size /= rotateObject.transform.localScale.x;
        }
        circle.transform.localScale = new Vector3(size, size, 1);

        circle.transform.localPosition = new Vector3 (0, 0, 0);
        // Alpha 0.5 lets the range show through the marker.
        circle.color = new Color(1, 1, 1, 0.5f);
        baseObject = circle.transform;
        // Created inactive; the components below are added while it is hidden.
        circle.gameObject.SetActive(false);
        // Trigger colliders report overlaps without pushing; SetUpRangeDisplay later turns the
        // collider on and sets its radius.
        CircleCollider2D collider = baseObject.gameObject.AddComponent<CircleCollider2D>();
        collider.isTrigger = true;
        baseObject.gameObject.AddComponent<MoveRange>();
        baseObject.gameObject.layer = LayerMask.NameToLayer("moveRange");
    }

    /// <summary>
    /// Puts the base object on the rectangle's tip, the first grandchild of the indicator; does
    /// nothing when there is no base.
    /// </summary>
    public void setRectFlyBasePosition(){
        if(baseObject != null)
        {
            baseObject.transform.position = rotateObject.GetChild(0).GetChild(0).position;
        }
    }

    /// <summary>
    /// Same placement as setRectFlyBasePosition, but one frame later and without the null check.
    /// </summary>
    IEnumerator _setRectFlyBasePosition()
    {
        yield return 0;
        baseObject.transform.position = rotateObject.GetChild(0).GetChild(0).position;
    }

    /// <summary>
    /// Shows or hides the indicator and, if present, the base object together.
    /// </summary>
    public void showRangeObject(bool enable){
        rotateObject.gameObject.SetActive(enable);
        if(baseObject != null){
            baseObject.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Copies SP, effect keys, indicator and display transforms, and all aiming angles into a data
    /// object; the flags from SetUp are not saved.
    /// </summary>
    public virtual SuperSkillsData WriteData()
    {
        SuperSkillsData data = new SuperSkillsData();

        data.mMaxSP = mMaxSP;
        data.mCurrentSP = mCurrentSP;
        data.chargeEffectKey = chargeEffectKey;
        data.skillEffectKey = skillEffectKey;
        // Transforms are saved component by component, and only if they exist.
        if (rotateObject != null)
        {
            data.rotateObject.localPosition.x = rotateObject.localPosition.x;
            data.rotateObject.localPosition.y = rotateObject.localPosition.y;
            data.rotateObject.localPosition.z = rotateObject.localPosition.z;
            data.rotateObject.localScale.x = rotateObject.localScale.x;
            data.rotateObject.localScale.y = rotateObject.localScale.y;
            data.rotateObject.localScale.z = rotateObject.localScale.z;
        }
        if (displayObject != null)
        {
            data.displayObject.localPosition.x = displayObject.localPosition.x;
            data.displayObject.localPosition.y = displayObject.localPosition.y;
            data.displayObject.localPosition.z = displayObject.localPosition.z;
            data.displayObject.localScale.x = displayObject.localScale.x;
            data.displayObject.localScale.y = displayObject.localScale.y;
            data.displayObject.localScale.z = displayObject.localScale.z;
        }

        // Saving touchRotate keeps the -999 sentinel, so a restored skill knows whether a drag was
        // in progress.
        data.rangeAngle = rangeAngle;
        data.rangeDistance = rangeDistance;
        data.changeAngle = changeAngle;
        data.touchRotate = touchRotate;
        data.lastRotate = lastRotate;
        data.setRotate = setRotate;
        data.newAngle = newAngle;

        return data;
    }

    /// <summary>
    /// Restores what WriteData saved, onto a skill that SetUp has already built, since the
    /// transforms must exist to receive the values.
    /// </summary>
    public virtual void LoadData(SuperSkillsData data)
    {
        // A null snapshot leaves the skill unchanged.
        if (data == null)
        {
            return;
        }

        mMaxSP = data.mMaxSP;
        mCurrentSP = data.mCurrentSP;
        chargeEffectKey = data.chargeEffectKey;
        skillEffectKey = data.skillEffectKey;
        // Saved transforms are applied only to objects that exist now; a snapshot taken with no
        // indicator leaves the current indicator as it is.
        if (rotateObject != null)
        {
            rotateObject.localPosition = new Vector3(data.rotateObject.localPosition.x,
                data.rotateObject.localPosition.y, data.rotateObject.localPosition.z);
            rotateObject.localScale = new Vector3(data.rotateObject.localScale.x,
                data.rotateObject.localScale.y, data.rotateObject.localScale.z);
        }
        if (displayObject != null)
        {
            displayObject.localPosition = new Vector3(data.displayObject.localPosition.x,
                data.displayObject.localPosition.y, data.displayObject.localPosition.z);
            displayObject.localScale = new Vector3(data.displayObject.localScale.x,
                data.displayObject.localScale.y, data.displayObject.localScale.z);
        }

        rangeAngle = data.rangeAngle;
        rangeDistance = data.rangeDistance;
        changeAngle = data.changeAngle;
        touchRotate = data.touchRotate;
        lastRotate = data.lastRotate;
        setRotate = data.setRotate;
        newAngle = data.newAngle;
    }
}
