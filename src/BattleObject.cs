/*
 * Holds the hit points, defence, element and size of a piece on the battlefield, and routes
 * incoming hits through a shared chain of virtual hooks. The Attacked overloads call
 * BeforeAttacked, then OnBlocked or OnAttacked, then Damage, then AfterAttacked. Damage passes
 * through a source filter into _Damage, which clamps the amount, shows the number, subtracts HP
 * and records statistics. Collisions start a coroutine that keeps resetting rigidbody drag from
 * the tile under the object until it stops. Other members manage aim markers for lockers, a queue
 * of buff icons, per-round damage turned into area combo damage, revival, and save and load. SetUp
 * must run first, because it caches the scene, collider and rigidbody that the rest relies on.
 */
using UnityEngine;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

/// <summary>
/// Subclasses customise behaviour through the virtual hooks below and through setBattleObjectType.
/// </summary>
public class BattleObject : CommonObject
{
    /// <summary>
    /// A category tag that subclasses set in setBattleObjectType; _Damage checks for HERO before it
    /// refreshes the low-HP icon.
    /// </summary>
    public enum BattleObjectType
    {
        NO    = 0,
        HERO  ,
        MONSTER ,
        PROPS ,
        HERO_NPC,
        GHOST ,
        BOSS  ,
        BOMB,
        SUMMON,
    }

    /// <summary>
    /// SetUp fills this in, and _Damage, the hunting-score calls and comboDamage all read it, so
    /// those paths need SetUp to have run.
    /// </summary>
    protected TempSceneController mBattleScene = null;

    /// <summary>
    /// Revive moves the object back to this point when mSurival is false. save writes it out and
    /// load restores it.
    /// </summary>
    public ObscuredVector3 mWhereIDied;

    public BattleObject battleObject
    {
        get { return this; }
    }

    public ObscuredInt id
    {
        get { return mId; }
    }

    /// <summary>
    /// It is virtual, so subclasses can report a different value. The hit paths read this property
    /// for the HP before a hit but write mHP directly.
    /// </summary>
    public virtual ObscuredFloat   hP
    {
        get { return mHP; }
    }

    public virtual ObscuredFloat maxHP
    {
        get { return mMaxHP; }
    }

    public virtual ObscuredFloat defence
    {
        get { return mDef; }
    }

    public Nature.Element element
    {
        get { return mElement; }
    }

    /// <summary>
    /// Becomes false when AfterKilled runs and true again on Revive. isDie also counts an inactive
    /// object as dead.
    /// </summary>
    public ObscuredBool surival
    {
        get { return mSurival; }
    }

    /// <summary>
    /// The scale factor BattleDefine gives for the size class. SetUp uses it for the display scale
    /// and the mass, and coinSize exposes it.
    /// </summary>
    public ObscuredFloat mSize;

    public ObscuredFloat coinSize
    {
        get { return mSize; }
    }

    protected Collider2D mCollider;
    protected Rigidbody2D mRigiBody;

    protected ObscuredBool mSurival = true;

    // 重量
    public ObscuredFloat mMass = 1;

    /// <summary>
    /// Keeps the stored mass and the Rigidbody2D mass in step. mRigiBody must already be set, which
    /// SetUp does just before it calls this.
    /// </summary>
    public void SetMass( float theMass )
    {
        mMass = theMass;
        mRigiBody.mass = mMass;
    }

    /// <summary>
    /// Current hit points. _Damage snaps it to 0 once it falls below 1, and Heal caps it.
    /// </summary>
    public ObscuredFloat mHP;

    protected ObscuredFloat mMaxHP;

    // 防禦
    protected ObscuredFloat mDef;

    // 屬性 -- element = theElement;
    protected Nature.Element mElement;

    // ID -- id = theid;
    protected ObscuredInt mId;

    // Size
    protected ObscuredInt mCSize = 2;

    public Transform objectDisplay;

    protected ObscuredBool moving = false;

    public ObscuredInt cSize
    {
        get { return mCSize; }
    }

    /// <summary>
    /// Looked up through getInstance on every access rather than kept in a field.
    /// </summary>
    protected AttackEffectController attackEffectController
    {
        get
        {
            return AttackEffectController.getInstance();
        }
    }

    public HpBar HpBar;

    /// <summary>
    /// The sum of damage taken with countCombo set since the last ClearAccumulateDamage.
    /// willApplyComboDamage and comboDamage read it.
    /// </summary>
    protected ObscuredFloat roundAccumulateDamage;

    /// <summary>
    /// The rotating damage-text slot; _Damage cycles it through 0 to getANIM_AMOUNT() minus 1.
    /// </summary>
    protected int lastDamageTextArrayIndex = 0;

    /// <summary>
    /// The last drag value written. MoveFrictionTrace writes the rigidbody only when a newly
    /// computed value differs from this.
    /// </summary>
    protected ObscuredFloat mCurrentFriction;

    #region Friction

    // 球體大小 摩檫力影響
    protected ObscuredFloat mSizeFriction;

    //非大本營玩家才有影響力，摩擦力 減速類 需要減數 *(-1) 推加速則不用設定
    public ObscuredFloat mCoinStatuFriction;

    #endregion

    /// <summary>
    /// Stays NO until a subclass's setBattleObjectType changes it.
    /// </summary>
    public BattleObjectType battleObjectType = BattleObjectType.NO;

    /// <summary>
    /// Objects that currently target this one. TargetLockMe never adds a duplicate, and both lock
    /// methods empty the list when this object is inactive.
    /// </summary>
    public List<BattleObject> lockMe = new List<BattleObject>();

    /// <summary>
    /// Set while the enemy-side aim markers are in use. lockStatus2 is the team-side (hero or
    /// summon) counterpart. AddAim sets them, and each RemoveAim call clears one of them.
    /// </summary>
    public ObscuredBool lockStatus = false;

    public ObscuredBool lockStatus2 = false;

    public ObscuredBool inAim = false;

    public ObscuredInt roundComboCount = 0;
    /// <summary>
    /// Objects already handled by OnCollisionEnter2D. A repeat contact with one of them is ignored
    /// until ColiBreak empties the list a frame later.
    /// </summary>
    public List<BattleObject> isCollideTarget = new List<BattleObject>();

    /// <summary>
    /// A subclass must call this before the object takes hits. It caches the scene and physics
    /// components, sets HP and max HP to the same value, and derives scale, mass and size friction
    /// from the size class.
    /// </summary>
    protected void SetUp(int theid, float theHP, float theDef, Nature.Element theElement, int theSize)
    {
        mBattleScene = TempSceneController.GetInstance();

        mId = theid;

        mCollider = GetComponent<Collider2D>();
        mRigiBody = GetComponent<Rigidbody2D>();

        if (mCollider == null) Debug.LogError("Collider not find");
        if (mRigiBody == null) Debug.LogError("RigiBody not find");

        mHP = mMaxHP = theHP;
        mDef = theDef;
        mElement = theElement;

        mCSize = theSize;
        // theSize is cast to BattleDefine.CoinSize, so it has to be a value of that enum.
        mSize = BattleDefine.GetCoinSizeFactor((BattleDefine.CoinSize)theSize);

        objectDisplay.localScale = new Vector3(mSize, mSize, 1f);

        // Mass grows linearly with the size factor. For example, a factor of 1 gives 1 * 5 + 2 =
        // 7.
        SetMass(mSize * 5f + 2f);

        mSizeFriction = BattleDefine.GetCoinSizeFriction((BattleDefine.CoinSize)theSize);
        // Status friction starts at zero, and outside effects change mCoinStatuFriction later.
        mCoinStatuFriction = 0;

        // Runs last, so the subclass sees every field already filled in.
        setBattleObjectType();
    }
    protected virtual void setBattleObjectType() { }

    public virtual void Heal(float healPoint, bool showHealText = true)
    {
        // For a hero or monster with a nonzero statusHealSuckDown, the heal is multiplied by it:
        // 100 with 0.5 becomes 50. A value of zero means no scaling, not a full block.
        if ((this is Heros || this is Monster) && (this as Coins).statusHealSuckDown != 0)
        {
            healPoint *= (this as Coins).statusHealSuckDown;
        }

        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Utilities/character_self_heal_when_flick");

        if (showHealText)
        {
            // The number shown is the heal after scaling but before the cap, so it can be larger
            // than the HP actually gained.
            attackEffectController.playHealText(this, healPoint);
        }

        mHP += healPoint;

        // When the object has a Heros component and the HpBar's bugBar is active, the cap is
        // mFPBug instead of maxHP.
        if (this.GetComponent<Heros>() != null && this.HpBar.bugBar.gameObject.activeSelf)
        {
            if (mHP > this.GetComponent<Heros>().mFPBug)
            {
                mHP = this.GetComponent<Heros>().mFPBug;
            }
        }
        else
        {
            if (mHP > maxHP)
            {
                mHP = maxHP;
            }
        }

        if (this.HpBar != null)
            this.HpBar.UpdateHpBar(this);
    }

    #region Hit

    // 檢查自己是否在此回合被攻擊到死亡
    public ObscuredBool CheckKilled()
    {
        // Any value of zero or below counts as killed. Because _Damage snaps HP under 1 to 0, a
        // hit that leaves 0.4 also counts.
        if (mHP <= 0)
        {
            return true;
        }
        return false;
    }

    public virtual void Attacked(Nature.Element fromElement, ObscuredFloat attackPoint, bool isCri = false, bool isBlock = false, bool countCombo = true)
    {
        // With no source coin, the damage type comes from the two flags: critical block, block,
        // critical or normal. Here Damage runs before OnAttacked, and BeforeAttacked is not called
        // at all.
        attackPoint = (int)Damage(attackPoint, isBlock ? (isCri ? DamageText.DamageType.CRITICAL_BLOCK : DamageText.DamageType.BLOCK) : (isCri ? DamageText.DamageType.CRITICAL : DamageText.DamageType.NORMAL), fromElement, null, countCombo);

        OnAttacked(null, isCri, isBlock);

        AfterAttacked();
    }

    //被兢技攻擊 必須返回打怪時受到的傷害值
    public int Attacked_SuperSkill(Nature.Element element,Coins from, ObscuredFloat attackPoint, bool isCri = false, bool isBlock = false, bool countCombo = true, bool fixDamage = false, bool isSuperSkill = false)
    {
        // When the damage is not fixed, BeforeAttacked may change the amount. With fixDamage, only
        // BeforeAttackedAddStatus runs, so the amount stays as given.
        if (!fixDamage)
        {
            attackPoint = BeforeAttacked(from, attackPoint ,isSuperSkill, element);//計算ap衰減效果
        }
        else
        {
            BeforeAttackedAddStatus(from);//計算ap衰減效果
        }
        // For a Coins target, the caller's isBlock is replaced by the target's own isBlock result.
        if (this is Coins)
        {
            isBlock = (this as Coins).isBlock();
        }

        // On a block, OnBlocked runs instead of OnAttacked, and damage that is not fixed is halved
        // before Damage: 200 becomes 100.
        if (isBlock)
        {
            OnBlocked(isCri);
            if (!fixDamage)
            {
                attackPoint *= 0.5f;
            }
        }
        else
        {
            OnAttacked(from, isCri, isBlock);
        }
        // The text type is SKILL unless blocked; isCri reaches only the hooks. The result is
        // truncated to an int before AfterAttacked and the return.
        attackPoint = (int)Damage(attackPoint, isBlock ? DamageText.DamageType.BLOCK : DamageText.DamageType.SKILL, element, from, countCombo, fixDamage);
        AfterAttacked(from, attackPoint, hP);

        return (int)attackPoint;
    }

    //正常兢技打怪
    public int Attacked(Coins from, ObscuredFloat attackPoint, bool isCri = false, bool isBlock = false, bool countCombo = true)
    {
        // The attacker's element is used both for BeforeAttacked and for the damage text. In this
        // overload, isBlock changes only the hook and the text type, not the amount.
        attackPoint = BeforeAttacked(from, attackPoint, false, from.element);//計算ap衰減效果

        if (isBlock)
        {
            OnBlocked(isCri);
        }
        else
        {
            OnAttacked(from, isCri, isBlock);
        }
        // HP before the hit is kept so that AfterAttacked and the kill check can tell whether this
        // hit took HP from above zero to zero or below.
        float beforeHp = hP;
        attackPoint = (int)Damage(attackPoint, isBlock ? (isCri ? DamageText.DamageType.CRITICAL_BLOCK : DamageText.DamageType.BLOCK) : (isCri ? DamageText.DamageType.CRITICAL : DamageText.DamageType.NORMAL), from.element, from, countCombo, false);
        AfterAttacked(from, attackPoint, beforeHp);
        // A hero's hit on a monster and a monster's hit on a hero go to the hunting score, as a
        // super skill's hit does; so does the kill of a hero's hit.
        if (from is Heros && this is Monster)
        {
            mBattleScene.hunterScore_onAttack(from as Heros, (int)attackPoint);
            // A kill is credited only when this hit crossed from positive HP to zero or less, so
            // hitting a monster that is already at zero gives no kill.
            if (beforeHp > 0f && hP <= 0f)
                mBattleScene.hunterScore_kill(from as Heros, this as Monster);
        }
        else if (from is Monster && this is Heros)
            mBattleScene.hunterScore_onHurt(this as Heros, (int)attackPoint);

        return (int)attackPoint;
    }


    /// <summary>
    /// A skill hit from a coin runs BeforeAttacked, OnAttacked, Damage with type SKILL, and then
    /// AfterAttacked with the HP read before the hit.
    /// </summary>
    public virtual void Attacked(Coins from, ObscuredFloat attackPoint, SuperSkills theSkill, ObscuredBool fixDamage)
    {
        attackPoint = BeforeAttacked(from, attackPoint, false, from.element);
        float beforeHp = hP;

        OnAttacked(from, false, false);

        attackPoint = (int)Damage(attackPoint, DamageText.DamageType.SKILL, from.element, from);
        AfterAttacked(from, attackPoint, beforeHp);
    }

    #region Hook

    /// <summary>
    /// The base version returns the amount unchanged. Callers use the returned value as the damage,
    /// so an override can scale or replace it.
    /// </summary>
    protected virtual ObscuredFloat BeforeAttacked(Coins from, ObscuredFloat attackPoint, bool isSuperSkill = false, Nature.Element element = Nature.Element.FLAME)
    {
        return attackPoint;
    }

    //受到該加的狀態 由coin單獨判斷
    protected virtual void BeforeAttackedAddStatus(Coins from)
    {
    }

    /// <summary>
    /// Called instead of OnAttacked when a hit is blocked.
    /// </summary>
    protected virtual void OnBlocked(bool isCri)
    {
    }

    protected virtual void OnAttacked(Coins from, bool isCri, bool isBlock)
    { }


    /// <summary>
    /// The Attacked overload with a Coins source and the skill overload both pass the HP from
    /// before the hit as fromHp.
    /// </summary>
    protected virtual void AfterAttacked(Coins from, float damage, float fromHp)
    {
    }

    protected virtual void AfterAttacked()
    {
    }

    #endregion

    /// <summary>
    /// _Damage calls this with the clamped, truncated amount before HP changes.
    /// </summary>
    public virtual void beforeDamage(int damage) { }


    /// <summary>
    /// When an override returns false for the source, Damage cuts the hit down to a single point.
    /// </summary>
    protected virtual bool checkAttackId(Coins fromCoin)
    {
        return true;
    }

    /// <summary>
    /// The entry point for most hit paths. It applies the checkAttackId filter and then forwards to
    /// _Damage.
    /// </summary>
    public virtual ObscuredInt Damage(ObscuredFloat attackPoint, DamageText.DamageType damageType = DamageText.DamageType.NORMAL, Nature.Element element = Nature.Element.FLAME, Coins from = null, bool countCombo = true, bool fixDamage = false)
    {
        if (!checkAttackId(from))
            attackPoint = 1;

        return _Damage(attackPoint, damageType, element, from, countCombo);
    }

    /// <summary>
    /// Bypasses checkAttackId and passes no Coins source, so a props hit goes straight to _Damage
    /// along with ignoreStatus.
    /// </summary>
    public virtual ObscuredInt PropsDamage(ObscuredFloat attackPoint, DamageText.DamageType damageType = DamageText.DamageType.NORMAL, Nature.Element element = Nature.Element.FLAME, Props from = null, bool countCombo = true, bool ignoreStatus = false)
    {
        print("PropsDamage attackPoint: " + attackPoint);
        return _Damage(attackPoint, damageType, element, null, countCombo, ignoreStatus);
    }

    /// <summary>
    /// Does the work for every damage path. It clamps the amount, shows the number, subtracts HP,
    /// adds to the round total, refreshes the HP bar and low-HP icon, records statistics, and
    /// returns the truncated amount.
    /// </summary>
    public virtual ObscuredInt _Damage(ObscuredFloat attackPoint, DamageText.DamageType damageType = DamageText.DamageType.NORMAL, Nature.Element fromElement = Nature.Element.FLAME, Coins from = null, bool countCombo = true, bool ignoreStatus = false)
    {
        // Any amount below 1, including zero or a negative value, becomes 1.
        if (attackPoint < 1f)
            attackPoint = 1f;

        // The display and the return value use the truncated amount, while HP loses the full
        // float: 12.7 shows and returns 12 but removes 12.7.
        int finalAttackPoints = (int)attackPoint;

        beforeDamage(finalAttackPoints);

        int max = attackEffectController.getANIM_AMOUNT();
        // The index is incremented before the wrap check. With getANIM_AMOUNT of 5, it runs 1, 2,
        // 3, 4, 0, 1 and so on.
        lastDamageTextArrayIndex++;

        if (lastDamageTextArrayIndex >= max)
            lastDamageTextArrayIndex = 0;

        string index = lastDamageTextArrayIndex + string.Empty;

        // Compares the attacker's element with this object's element to choose the effect flag for
        // the damage text.
        int effectDamageType = Nature.getIsEffectDamage(fromElement, element);
        attackEffectController.DisplayDamage(transform.position, finalAttackPoints, fromElement, damageType, effectDamageType, index);

        mHP -= attackPoint;
        if (countCombo)
            roundAccumulateDamage += attackPoint;

        // HP below 1 snaps to 0: 0.3 remaining becomes 0, and CheckKilled then reports true.
        if (mHP < 1) mHP = 0;
        
        this.HpBar.UpdateHpBar(this);

        if (mBattleScene.battleUIController != null)
            if (this.battleObjectType == BattleObjectType.HERO)
                mBattleScene.battleUIController.checkIconLowHp(this as Heros);

        // A hero records the largest damage it has taken. A monster records the largest damage
        // dealt to it, counts an Instant_Killed when one hit is at least its max HP, and counts a
        // boss hit.
        if (this.GetComponent<Heros>() != null)
            StatisticController.GetInstance().SetMaxBattleStat(BattleStatName.Max_BeingAttacked_Damage_Value, (int)attackPoint);
        else if (this.GetComponent<Monster>() != null)
        {
            StatisticController.GetInstance().SetMaxBattleStat(BattleStatName.Max_Attacked_Damage_Value, (int)attackPoint);

            Monster monster = this.GetComponent<Monster>();
            if (monster.maxHP <= attackPoint)
                StatisticController.GetInstance().AddToBattleStat(BattleStatName.Instant_Killed);

            if (monster.isBoss)
                StatisticController.GetInstance().AddToBattleStat(BattleStatName.Hit_Boss, 1);
        }
            
        return finalAttackPoints;
    }

    #endregion

    #region Only Damage

    // Monster Styel3 註  單純Damge不通過Debounce機制

    public virtual float DirectDamage(float attackPoint, bool gainSp = true)
    {
        // Goes through Damage with no source and countCombo false, so the hit is not added to
        // roundAccumulateDamage. The hooks run after HP changes, and the requested amount is
        // returned, not the clamped one.
        Damage(attackPoint, DamageText.DamageType.NORMAL, Nature.Element.NO, null, false);
        OnAttacked(null, false, false);
        AfterAttacked();

        return attackPoint;
    }

    public void LavaDamage(float attackPoint)
    {
        // The same sequence as DirectDamage, without a return value.
        Damage(attackPoint, DamageText.DamageType.NORMAL, Nature.Element.NO, null, false);
        OnAttacked(null, false, false);
        AfterAttacked();
    }

    #endregion

    #region Killed

    /// <summary>
    /// The base AfterKilled only clears mSurival. The GameObject stays active unless an override
    /// hides it, for example through DieAnim.
    /// </summary>
    public void Killed()
    {
        BeforeKilled();
        AfterKilled();
    }

    protected virtual void BeforeKilled()
    {

    }

    /// <summary>
    /// The base version hides the object at once and ends.
    /// </summary>
    protected virtual IEnumerator DieAnim()
    {
        gameObject.SetActive(false);
        yield break;
    }

    protected virtual void AfterKilled()
    {
        mSurival = false;
    }

    #endregion

    #region Moved
    /// <summary>
    /// Starts the movement watcher even if one is already running, unlike CallMoved.
    /// </summary>
    public void KnockBacked()
    {
        StartCoroutine(MovedControl());
    }

    /// <summary>
    /// The moving flag keeps collisions from starting a second watcher while one is running.
    /// </summary>
    protected virtual void CallMoved()
    {
        if (!moving)
        {
            StartCoroutine(MovedControl());
        }
    }

    /// <summary>
    /// Notifies the camera, waits one physics step, applies friction on each physics step while the
    /// body moves, and finally calls AfterMoved to clear moving.
    /// </summary>
    protected IEnumerator MovedControl()
    {
        BattleFieldCamera.getInstance().objectMove(this);

        moving = true;

        // Waits one physics step, so the first velocity check reads a value from after that step.
        yield return new WaitForFixedUpdate();

        // The loop ends only when the speed is exactly zero, and without a rigidbody it is skipped
        // entirely.
        if (mRigiBody != null)
            while (mRigiBody.velocity.magnitude != 0)
            {
                OnMoved();

                yield return new WaitForFixedUpdate();
            }

        AfterMoved();
    }

    protected virtual void OnMoved()
    {
        MoveFrictionTrace();
    }

    protected virtual void AfterMoved()
    {
        moving = false;
    }

    /// <summary>
    /// Drag is tile friction plus size friction plus status friction, with a floor of 0.5. A tile
    /// of 0.3, size 0.1 and status -0.4 sum to 0, which becomes 0.5.
    /// </summary>
    public void MoveFrictionTrace()
    {
        int id = TempSceneController.GetInstance().mTileMap.GetTileIdAtPositionForSmartCity(transform.position);

        tk2dRuntime.TileMap.TileInfo ti = TempSceneController.GetInstance().mTileMap.GetTileInfoForTileId(id);

        // When the position has no tile info, the drag keeps its last value.
        if (ti != null)
        {
            ObscuredFloat currentFriction = StageDataLoader.GetInstance().GetFrictionByTileType(ti.type) + mSizeFriction + mCoinStatuFriction;

            if (currentFriction < 0.5f)
                currentFriction = 0.5f;

            if (mCurrentFriction != currentFriction)
            {
                mCurrentFriction = currentFriction;

                mRigiBody.drag = mCurrentFriction;
            }
        }
    }
    #endregion

    #region Revive
    /// <summary>
    /// Revives at max HP and resets the face to NORMAL when a CoinsDisplayControl is present.
    /// </summary>
    public virtual void Revive()
    {
        Revive(maxHP);

        CoinsDisplayControl controll = this.GetComponent<CoinsDisplayControl>();
        if (controll != null)
            controll.SetFace(CoinsDisplayControl.FaceType.NORMAL);
    }

    /// <summary>
    /// Reactivates the object first. It then resets rotation to zero and sets HP directly to theHP
    /// without any cap.
    /// </summary>
    public virtual void Revive(float theHP)
    {
        gameObject.SetActive(true);

        // Checked before mSurival is set, so only an object that was dead moves back to
        // mWhereIDied, and a living one stays where it is.
        if( !mSurival )
            transform.position = mWhereIDied;

        mSurival = true;

        transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));

        mHP = theHP;

        this.HpBar.UpdateHpBar(this, true);

        playReviveSound();
    }

    protected virtual void playReviveSound()
    {
        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/LightStraight2_L");
    }
    #endregion

    //為清除血量
    public void ClearAccumulateDamage()
    {
        // Resets the round total that willApplyComboDamage and comboDamage read; comboDamage calls
        // this when it finishes.
        roundAccumulateDamage = 0;
    }

    /// <summary>
    /// Called once for each new contact, before the effects and sounds.
    /// </summary>
    protected virtual void OnColiEffect(Collision2D coll)
    {
    }
    //! @ brief Handle Collision
    protected virtual void OnCollisionEnter2D(Collision2D coll)
    {
        // Skips a second contact with the same object until ColiBreak clears the list on the next
        // frame.
        if (isCollideTarget.Contains(coll.gameObject.GetComponent<BattleObject>()))
        {
            return;
        }
        isCollideTarget.Add(coll.gameObject.GetComponent<BattleObject>());

        OnColiEffect(coll);

        // The midpoint effect plays for contacts with battle objects or trees, but only when
        // effects are enabled.
        if (coll.gameObject.GetComponent<BattleObject>() != null || coll.gameObject.GetComponent<Tree>() != null)
        {
            if (attackEffectController.getEnableEffect())
            {
                Vector3 pos = (coll.transform.position + this.transform.position) / 2;
                BattleFieldUICamera.GetInstance().PlayHeroCollisionEffect(new Vector2(pos.x, pos.y));
            }
        }

        if (coll.gameObject.GetComponent<BattleObject>() != null)
        {
            // (int)(Random.value * 1000) % 3 + 1 gives a suffix of 1, 2 or 3. For example, 0.457
            // gives 457 % 3 = 1, so sound 2 plays.
            AudioController.Play(string.Format("Sounds/SFX Master/ogg/GamePlay/Characters/character_check_bump_0{0}", (int)(Random.value * 1000) % 3 + 1));
            // Only contact with another battle object starts the friction watcher.
            CallMoved();
        }
        else if (coll.gameObject.GetComponent<Item>() == null)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_bump_wall_v02");
        }
        else if (coll.gameObject.GetComponent<Tree>() != null)
        {
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_bump_tree");
        }

        // Empties isCollideTarget one frame later.
        StartCoroutine(ColiBreak());

        if (coll.gameObject.GetComponent<Props>() != null)
        {
            Props p = coll.gameObject.GetComponent<Props>();
            if (p != null)
            {
                if (p.propsType == Stage.PropsType.MOVE_BLOCK || p.propsType == Stage.PropsType.MOVE_DOOR || p.propsType == Stage.PropsType.DESTROY_OBSTACLE)
                {
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Utilities/character_bump_stone_statue");
                }
                else if (p.propsType == Stage.PropsType.BUG_DAMAGE_CIRCLE_SWITCH)
                {
                    AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Utilities/character_bump_gear");
                }
            }
        }
    }

    protected IEnumerator ColiBreak()
    {
        // Yielding 0 waits a single frame.
        yield return 0;
        isCollideTarget.Clear();
    }

    protected virtual void OnDisable()
    {
        // Hides the aim markers whenever the object is disabled, for example when DieAnim hides
        // it.
        RemoveAim();
    }

    #region AimFontion

    /// <summary>
    /// Registers a locker and starts AddAim. Heroes and summons drive the team markers through
    /// lockStatus2, and anything else drives the enemy markers through lockStatus; each flag stops
    /// AddAim from starting twice for its side.
    /// </summary>
    public void TargetLockMe(BattleObject obj)
    {
        if (this.gameObject.activeSelf == false)
        {
            lockMe.Clear();
            return;
        }

        if (!lockMe.Contains(obj))
            lockMe.Add(obj);

        if (lockMe.Count > 0)
        {
            if (obj is Heros || obj is Summon)
            {
                if (!lockStatus2)
                {
                    // Started by name, so TargetUnlockMe can stop it with StopCoroutine("AddAim").
                    StartCoroutine("AddAim", true);
                }
            }
            if (!(obj is Heros || obj is Summon))
            {
                if (!lockStatus)
                {
                    StartCoroutine("AddAim", false);
                }
            }
        }
    }

    /// <summary>
    /// Removing a registered locker stops any running AddAim. The markers are removed when no
    /// lockers are left, or whenever lockStatus2 is set.
    /// </summary>
    public void TargetUnlockMe(BattleObject obj)
    {
        if (this.gameObject.activeSelf == false)
        {
            lockMe.Clear();
            return;
        }

        if (lockMe.Contains(obj))
        {
            StopCoroutine("AddAim");
            lockMe.Remove(obj);
        }

        if (lockMe.Count == 0 || lockStatus2)
        {
            StopCoroutine("AddAim");
            RemoveAim();
        }
    }

    /// <summary>
    /// Finds or fetches both enemy markers, centres them on the object, and shows only the second
    /// one. load uses this to restore the locked look without AddAim's delay and sound.
    /// </summary>
    public void ShowAim()
    {
        Transform aim = gameObject.transform.Find("Status_Aim");
        Transform aim2 = gameObject.transform.Find("Status_Aim2");

        if (aim == null)
            aim = SceneResources.GetInstance().GetAimEffect();

        if (aim2 == null)
            aim2 = SceneResources.GetInstance().GetAimEffect2();

        aim.name = "Status_Aim";
        aim2.name = "Status_Aim2";

        aim.transform.parent = gameObject.transform;
        aim2.transform.parent = gameObject.transform;

        aim.localPosition = new Vector3(0f, 0f, 0f);
        aim2.localPosition = new Vector3(0f, 0f, 0f);

        aim.gameObject.SetActive(false);
        aim2.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the first marker of the chosen side for half a second with a sound, then swaps to the
    /// second. Markers are created once and named so that Find locates and reuses them next time.
    /// </summary>
    protected IEnumerator AddAim(bool isHeroAttack)
    {
        Transform aim = gameObject.transform.Find("Status_Aim");
        Transform aim2 = gameObject.transform.Find("Status_Aim2");
        Transform aim_team = gameObject.transform.Find("Status_Aim_team");
        Transform aim2_team = gameObject.transform.Find("Status_Aim2_team");

        if (!isHeroAttack)
        {
            lockStatus = true;

            // When reusing markers, only the first is switched on here. When creating them, the
            // second is switched off so that only the first shows.
            if (aim != null && aim2 != null)
            {
                aim.gameObject.SetActive(true);
            }
            else
            {
                aim = SceneResources.GetInstance().GetAimEffect();
                aim2 = SceneResources.GetInstance().GetAimEffect2();

                aim.name = "Status_Aim";
                aim2.name = "Status_Aim2";

                aim.transform.parent = gameObject.transform;
                aim2.transform.parent = gameObject.transform;

                aim.localPosition = new Vector3(0f, 0f, 0f);
                aim2.localPosition = new Vector3(0f, 0f, 0f);

                aim2.gameObject.SetActive(false);
            }
        }
        else
        {
            lockStatus2 = true;

            if (aim_team != null && aim2_team != null)
            {
                aim_team.gameObject.SetActive(true);
            }
            else
            {
                aim_team = SceneResources.GetInstance().GetAimEffect_team();
                aim2_team = SceneResources.GetInstance().GetAimEffect2_team();

                aim_team.name = "Status_Aim_team";
                aim2_team.name = "Status_Aim2_team";

                aim_team.transform.parent = gameObject.transform;
                aim2_team.transform.parent = gameObject.transform;

                // The team markers are offset to z -0.1, while the enemy markers stay at 0.
                aim_team.localPosition = new Vector3(0f, 0f, -0.1f);
                aim2_team.localPosition = new Vector3(0f, 0f, -0.1f);

                aim2_team.gameObject.SetActive(false);
            }
        }

        AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/000 General Boss Parameters/boss_skill_target");
        // If TargetUnlockMe stops the coroutine during this wait, the swap to the second marker
        // never happens.
        yield return new WaitForSeconds(0.5f);

        if (!isHeroAttack)
        {
            aim.gameObject.SetActive(false);
            aim2.gameObject.SetActive(true);
        }
        else
        {
            aim_team.gameObject.SetActive(false);
            aim2_team.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Which marker set gets hidden depends on lockStatus2. Either branch skips markers that do not
    /// exist.
    /// </summary>
    protected void RemoveAim()
    {
        // Each call clears only one side. With both flags set, the team side goes first, and a
        // second call clears the enemy side.
        Transform aim = gameObject.transform.Find("Status_Aim");
        Transform aim2 = gameObject.transform.Find("Status_Aim2");
        Transform aim_team = gameObject.transform.Find("Status_Aim_team");
        Transform aim2_team = gameObject.transform.Find("Status_Aim2_team");

        if (lockStatus2 == false)
        {
            if (aim != null && aim2 != null)
            {
                aim.gameObject.SetActive(false);
                aim2.gameObject.SetActive(false);
            }
            lockStatus = false;
        }
        else
        {
            if (aim_team != null && aim2_team != null)
            {
                aim_team.gameObject.SetActive(false);
                aim2_team.gameObject.SetActive(false);
            }
            lockStatus2 = false;
        }
    }
    #endregion

    /// <summary>
    /// An object counts as dead if it is inactive or not surviving, so a hidden but living object
    /// also counts.
    /// </summary>
    public virtual bool isDie()
    {
        if (gameObject.activeSelf && surival)
            return false;
        return true;
    }

    // Only when records battle need this function
    public void showStatusIcon(float hp, float atk, float def, float rcv, float cri, float criDamage, float range)
    {
        if (hp > 0)
        {
        }
        else if (hp < 0)
        {
        }

        // Each stat's sign picks its icon: above zero the up version, below zero the down version,
        // zero neither. The icons queue through showStatusIcon(string).
        if (atk > 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_atk_up");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_powerup");
        }
        else if (atk < 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_atk_down");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_down");
        }

        if (def > 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_def_up");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_up");
        }
        else if (def < 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_def_down");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_down");
        }

        if (rcv > 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_rcv_up");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_up");
        }
        else if (rcv < 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_rcv_down");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_down");
        }

        if (cri > 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_cri_up");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_powerup");
        }
        else if (cri < 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_cri_down");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_powerup");
        }

        if (criDamage > 0)
        {
        }
        else if (criDamage < 0)
        {
        }
        if (range > 0)
        {
            showStatusIcon("EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_range_up");
            AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_up");
        }
        else if (range < 0)
        {
        }
    }

    /// <summary>
    /// Maps a status to an icon path and a sound. An unlisted status leaves the path empty, which
    /// the string overload ignores, and plays nothing.
    /// </summary>
    public void showStatusIcon(CoinsStatus.status status)
    {
        string type = string.Empty;
        switch (status)
        {
            case CoinsStatus.status.AtkUp:
                type = "EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_atk_up";
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_powerup");
                break;
            case CoinsStatus.status.AtkDown:
                type = "EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_atk_down";
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_down");
                break;
            case CoinsStatus.status.DefUp:
                type = "EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_def_up";
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_up");
                break;
            case CoinsStatus.status.DefDown:
                type = "EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_def_down";
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_down");
                break;
            case CoinsStatus.status.CriUp:
                type = "EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_cri_up";
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_up");
                break;
            case CoinsStatus.status.Marking:
                type = "EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_atk_up";
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/portal_powerup");
                break;
            case CoinsStatus.status.MissAttack:
                type = "EffectsFX/Prefabs/BattleFX_buff_icon/fx_buff_hit_down";
                AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Status/buff_going_down");
                break;
        }
        showStatusIcon(type);
    }

    /// <summary>
    /// The queue of icon paths; the head is the one currently playing.
    /// </summary>
    private List<string> showStatusIconList;
    /// <summary>
    /// Queues an icon. Only the call that brings the queue length to 1 starts the player, and later
    /// calls just append. A dead object empties the queue instead.
    /// </summary>
    public void showStatusIcon(string statusPath)
    {
        if (statusPath == string.Empty)
            return;

        if (isDie())
        {
            if (showStatusIconList != null)
                showStatusIconList.Clear();
            return;
        }

        if (showStatusIconList == null)
            showStatusIconList = new List<string>();

        showStatusIconList.Add(statusPath);

        if (showStatusIconList.Count == 1)
            StartCoroutine(_showStatusIcon());
    }

    /// <summary>
    /// Plays the head, waits 0.4 s, then removes it, so icons show 0.4 s apart. The entry stays in
    /// the list while it plays, so new calls see a count above 1 and do not start a second player.
    /// </summary>
    private IEnumerator _showStatusIcon()
    {
        while (showStatusIconList.Count > 0)
        {
            attackEffectController.PlayEffect(showStatusIconList[0], 1.5f, this.transform);
            yield return new WaitForSeconds(0.4f);
            showStatusIconList.RemoveAt(0);
        }
    }

    public void setPosition(float x, float y)
    {
        // The z value comes from the scene's GetDepth for that x and y, not from the current
        // position.
        transform.position = new Vector3(x, y, TempSceneController.GetInstance().GetDepth(new Vector3(x, y, 0)));
    }

    public void updateZ()
    {
        // Recomputes z for the current x and y, then refreshes the depth of the range display.
        ObscuredFloat x = transform.position.x;
        ObscuredFloat y = transform.position.y;
        transform.position = new Vector3(x, y, TempSceneController.GetInstance().GetDepth(new Vector3(x, y, 0)));
        CoinsDisplayControl.GetInstance().UpdatedRangeDisplayDepth();
    }

    public virtual bool forceKill()
    {
        if (isDie() == false)
        {
            // Deals damage equal to the current HP straight through _Damage, skipping
            // checkAttackId and the hooks, and does not add to the round total. A dead object
            // returns false.
            _Damage(hP, DamageText.DamageType.NORMAL, Nature.Element.NO, null, false);
            return true;
        }
        return false;
    }

    public bool willApplyComboDamage(int combo)
    {
        // True only when the round total is nonzero and the combo is 2 or more.
        if (roundAccumulateDamage != 0)
            if (combo >= 2)
                return true;

        return false;
    }

    private Transform comboRange = null;

    public void showComboDamageRange(int combo)
    {
        if (comboRange == null)
        {
            // The range object is fetched once and then kept parented to this object.
            comboRange = attackEffectController.getComboRange();
            comboRange.SetParent(transform);
        }

        float factor = 4.0f;
        // The scale is 4, grown by a quarter of the combo as a percent: combo 20 gives 4 * (1 +
        // 0.05) = 4.2.
        factor *= 1 + (combo / 100f / 4f);

        Vector3 pos = this.transform.position; pos.z = -1;
        comboRange.transform.position = pos;

        comboRange.transform.localScale = new Vector3(factor, factor, 1);

        hideComboDamageRange();
    }

    public void hideComboDamageRange()
    {
        comboRange.gameObject.SetActive(false);
    }

    public void comboDamage(List<BattleObject> allTargetList, int combo)
    {
        // The radius is half the range object's x scale, so a scale of 4.2 gives 2.1.
        float range = comboRange.transform.localScale.x / 2f;
        List<BattleObject> targets = Ranger.checkInRange(comboRange.position, range, mBattleScene.getCanAttackMonsterList());

        // Damage is getComboDamage times the round total times (combo - 1) percent: 50 * 300 * 2 *
        // 0.01 = 300 for combo 3.
        float finalDamgeToEachMonster = mBattleScene.getComboDamage() * roundAccumulateDamage * (combo - 1) * 0.01f;

        if (attackEffectController.getEnableEffect())
        {
            attackEffectController.playComboDamageEffect(this.transform, combo, true);
        }
        else
        {
            attackEffectController.playComboDamageEffect(this.transform, combo, false);
        }

        int allocScore = 0;
        for (int index = 0; index < targets.Count; index++)
        {
            bool hasAlive = false;
            if (targets[index].hP > 0.0f)
            {
                hasAlive = true;
            }

            // This object takes the full amount, and each other target in range takes a tenth: 300
            // and 30. allocScore sums the truncated amounts.
            if (targets[index] == this)
            {
                allocScore += (int)finalDamgeToEachMonster;
                targets[index].comboDamage((int)(finalDamgeToEachMonster));
            }
            else
            {
                allocScore += (int)(finalDamgeToEachMonster / 10f);
                targets[index].comboDamage((int)(finalDamgeToEachMonster / 10f));
            }

            // A kill is credited only when this combo hit took a target from positive HP to zero
            // or below.
            if(hasAlive && targets[index].hP <= 0.0f)
            {
                mBattleScene.hunterScore_kill(this);
            }
        }

        if (this is Monster)
        {
            Monster monster = (this as Monster);
            float total = 0;
            // For a monster, allocScore is split among the heroes in attackedMeDict by their share
            // of its values. Entries of 30 and 10 with a score of 200 give 150 and 50; an empty
            // dictionary gives nothing.
            foreach (KeyValuePair<Heros, int> entry in monster.attackedMeDict)
            {
                total += entry.Value;
            }
            foreach (KeyValuePair<Heros, int> target in monster.attackedMeDict)
            {
                Heros cureHero = target.Key;
                float ratio = target.Value / total;
                int cureScore = (int)(ratio * allocScore);
                mBattleScene.hunterScore_combo(cureHero, cureScore);
            }
        }

        ClearAccumulateDamage();
    }

    public void comboDamage(int damage)
    {
        // Clamps the amount to at least 1. Damage's default countCombo is true, so this combo hit
        // itself adds to the target's roundAccumulateDamage.
        if (damage < 1)
            damage = 1;

        OnAttacked(null, false, false);
        Damage(damage, DamageText.DamageType.COMBO, Nature.Element.NO);
        AfterAttacked();
    }

    public virtual BattleObjectData save()
    {
        // Captures position, scale, death position, HP, survival, status friction, aim flags, id
        // and active state for load to restore.
        BattleObjectData data = new BattleObjectData();
        data.x = this.transform.position.x;
        data.y = this.transform.position.y;
        data.sx = this.transform.localScale.x;
        data.sy = this.transform.localScale.y;
        data.mWhereIDiedX = mWhereIDied.x;
        data.mWhereIDiedY = mWhereIDied.y;
        data.mWhereIDiedZ = mWhereIDied.z;
        data.mHP = mHP;
        data.mSurival = mSurival;
        data.mCoinStatuFriction = mCoinStatuFriction;
        data.lockStatus = lockStatus;
        data.lockStatus2 = lockStatus2;
        data.inAim = inAim;
        data.id = (int)id;
        data.active = this.gameObject.activeSelf;
        return data;
    }
    public virtual void load(BattleObjectData data)
    {
        // Position goes through setPosition, so z is recomputed rather than restored.
        setPosition(data.x, data.y);
        mWhereIDied = new Vector3(data.mWhereIDiedX, data.mWhereIDiedY, data.mWhereIDiedZ);
        mHP = data.mHP;
        mSurival = data.mSurival;
        mCoinStatuFriction = data.mCoinStatuFriction;
        lockStatus = data.lockStatus;
        lockStatus2 = data.lockStatus2;
        inAim = data.inAim;

        // A surviving object gets back its saved scale and active state, plus its enemy markers if
        // lockStatus was set. A dead one is reset to unit scale and hidden.
        if (mSurival)
        {
            this.transform.localScale = new Vector3(data.sx, data.sy, 1);
            gameObject.SetActive(data.active);

            if(lockStatus)
                ShowAim();
        }
        else
        {
            this.transform.localScale = new Vector3(1, 1, 1);
            gameObject.SetActive(false);
        }
        if (this.HpBar != null)
            this.HpBar.UpdateHpBar(this, true);
    }

    public void setColliderEnable(bool enable)
    {
        // Does nothing when SetUp found no collider.
        if (mCollider != null)
        {
            mCollider.enabled = enable;
        }
    }
}
