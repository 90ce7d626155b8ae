/*
 * Runs a stationary boss that pulls heroes in its circular range toward itself each turn and then
 * ends its round. During the monster loop, heroes that hit it take water damage and are frozen. It
 * ignores every status and kills itself once its life counter drops below zero; save and load keep
 * the counter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class IcePellets : Boss {
	/// <summary>
	/// Decremented on each EndSelfRound. From 3 it passes 2, 1, 0 and -1, so the boss dies on the
	/// fourth round end.
	/// </summary>
	private int lifeCirle = 3;
	
	protected override IEnumerator MonsterAction (bool isActionAgain = false)
	{
		BattleUIController.getInstance().setMonsterTurn(true);

		mDisplayController.DisplayCanAttack ();
		yield return new WaitForSeconds(0.2f);
		StartCoroutine (pullControl ());
	}

	private IEnumerator pullControl(){
		List<BattleObject> objlList = CheckObjectInRange_Circle (TempSceneController.GetInstance ().getCanAttackHeroList ());
		List<Heros> pullControl = Common.convertBattleObjectToHero(objlList);
		attackEffectController.playBossPullFrozen (this.transform.position);

		float force = 10.0F;
		foreach (Heros hero in pullControl) {
			if (hero != null && !hero.isDie()) {
				Vector3 targetPos = this.transform.position - hero.transform.position;
				// Pull strength is the distance minus a quarter of each coin size, times 10. At
				// distance 6 with both sizes 4, that is (6 − 1 − 1) × 10 = 40.
				float distance = (Vector3.Distance (this.transform.position, hero.transform.position) - hero.coinSize/4 - coinSize/4) * force;
				hero.KnockedBack (targetPos.normalized, distance);
			}
		}

		yield return new WaitForSeconds (BattleFieldCamera.getInstance().monsterUseSkill(this, objlList) + 0.2F);

		mDisplayController.HideCanAttack ();
		StartCoroutine (CheckLifeCircle ());
	}

	private IEnumerator CheckLifeCircle(){
		yield return new WaitForSeconds(0.5f);
		EndSelfRound ();
	}

	public override void AddStatus (Coins Adder, CoinsStatus.status statuID, int remain = 3) {}
	
	public override void AddStatus (Coins Adder, CoinsStatus.status statuID, SuperSkillStatus superSkillStatus, 
	                                Nature.Element element = Nature.Element.NONE, bool ignoreEffect = false){}


	public override void EndSelfRound ()
	{
        print("EndSelfRound");
        base.EndSelfRound ();
		this.lifeCirle --;
		if (this.lifeCirle < 0) {
			this.Killed ();
			// Removed from the scene controller's monster list right after being killed.
			TempSceneController.GetInstance().monstersList.Remove(this);
		}
	}

	protected override void OnColiEffect (Collision2D coll)
	{
		//被撞到的是Mob
		base.OnColiEffect (coll);
		Coins collCoin = coll.gameObject.GetComponent<Coins> ();
		// Only collisions during the monster loop deal water damage and freeze the hero or hero
		// NPC for 3.
		if (collCoin != null && mBattleScene.roundState == BattleProcess.RoundStates.MONSTERLOOP) {
			if (collCoin.battleObjectType == BattleObjectType.HERO  || collCoin.battleObjectType == BattleObjectType.HERO_NPC) {
				collCoin.Attacked(Nature.Element.WATER, mAtk, false, false, true);
				collCoin.AddStatus (this, CoinsStatus.status.Frozen, 3);
			}
		}
	}

	#region Save & Load
	public override BattleObjectData save (){
		BattleObjectData theData = base.save ();
		// Builds a fresh bossData list with one entry to hold the counter.
		theData.bossData = new List<BossData>();
		theData.bossData.Add (new BossData ());
		
		theData.bossData [0].i1 = lifeCirle;
		
		return theData;
	}
	public override void load(BattleObjectData data)
	{
		base.load (data);
		lifeCirle = data.bossData [0].i1;
	}
	#endregion
}
