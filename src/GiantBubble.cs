/*
 * Runs a boss that charges a growing bubble over its turns and then bursts it, damaging heroes in
 * its range and pushing every living hero away. MonsterAction either bursts a pending charge or
 * starts a new one through MonsterSkillSetUp, first moving toward the closest hero when none is in
 * range. MonsterSkillSetUp starts SkillCDAction, which grows the bubble through bubbleGrow.
 * BurstSkill always ends the round itself, while SkillCDAction ends it only when mRemainRound is
 * at least 1. The skillInCharge flag and chargeScale carry the charge across turns and through
 * save and load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class GiantBubble : Boss {

	/// <summary>
	/// Target scale for the charge effect; SkillCDAction sets it, bubbleGrow animates toward it,
	/// and save and load keep it.
	/// </summary>
	private float chargeScale;
	
	protected override IEnumerator MonsterAction (bool isActionAgain = false)
	{
		BattleUIController.getInstance().setMonsterTurn(true);
		yield return new WaitForSeconds(0.5f);

		// A charge started on an earlier turn bursts now, and BurstSkill ends the round.
		if (skillInCharge) {
			BossSkillCharge.gameObject.SetActive (false);

			StartCoroutine(BurstSkill());

			skillInCharge = false;
		} else if (!skillInCharge) {
			ResetRemainSkillCD();

			// Each call to this overload also runs UpdateRemainSkillCD.
			List<BattleObject> attackList = FindHeroInSkillRange ();

			//如果技能範圍沒有小可愛則移動
			if (attackList.Count == 0) {
				BattleFieldCamera.getInstance().objectMove(this);
				yield return new WaitForSeconds(0.1f);

				AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Characters/character_swipe", 0f, false);

				Heros hero = FindClosetHero ();
				Vector3 moveDir = Vector3.zero;
				if (hero != null) {
					moveDir = hero.transform.position - transform.position;
				}

				// Move power grows with the distance ratio raised to the power 1.25, is clamped to
				// 0.01..1 and is scaled by 30. For a hero at half of searchDistance, 0.5^1.25 ≈
				// 0.42 gives about 12.6. With no hero, the zero vector gives the floor value of
				// 0.3.
				float movePower = Mathf.Min (1, Mathf.Max (Mathf.Pow (moveDir.magnitude / searchDistance, 1.25f), 0.01f)) * 40f * 0.75f;

				ToMove (moveDir.normalized, movePower);

				yield return new WaitForSeconds(0.1f);

				// Waits until all monsters have stopped, so the skill starts from the final
				// position.
				while (mBattleScene.CheckAllSteadyMonsterMove() == false)
					yield return new WaitForSeconds(0.3f);
			}
			
			//技能!!
			yield return new WaitForSeconds(MonsterSkillSetUp());

			// While rounds remain, the charge carries over and SkillCDAction ends the round;
			// otherwise the bubble bursts on this same turn.
			if (mRemainRound >= 1)
				yield break;

			BossSkillCharge.gameObject.SetActive (false);
			
			StartCoroutine(BurstSkill());
			
			skillInCharge = false;
		}
	}
	
	protected List<BattleObject> FindHeroInSkillRange(){
		List<Heros> allList = mBattleScene.heroesList;
		List<BattleObject> attackList = new List<BattleObject>();
		foreach(Heros hero in allList)
		{
			if(hero != null && hero.enabled == true && hero.surival == true &&  hero.gameObject.activeSelf == true &&
			   Ranger.CheckInRange(rangeFactor2, transform.position, hero.transform.position, hero.coinSize))
			{
				attackList.Add(hero);
			}
		}
		// Runs on every lookup, so both MonsterAction and BurstSkill update the remaining
		// cooldown.
		UpdateRemainSkillCD ();
		
		return attackList;
	}
	
	protected override ObscuredBool FindHeroInSkillRange(BattleObject theObject){
		if (theObject == null || theObject.surival == false)
			return false;

		if(Ranger.CheckInRange(rangeFactor2, transform.position, theObject.transform.position, theObject.coinSize))
			return true;

		return false;
	}
	
	protected override ObscuredFloat MonsterSkillSetUp (){
		SetUpRangeDisplay (SuperSkillRangeType.CIRCLE, 0, 0 );
		showSkillRange (false);

		skillLockHero = true;
		skillInCharge = true;
		
		// Resets the charge and shrinks the effect to zero, so bubbleGrow starts from nothing.
		chargeScale = 0;

		BossSkillReady.gameObject.SetActive(true);
		BossSkillCharge.gameObject.SetActive (true);

		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Boss Babu Skills/boss_skill_babo_charge", 0f, false);
		BossSkillCharge.transform.localScale = new Vector3(0, 0, 1);
		
		showSkillRange (true);
		
		StartCoroutine (SkillCDAction ());
		// MonsterAction waits this many seconds before it checks mRemainRound.
		return 2.2F;
	}

	protected override IEnumerator SkillCDAction()
	{
		if (skillInCharge == true) {
			//show skill cast ani
			yield return new WaitForSeconds (BattleFieldCamera.getInstance().monsterUseSkill (this, new List<BattleObject>()));
			
			// The first growth of a fresh charge gets an extra 0.6 second pause.
			if(chargeScale == 0)
				yield return new WaitForSeconds (0.6f);
		
			int targetSize = (int)remainRound;
			if(targetSize <1) targetSize = 1;
			// Bubble size is inversely proportional to the remaining rounds, with remainRound
			// truncated and floored at 1. With remainRound 2 and rangeFactor 10 it is 1/2 × 0.7 =
			// 0.35.
			chargeScale = 1.0F / targetSize * (0.07F * rangeFactor);
			bubbleGrow();
			yield return new WaitForSeconds(1);
		}

		//結束自己的回合
		yield return 0;
		if (mRemainRound >= 1)
            EndSelfRound();
	}
	
	public void bubbleGrow(){
		Animation anim = BossSkillCharge.GetComponent<Animation>();
		
		// Removing the old clip lets the same name be reused on each growth.
		if(anim.GetClip("anim")!=null)
			anim.RemoveClip("anim");
		
		float fromX = BossSkillCharge.transform.localScale.x;
		float fromY = BossSkillCharge.transform.localScale.y;
		
		AnimationCurve curveX = new AnimationCurve();
		AnimationCurve curveY = new AnimationCurve();
		
		// The curves start from the current scale, so each growth continues from where the last
		// one stopped. They reach 80% of the target at 0.8 s and the full target at 1 s.
		curveX.AddKey(0.0F, fromX);
		curveX.AddKey(0.8F, chargeScale * 0.8F);		
		curveX.AddKey(1.0F, chargeScale);

		curveY.AddKey(0.0F, fromY);
		curveY.AddKey(0.8F, chargeScale * 0.8F);		
		curveY.AddKey(1.0F, chargeScale);
		
		AnimationClip clip = new AnimationClip();
		clip.legacy = true;
		
		clip.SetCurve("", typeof(RectTransform), "localScale.x", curveX);
		clip.SetCurve("", typeof(RectTransform), "localScale.y", curveY);
		
		anim.AddClip(clip, "anim"); // Make sure that the clipName doesn't macth with the default clip name
		anim.Play("anim");

		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Boss Babu Skills/boss_skill_babo_bubble_grow", 0f, false);
	}

	protected override IEnumerator BurstSkill(){
	
		List<Heros> heroesList = mBattleScene.heroesList;
		List<BattleObject> cameraList = new List<BattleObject>();
		
		foreach(Heros hero in heroesList)
		{
			if(hero != null && hero.enabled == true && hero.surival == true &&  hero.gameObject.activeSelf == true)
				cameraList.Add(hero);
		}
		
		yield return new WaitForSeconds (BattleFieldCamera.getInstance().monsterUseSkill (this, cameraList));
		BossSkillAction.gameObject.SetActive (true);

		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Boss Babu Skills/boss_big_babu_explore", 0f, false);

		yield return new WaitForSeconds(0.5f);
		showSkillRange (false);
		// Range is checked again at the moment of the burst, not when the charge began.
		List<BattleObject> attackList = FindHeroInSkillRange ();
		
		StartCoroutine(DamageHero(0.1f, attackList));
		// The push covers every living hero, not only those in range.
		StartCoroutine(PushHero(0.1f, mBattleScene.heroesList));
		
		yield return new WaitForSeconds(1.5f);
		
		BossSkillReady.gameObject.SetActive(false);
		BossSkillCharge.gameObject.SetActive (false);
		BossSkillAction.gameObject.SetActive (false);
		
		ReleaseAllAim();

		//結束自己的回合
		yield return 0;
        EndSelfRound();
	}
	
	protected IEnumerator PushHero(float delayTime, List<Heros> targetList){
		yield return new WaitForSeconds (delayTime);
		
		foreach(Heros hero in targetList)
		{
			if(hero != null && hero.enabled == true && hero.surival == true &&  hero.gameObject.activeSelf == true){
				Vector3 target = hero.transform.position - transform.position;
				float distance = Vector3.Distance (transform.position, hero.transform.position);
				// Knockback falls off linearly with distance and stops at 20 units: a hero 5 units
				// away gets 15, and one 25 units away gets 0.
				hero.KnockedBack (target.normalized, 20 -  distance < 0 ? 0 : 20 - distance);
			}
		}
	}
	
	protected override IEnumerator DamageHero(float delayTime, List<BattleObject> targetList){
		yield return new WaitForSeconds (delayTime);
		float doDamage;
		
		for(int i=0; i<targetList.Count; i++)
		{
			// Damage is computed before the survival check; Coins targets take half damage and
			// report whether they blocked.
			doDamage = Nature.ElementEffectDamage(this, targetList[i], (float)attack);
			
			if(targetList[i].surival == true)
			{
				bool isBlock = false;
				if (targetList[i] is Coins)
				{
					isBlock = (targetList[i] as Coins).isBlock();
					doDamage = doDamage * 0.5F;
				}
				
				targetList[i].Attacked(this, doDamage, false, isBlock, true);
			}
		}
	}
	
	/// <summary>
	/// Does nothing, so the base behaviour never runs for this boss.
	/// </summary>
	public override void onTouchShowBase (bool show)
	{
		return;
	}
	#region Save & Load
	public override BattleObjectData save (){
		BattleObjectData theData = base.save ();
		// Indexing element 0 requires base.save to have filled bossData with at least one entry.
		BossData bossData = theData.bossData [0];
		
		bossData.f1 = chargeScale;
		
		return theData;
	}
	public override void load(BattleObjectData data)
	{
		base.load (data);
		
		BossData bossData = data.bossData [0];
		
		chargeScale = bossData.f1;

		// A saved charge in progress is shown again and regrown from the current scale to the
		// restored chargeScale.
		if (skillInCharge == true) {
			BossSkillCharge.gameObject.SetActive(true);
			bubbleGrow();
		}
	}
	#endregion
}
