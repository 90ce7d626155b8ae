/*
 * Holds the shared state and behaviour of a battle piece: base stats, several layers of buff
 * fields, stat getters, setup, attack and move hooks, and checks against water and lava tiles.
 * SetUp must run before the rest, because it creates the status, damage-reduction, passive-data
 * and passive-skill lists that later methods use. A move runs ToMove, then the Move coroutine,
 * which calls BeforeMove, OnMove on each physics step while moving, and AfterMove. Passive effects
 * are found by key ("afterAttackHeal", "addMoveSpeed", "buffByMove") in each PassiveSkills.param
 * dictionary, and their numbers are read with Parser.JsonParse.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public abstract partial class Coins : BattleObject
{
	/// <summary>
	/// Its SetUp is called from this class's SetUp, so it must be assigned before then.
	/// </summary>
	public CoinsAnimationController tempAttackAnimator;
	protected ObscuredInt mCharacterID;
	protected AttackType mAtkType;
	protected AttackRange mAtkRange;
	protected ObscuredFloat mRangeFactor;
	protected ObscuredFloat mRangeFactor2;
	protected ObscuredFloat mAtk;
	protected ObscuredFloat mRec;
	protected ObscuredFloat mCriticalChance;
	protected ObscuredFloat mCriticalDamage;

	/// <summary>
	/// Added to mAtk inside the attack getter, before the status factor is applied.
	/// </summary>
	public ObscuredFloat mMagicCircleBuffAtk;
	public ObscuredFloat mMagicCircleBuffRange;
	public ObscuredFloat mMagicCircleBuffRange2;

	public ObscuredFloat mPropsBuffAtk; //道具加成
	public ObscuredFloat mPropsBuffDef; //道具加成
	public ObscuredFloat mPropsBuffRcv; //道具加成
	public ObscuredFloat mPropsBuffCri; //道具加成
	public ObscuredFloat mPropsBuffCriDamage; //道具加成

	protected Race mRace;
	public bool blackHole = false;
	protected float rangeCritical = 0.0f;
	public CoinsDisplayControl displayController;
	public List<PassiveSkills> mPassiveList;
	/// <summary>
	/// Created by SetUp with capacity 7 and then filled by ResetReduce.
	/// </summary>
	public List<float> damageReduce;

	protected List<SkillServerData> mPasSkill;
	public List<CoinsStatus.status> damageBounceStatusList;

	protected ObscuredFloat mEquipHp;
	protected ObscuredFloat mEquipAtk;
	protected ObscuredFloat mEquipDef;
	protected ObscuredFloat mEquipRcv;
	protected ObscuredFloat mEquipCriticalChance;

	public ObscuredFloat mPassiveBuffHP;
	public ObscuredFloat mPassiveBuffAtk;
	public ObscuredFloat mPassiveBuffDef;
	public ObscuredFloat mPassiveBuffRec;
	public ObscuredFloat mPassiveBuffRange;
	public ObscuredFloat mPassiveBuffRange2;
	public ObscuredFloat mPassiveBuffCriticalChance;
	public ObscuredFloat mPassiveBuffCriticalDamage;
	public ObscuredFloat mPassiveAttackBounce;
	public ObscuredFloat mPassiveBuffHPPercent;
	public ObscuredFloat mPassiveBuffAtkPercent;
	public ObscuredFloat mPassiveBuffDefPercent;
	public ObscuredFloat mPassiveBuffRecPercent;
	public ObscuredFloat mPassiveBuffRangePercent;
	public ObscuredFloat mPassiveBuffRange2Percent;
	public ObscuredFloat mPassiveBuffCriticalChancePercent;
	public ObscuredFloat mPassiveBuffCriticalDamagePercent;
	public ObscuredFloat mPassiveAttackBouncePercent;
	public ObscuredFloat mPassiveAttackHitPercent;
	public ObscuredFloat mPassiveIgnoreAttackPercent;
	public ObscuredFloat mPassiveBuffHPPercent_Hyper;
	public ObscuredFloat mPassiveBuffAtkPercent_Hyper;
	public ObscuredFloat mPassiveBuffDefPercent_Hyper;
	public ObscuredFloat mPassiveBuffRecPercent_Hyper;
	public ObscuredFloat mPassiveBuffRangePercent_Hyper;
	public ObscuredFloat mPassiveBuffRange2Percent_Hyper;

	[HideInInspector]
	public ObscuredFloat mRoundPassiveBuffAtk;
	[HideInInspector]
	public ObscuredFloat mRoundPassiveBuffDef;
	[HideInInspector]
	public ObscuredFloat mRoundPassiveBuffRec;
	[HideInInspector]
	public ObscuredFloat mRoundPassiveBuffRange;
	[HideInInspector]
	public ObscuredFloat mRoundPassiveBuffRange2;
	[HideInInspector]
	public ObscuredFloat mRoundPassiveBuffCriticalChance;
	[HideInInspector]
	public ObscuredFloat mRoundPassiveBuffCriticalDamage;
	[HideInInspector]
	public List< ObscuredFloat > mRoundPassiveBuffDamageReduce;

	public ObscuredFloat mLinkBuffHP;
	public ObscuredFloat mLinkBuffAtk;
	public ObscuredFloat mLinkBuffDef;
	public ObscuredFloat mLinkBuffRec;
	public ObscuredFloat mLinkBuffRange;
	public ObscuredFloat mLinkBuffRange2;
	public ObscuredFloat mLinkBuffCriticalChance;
	public ObscuredFloat mLinkBuffCriticalDamage;
	public ObscuredFloat mLinkDamageReduce;
	public ObscuredFloat mLinkAttackBounce;
	public ObscuredBool mLinkStatus;
	public ObscuredFloat mLinkDamageDown;

	/// <summary>
	/// Initialised at declaration, so these lists exist even before SetUp runs.
	/// </summary>
	public List<Monster> passiveMonsterChainList = new List<Monster>();
	public List<Heros> passiveHeroChainList = new List<Heros>();
	public ObscuredFloat blocknum = 0;

	[HideInInspector]
	public ObscuredFloat mPropsBuffAtkp = 1f; //道具加成
	[HideInInspector]
	public ObscuredFloat mPropsBuffDefp = 1f; //道具加成
	[HideInInspector]
	public ObscuredFloat mPropsBuffRcvp = 1f; //道具加成
	[HideInInspector]
	public ObscuredFloat mPropsBuffRange1p = 1f; //道具加成
	[HideInInspector]
	public ObscuredFloat mPropsBuffRange2p = 1f; //道具加成
	[HideInInspector]
	public ObscuredFloat mPropsBuffCrip = 1f; //道具加成
	[HideInInspector]
	public ObscuredFloat mPropsBuffCriDamagep =  1f; //道具加成

	public ObscuredFloat mFPAtk = 1f;
	public ObscuredFloat mFPDef = 1f;
	public ObscuredFloat mFPRec = 1f;
	public ObscuredFloat mFPBug = 0f;

	public ObscuredFloat mRealNumAtk;
	public ObscuredFloat mRealNumDef;

	public ObscuredFloat mRealNumRec;

	//天将轮回变更数值
	public ObscuredFloat statusAttackFactor = 1.0f;
	/// <summary>
	/// Multiplies mDef in the defence getter, the same way statusAttackFactor scales attack.
	/// </summary>
	public ObscuredFloat statusDefenceFactor = 1.0f;
	public ObscuredFloat statusCriFactor = 1.0f;
	public ObscuredFloat statusHealSuckDown = 0.0f;
	public ObscuredInt numOfAttackEnemies = 0;

	public ObscuredFloat mAfterKilledBuffAtk = 1f;
	public ObscuredFloat mAfterKilledBuffDef = 1f;
	public ObscuredFloat mAfterKilledBuffRcv = 1f;
	protected List<CoinsStatus> mStatusList;

	/// <summary>
	/// Burning effect for lava, created on first need by CheckInLava or AddLavaEffect, parented to
	/// this piece and then only shown or hidden.
	/// </summary>
	private GameObject burningEffect;
	public int ThreeCriHit = 1;
	protected List<Coins> infectedFireCoinList = new List<Coins>();

	public bool isFlying;
	public bool spawned = false;
	public bool spawned2 = false;
	public bool isTeleporting = false;

	public List<HiddenCoinValue> hiddenCoinValueList;

	protected int turnComboHitCount = 0;
	protected int passiveBuffCd = 0;

	protected bool isDieAfterAttacked = false; //被攻击后是否死亡
	protected float aaHealExtraDamageValue = 0.0f; //普攻吸血额外造成伤害值

	public List<int> attackIdList;

	public bool checkSp;
	public bool amAddStatus;
	public bool fullfullcounter;
	public bool damagenull;
	public Heros SIXMOVE;
	public float SIXHeal;
	public bool Removestatus;
	public Transform MidP;
	public bool IsThreeHit;
	public bool threeCriDmgNull;
	public bool threeHitArm;
	public bool weinrandatk;
	public Transform sixstarStraight;
	public float sixDamageDown;
	public float sixDamageUp;
	public float TotalPassiveSkillDuffDamge;
	public float Plinkdmgbuff;

	protected Coins()
	{

	}

	public Coins coin
	{
		get
		{
			return this;
		}
	}

	public ObscuredInt characterID
	{
		get
		{
			return mCharacterID;
		}
	}

	public Race race
	{
		get
		{
			return mRace;
		}
	}

	public virtual AttackType attackType
	{
		get
		{
			return mAtkType;
		}
	}

	public virtual ObscuredFloat rangeFactor
	{
		get
		{
			return mRangeFactor;
		}
	}

	public virtual ObscuredFloat rangeFactor2
	{
		get
		{
			return mRangeFactor2;
		}
	}

	public virtual ObscuredFloat attack {
		get {
			// Result is (base attack + magic circle buff) times the status factor, e.g. (100 + 20)
			// * 1.5 = 180; origAttack gives the raw 100.
			return (mAtk + mMagicCircleBuffAtk) * statusAttackFactor;
		}
	}

	public override ObscuredFloat defence {
		get {
			// mDef comes from BattleObject; only the status factor is applied here, with none of
			// the buff fields.
			return mDef * statusDefenceFactor;
		}
	}

	public virtual ObscuredFloat criticalChance
	{
		get
		{
			return mCriticalChance;
		}
	}

	public virtual ObscuredFloat criticalDamage
	{
		get
		{
			return mCriticalDamage;
		}
	}

	public virtual ObscuredFloat recover
	{
		get
		{
			return mRec;
		}
	}

	public virtual ObscuredFloat attackHit
	{
		get
		{
			return mPassiveAttackHitPercent;
		}
	}

	public virtual ObscuredFloat ignoreAttck
	{
		get
		{
			return mPassiveIgnoreAttackPercent;
		}
	}

	// 主角的原数值
	public ObscuredFloat origMaxHP
	{
		// These orig getters return the stored base values with no buff or status factor, unlike
		// the virtual getters above.
		get {
			return mMaxHP;
		}
	}

	public ObscuredFloat origAttack
	{
		get {
			return mAtk;
		}
	}

	public ObscuredFloat origDefence
	{
		get {
			return mDef;
		}
	}

	public ObscuredFloat origRecover
	{
		get {
			return mRec;
		}
	}

	public ObscuredFloat origRangeFactor
	{
		get {
			return mRangeFactor;
		}
	}

	public ObscuredFloat origRangeFactor2
	{
		get {
			return mRangeFactor2;
		}
	}

	public ObscuredFloat origCriticalChance
	{
		get {
			return mCriticalChance;
		}
	}

	public ObscuredFloat origCriticalDamage
	{
		get {
			return mCriticalDamage;
		}
	}

	public ObscuredFloat currentFriction
	{
		get
		{
			return mCurrentFriction;
		}
	}

	public List<PassiveSkills> passiveList
	{
		get
		{
			// Created on first access, so callers that loop over passives never see null, even
			// before SetUp.
			if (mPassiveList == null) {
				mPassiveList = new List<PassiveSkills>();
			}
			return mPassiveList;
		}
	}

	public List<SkillServerData> passiveSkill
	{
		get
		{
			// Null until SetUp runs; after that it is a copy of the list passed in, or empty.
			return mPasSkill;
		}
	}

	public List<CoinsStatus> statusList
	{
		get
		{
			// Null until SetUp creates it; CheckInWater iterates it without a null check.
			return mStatusList;
		}
	}

	protected void SetUp(int theid, ObscuredInt attack, AttackType attackType, ObscuredFloat rangeFactor, ObscuredFloat rangeFactor2, ObscuredFloat theHP, ObscuredInt theDef, Nature.Element theElement, ObscuredInt theSize, int theCharacterID, ObscuredInt theRecover, List<SkillServerData> pasSkill)
	{
		// Item multipliers go back to neutral before anything else, so no item bonus from a
		// previous setup carries over.
		this.mPropsBuffAtkp = 1f; //道具加成
		this.mPropsBuffDefp = 1f; //道具加成
		this.mPropsBuffRcvp = 1f; //道具加成
		this.mPropsBuffRange1p = 1f; //道具加成
		this.mPropsBuffRange2p = 1f; //道具加成
		this.mPropsBuffCrip = 1f; //道具加成
		this.mPropsBuffCriDamagep =  1f; //道具加成

		// The base SetUp must run first, since the collider radius set next is read from mSize,
		// e.g. size 4 gives radius 1.
		SetUp(theid, (float)theHP, (int)theDef, theElement, (int)theSize);

		(mCollider as CircleCollider2D).radius = (float)mSize / 4f;

		mCharacterID = theCharacterID;

		mAtkType = attackType;

		mRangeFactor = rangeFactor;
		mRangeFactor2 = rangeFactor2;

		// The obscured int is unwrapped to int and then stored as a float.
		mAtk = (float)(int)attack;
		// Critical chance always starts at 0 here, whatever the caller passes.
		mCriticalChance = 0;
		mRec = (float)(int)theRecover;

		mStatusList = new List<CoinsStatus>();

		tempAttackAnimator.SetUp();

		// ResetReduce fills this new list, so it must be called after it is created.
		damageReduce = new List<float>(7);
		ResetReduce();

		displayController.SetFace(CoinsDisplayControl.FaceType.NORMAL);

		// The server skill list is copied, so later changes to the caller's list do not show up
		// here; a null argument leaves it empty.
		mPasSkill = new List<SkillServerData>();
		if (pasSkill != null) {
			mPasSkill.AddRange(pasSkill);
		}

		// Any passives added before setup are dropped by this new empty list.
		mPassiveList = new List<PassiveSkills>();
	}
		
	protected virtual void BeforeAttack()
	{
		
	}
	/// <summary>
	/// Ends at once when no attack landed. Otherwise it adds factor/100 from every afterAttackHeal
	/// passive and heals that fraction of recover. For example, factors 10 and 5 give 0.15, and
	/// with recover 200 that heals 30. Each passive's param must be a string-keyed dictionary or
	/// the cast fails.
	/// </summary>
	protected virtual void AfterAttack(int attackCount)
	{
		if (attackCount <= 0) {
			return;
		}

		float healFactor = 0;
		foreach (PassiveSkills passiveSkill in passiveList)
		{
			Dictionary<string, object> param = (Dictionary<string, object>)passiveSkill.param;
			if (param.ContainsKey("afterAttackHeal"))
			{
				Dictionary<string, object> pSkill = (Dictionary<string, object>)param["afterAttackHeal"];
				float factor = Parser.JsonParse<float>(pSkill["factor"]) / 100;
				healFactor += factor;
			}
		}

		if (healFactor > 0) {
			healFactor *= recover;
			ApplyHeal(healFactor, true);
		}
	}

	/// <summary>
	/// The angle is in degrees and gives the vector (sin(-a), cos(a)): 0 degrees gives (0, 1),
	/// straight up, and 90 degrees gives about (-1, 0), to the left. Despite the names, the first
	/// component is x.
	/// </summary>
	public void ToMove(ObscuredFloat angle, ObscuredFloat force)
	{
		float vertical = Mathf.Sin((float)angle * Mathf.PI / 180 * -1),
			horizontal = Mathf.Cos((float)angle * Mathf.PI / 180);

		Vector2 direction = new Vector2(vertical, horizontal);
		ToMove(direction, force);
	}

	public virtual void ToMove(Vector2 direction, ObscuredFloat force, bool selfMove = false)
	{
		// Speed is the direction's length times force, so direction should be normalised if force
		// alone is meant to set speed.
		Vector2 transformedDirection = direction * force;
		StartCoroutine(Move(transformedDirection, selfMove));
	}

	/// <summary>
	/// Empty in this class; only subclasses that override it react to flick input.
	/// </summary>
	public virtual void ToMove(Vector2 direction, ObscuredFloat force, ObscuredFloat flickTime, ObscuredBool leftUp, bool holdFlick = false)
	{
	}

	/// <summary>
	/// Runs as a coroutine and ends only when the body comes to rest. A stop status zeroes the
	/// movement, but the call still goes on to AfterMove.
	/// </summary>
	IEnumerator Move(Vector2 movement, bool selfMove)
	{
		BeforeMove();

		bool isStopStatus = (bool)CheckContainStatus(CoinsStatus.status.Stopped) || (bool)CheckContainStatus(CoinsStatus.status.Stopped_Dark) || (bool)CheckContainStatus(CoinsStatus.status.Stopped_Light);

		if (isStopStatus) {
			movement = new Vector2(0, 0);
		}

		#region 计算移动时的被动技能
		foreach (PassiveSkills passiveSkill in passiveList)
		{
			Dictionary<string, object> param = (Dictionary<string, object>)passiveSkill.param;
			if (param.ContainsKey("addMoveSpeed"))
			{
				Dictionary<string, object> pSkill = (Dictionary<string, object>)param["addMoveSpeed"];
				float vect = Parser.JsonParse<float>(pSkill.ContainsKey("vect") ? pSkill["vect"] : 0);
				// Each matching passive scales the movement that earlier passives already changed,
				// so two passives with vect 0.2 give 1.2 * 1.2 = 1.44 times the speed.
				movement += movement * vect;
			}
		}
		#endregion

		Rigidbody2D rb = GetComponent<Rigidbody2D> () as Rigidbody2D;
		// Hunter bosses are kinematic except while moving; this turns physics on, and it is turned
		// off again after the loop.
		if (this is CommonBoss && (this as CommonBoss).isHunterBoss) {
			rb.isKinematic = false;
		}

		// A teleport-type monster moving on its own teleports instead of sliding and skips the
		// velocity loop. A stopped one does not move at all.
		if (this is Monster && selfMove && (this as Monster).AI == Monster.AItype.Teleport) {
			if (!isStopStatus) {
				yield return StartCoroutine(teleport(movement, false));
			}
		} else {
			Heros hero = this as Heros;
			Monster monster = this as Monster;
			if (!isStopStatus) {
				mRigiBody.velocity = movement;
				if (hero != null) {
					hero.canFlyMod = true;
				}
			} else {
				if (hero != null) {
					hero.canFlyMod = false;
					mRigiBody.velocity = movement;
				}

				if (monster != null) {
					mRigiBody.velocity = movement;
				}
			}

			// Waiting one physics step lets the new velocity take effect before the loop tests for
			// rest.
			yield return new WaitForFixedUpdate();

			// The loop needs the speed to be exactly zero, and blackHole keeps it running even
			// when the body is still.
			while (rb.velocity.magnitude != 0 || blackHole) {
				OnMove();

				updateZ();

				yield return new WaitForFixedUpdate();
			}

			if (this is CommonBoss && (this as CommonBoss).isHunterBoss) {
				rb.isKinematic = true;
			}
		}
		#region 计算移动之后的被动技能

		AfterMove();

		#endregion
	}


	//影响数值
	//[36]碎岩冲锋（移动时获得攻击加成）
	//[37]移山巨神（移动时获得防御加成）
	//[38]鲲鹏（移动时获得回复加成）
	//[55]洪荒之眼（移动时获得攻击/防御/回复加成）
	public void passive_BuffByMove (float force) {
		// Each matching passive adds force times its value on every call, e.g. force 2 and atk 10
		// add 20 to mPassiveBuffAtk. Nothing here resets these sums. Range goes into both link
		// range fields, and the display range is refreshed only when range is non-zero.
		foreach (PassiveSkills passiveSkill in passiveList)
		{
			Dictionary<string, object> param = (Dictionary<string, object>)passiveSkill.param;
			if (param.ContainsKey("buffByMove"))
			{
				Dictionary<string, object> pSkill = (Dictionary<string, object>)param["buffByMove"];
				if (checkCanApplyPassive(this, pSkill)) {
					float atk = Parser.JsonParse<float>(pSkill.ContainsKey("atk") ? pSkill["atk"] : 0);
					float def= Parser.JsonParse<float>(pSkill.ContainsKey("def") ? pSkill["def"] : 0);
					float rcv = Parser.JsonParse<float>(pSkill.ContainsKey("rcv") ? pSkill["rcv"] : 0);
					float range = Parser.JsonParse<float>(pSkill.ContainsKey("range") ? pSkill["range"] : 0);
					mPassiveBuffAtk = mPassiveBuffAtk + (force * atk);
					mPassiveBuffDef = mPassiveBuffDef + (force * def);
					mPassiveBuffRec = mPassiveBuffRec + (force * rcv);

					mLinkBuffRange = mLinkBuffRange + (force * range);
					mLinkBuffRange2 = mLinkBuffRange2 + (force * range);
					showStatusIcon(0f, atk, def, rcv, 0f, 0f, range);

					if (range != 0) {
						UpdateDisplayRange();
					}

				}
			}
		}
	}
		
	protected virtual void BeforeMove()
	{
		
	}
	/// <summary>
	/// Called on each physics step of a move; overrides should call this base so the friction trace
	/// keeps running.
	/// </summary>
	protected virtual void OnMove()
	{
		MoveFrictionTrace();
	}
	protected virtual void AfterMove()
	{
		
	}

	public virtual void MoveAgain()
	{
	}

	/// <summary>
	/// Does nothing in MoveSceneController scenes. It looks at the first FlowerPowder or Fire
	/// status in the list, and on a sea tile it removes only that one status and plays its clear
	/// effect. If a piece has both, the one earlier in the list is removed.
	/// </summary>
	protected void CheckInWater()
	{
		if (mBattleScene as MoveSceneController != null)
		return;
		bool N = false;
		CoinsStatus currentFireStatus = null;
		// Loops over an array copy of the status list.
		foreach (CoinsStatus temp in mStatusList.ToArray()) {
			if (temp.theStatus == CoinsStatus.status.FlowerPowder) {
				N = true;
				currentFireStatus = temp;
				break;
			} else if (temp.theStatus == CoinsStatus.status.Fire) {
				N = true;
				currentFireStatus = temp;
				break;
			}
		}
		if (!N) return;
		int tileID = TempSceneController.GetInstance().mTileMap.GetTileIdAtPositionForSmartCity(transform.position);
		tk2dRuntime.TileMap.TileInfo info = TempSceneController.GetInstance().mTileMap.GetTileInfoForTileId(tileID);
		// Off the map there is no tile info, as in CheckInLava and AddLavaEffect.
		if (info != null && info.type == Stage.TileType.SEA) {
			if (currentFireStatus.theStatus == CoinsStatus.status.FlowerPowder) {
				RemoveStatus(CoinsStatus.status.FlowerPowder);
				StatisticController.GetInstance().AddToBattleStat(BattleStatName.Clean_Flower, 1);
				AttackEffectController.getInstance().playClearFlowerEffect(transform.position);
			} else if (currentFireStatus.theStatus == CoinsStatus.status.Fire) {
				RemoveStatus(CoinsStatus.status.Fire);
				AttackEffectController.getInstance().playClearFireStatus(transform.position);
			}
		}
	}

	/// <summary>
	/// Returns true only on a lava tile. Lava damage is applied only while the burning effect is
	/// missing or hidden, so staying on lava with the effect showing does no more damage. A
	/// non-lava tile hides the effect. With no tile info, the effect keeps its state and the method
	/// returns false.
	/// </summary>
	public virtual bool CheckInLava()
	{
		if (mBattleScene as MoveSceneController != null)
		return false;

		int tileID = TempSceneController.GetInstance().mTileMap.GetTileIdAtPositionForSmartCity(transform.position);

		tk2dRuntime.TileMap.TileInfo info = TempSceneController.GetInstance().mTileMap.GetTileInfoForTileId(tileID);
		if (info != null)
		{
			if (info.type == Stage.TileType.LAVA)
			{
				if (this as Heros != null)
				{
					StatisticController.GetInstance().AddToBattleStat(BattleStatName.Land_On_Lava, 1);
				}

				if( burningEffect == null || !burningEffect.activeSelf )
				{
					LavaDamage(Stage.LavaDamage);
				}
				AttackEffectController.getInstance().playLavaEffect(this.transform.position);

				if (burningEffect == null)
				{
					Transform burnObj = SceneResources.GetInstance().GetBurningEffect();
					burnObj.name = "Status_Burning";
					// The effect grows with size: size 2 gives a scale of 2 * 0.2 + 0.6 = 1.0.
					float sizeValue = (float)cSize * 0.2f + 0.6f;
					burnObj.transform.parent = this.transform;
					// A local z of -1 places the effect in front of the piece's sprite.
					burnObj.transform.localPosition = new Vector3(0, 0, -1);
					burnObj.transform.localScale = new Vector3(sizeValue, sizeValue, 1f);
					burningEffect = burnObj.gameObject;
				}
				else
				{
					burningEffect.SetActive(true);
				}

				return true;
			}
			else 
			{
				if (burningEffect != null) {
					burningEffect.SetActive(false);
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Shows or hides the burning effect and counts the hero statistic like CheckInLava, but deals
	/// no lava damage and returns nothing.
	/// </summary>
	public virtual void AddLavaEffect()
	{
		if (mBattleScene as MoveSceneController != null)
		return;
		int tileID = TempSceneController.GetInstance().mTileMap.GetTileIdAtPositionForSmartCity(transform.position);
		tk2dRuntime.TileMap.TileInfo info = TempSceneController.GetInstance().mTileMap.GetTileInfoForTileId(tileID);

		if (info != null)
		{
			if (info.type == Stage.TileType.LAVA)
			{
				if (this as Heros != null)
				{
					StatisticController.GetInstance().AddToBattleStat(BattleStatName.Land_On_Lava, 1);
				}

				AttackEffectController.getInstance().playLavaEffect(this.transform.position);

				if (burningEffect == null)
				{
					Transform burnObj = SceneResources.GetInstance().GetBurningEffect();
					burnObj.name = "Status_Burning";
					float sizeValue = (float)cSize * 0.2f + 0.6f;
					burnObj.transform.parent = this.transform;
					burnObj.transform.localPosition = new Vector3(0, 0, -1);
					burnObj.transform.localScale = new Vector3(sizeValue, sizeValue, 1f);
					burningEffect = burnObj.gameObject;
				}
				else
				{
					burningEffect.SetActive(true);
				}
			}
			else
			{
				if (burningEffect != null)
				{
					burningEffect.SetActive(false);
				}
			}
		}
	}
}
