/*
 * Runs a boss that cycles over three turns: a normal move or attack, then a fan-shaped skill
 * charge aimed at the closest hero, then a water fan burst. The useSkill and skillInCharge flags
 * choose the phase in MonsterAction. MonsterSkillSetUp starts ReadySkill to aim and show the fan,
 * and BurstSkill plays hit effects, deals damage and ends the round. Regular hits knock targets
 * back, and useSkill survives save and load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class Isabella : Boss {

	/// <summary>
	/// When false, the next turn is a regular move or attack; when true, the boss charges or
	/// bursts.
	/// </summary>
	public bool useSkill;
	
	protected override IEnumerator MonsterAction (bool isActionAgain = false)
	{
		BattleUIController.getInstance().setMonsterTurn(true);
		yield return new WaitForSeconds(0.5f);
		
		if(useSkill){
			if (skillInCharge) {
				BossSkillCharge.gameObject.SetActive (false);
				
				StartCoroutine(BurstSkill());
				
				skillInCharge = false;
				// Both flags clear, so the next turn is a regular one again.
				useSkill = false;
			}else if (!skillInCharge) {
				yield return new WaitForSeconds(MonsterSkillSetUp());
				
				// Charge turns end here without attacking, and the burst comes next turn.
				skillInCharge = true;
				
				EndSelfRound ();
			}
		}else{
			// Set first so the following turn enters the skill branch.
			useSkill = true;
			SearchCloestHero();
			
			if(lockon != null)
			{
				BattleUIController.getInstance().setMonsterTurn(true);
				mDisplayController.DisplayCanAttack();
				yield return new WaitForSeconds(0.2f);
				
				Vector3 moveDir = lockon.transform.position - transform.position;
				Vector2 moveDir2 = new Vector2(moveDir.x,moveDir.y);
				
				StartCoroutine(MonsterMove(0.1f, moveDir2, false));
			}else{
				yield return new WaitForSeconds(0.2f);
				StartCoroutine(ProgressMonsterAttack(false));
			}
		}
	}
	
	protected override void afterReportDoDamageOn(BattleObject target, bool isCri, bool isBlock){
		// Every damage this boss reports knocks the target back with power 25.
		knockBackHero (25, isCri, isBlock, target);
	}
	
	protected override ObscuredFloat MonsterSkillSetUp (){		
		skillLockHero = true;

		StartCoroutine(ReadySkill ());
		
		return 2.5F;
	}
	
	protected IEnumerator ReadySkill(){
		Heros aimHero = FindClosetHero ();
		Vector3 dir = Vector3.zero;
		if (aimHero != null) {
			dir = (aimHero.transform.position - transform.position).normalized;
		}
		
		// The Atan2 angle minus 90 is wrapped into 0..360, then floored to a multiple of 10.
		// Direction (1,1) gives 45 − 90 = −45, which wraps to 315 and floors to 310. With no hero,
		// the zero direction gives 270.
		float angle = Mathf.Atan2 (dir.y, dir.x) * Mathf.Rad2Deg - 90;
		if (angle > 360)
			angle -= 360;
		else if (angle < 0)
			angle += 360;
		angle = (int)angle/10*10;
		SetUpRangeDisplay (SuperSkillRangeType.FAN, 45, angle);
		showSkillRange (false);
		
		List<BattleObject> heroList = CheckObjectInRange_Fan (GetHeroInBattleObject());
		// The camera wait is doubled for the charge.
		yield return new WaitForSeconds (BattleFieldCamera.getInstance().monsterUseSkill (this, heroList) * 2);
		
		BossSkillCharge.gameObject.SetActive (true);
		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/Character Charge/charge_water", 0f, false);

		yield return new WaitForSeconds (1.5f);
		showSkillRange (true);
		BossSkillCharge.gameObject.SetActive (false);
	}
	
	protected override IEnumerator BurstSkill(){
		List<BattleObject> attackList = CheckObjectInRange_Fan (GetHeroInBattleObject());
		yield return new WaitForSeconds (BattleFieldCamera.getInstance().monsterUseSkill (this, attackList));
		showSkillRange (false);
		// Rotates the burst effect to currentAngle.
		BossSkillAction.localRotation = Quaternion.Euler (0, 0, currentAngle);
		BossSkillAction.gameObject.SetActive (true);

		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/waterFan_5_L", 0f, false);
		
		// Hit effects and damage both start after 1 second and run in parallel.
		StartCoroutine(HitHero(1, attackList));
		StartCoroutine(DamageHero(1, attackList));
		
		yield return new WaitForSeconds(1);

		AudioController.Play("Sounds/SFX Master/ogg/GamePlay/Special Skills/000 General Boss Parameters/boss_skill_bullet_hurt", 0f, false);

		yield return new WaitForSeconds(1);

		BossSkillCharge.gameObject.SetActive (false);
		BossSkillAction.gameObject.SetActive (false);
      
		ReleaseAllAim();

		//結束自己的回合
		yield return 0;
        EndSelfRound();
	}

	protected override IEnumerator DamageHero(float delayTime, List<BattleObject> targetList){
		yield return new WaitForSeconds (delayTime);
		float doDamage;

		for(int i=0; i<targetList.Count; i++)
		{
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

	protected IEnumerator HitHero (float delayTime, List<BattleObject> targetList) {
		yield return new WaitForSeconds (delayTime);

		foreach (Heros hero in targetList) {
			
			// Reuses an existing Bullet_Hit child, or takes a new effect from SceneResources and
			// parents it to the hero; one hero is handled every 0.1 s.
			Transform effect = hero.transform.Find("Bullet_Hit");
			if(effect != null){
				effect.gameObject.SetActive(true);
			}else{
				effect = SceneResources.GetInstance().GetBulletHitEffect();
				effect.name = "Bullet_Hit";
				effect.transform.parent = hero.transform;
				effect.localPosition = new Vector3(0,0,0);
			}
			
			yield return new WaitForSeconds (0.1f);
		}
		yield return new WaitForSeconds (1);

		// All effects hide together one second after the last one appears.
		foreach (Heros hero in targetList) {
			Transform effect = hero.transform.Find("Bullet_Hit");
			effect.gameObject.SetActive(false);
		}
	}

	protected override ObscuredBool FindHeroInSkillRange(BattleObject theObject){
		return CheckObjectInRange_Fan (theObject);
	}
	#region Save & Load
	public override BattleObjectData save (){
		BattleObjectData theData = base.save ();
		BossData bossData = theData.bossData [0];
		
		bossData.b1 = useSkill;
		
		return theData;
	}
	public override void load(BattleObjectData data)
	{
		base.load (data);
		
		BossData bossData = data.bossData [0];
		
		useSkill = bossData.b1;
	}
	#endregion
}
