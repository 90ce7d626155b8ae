/*
 * Runs a boss attachment that enters hidden, finds the battle's boss-type monster, parents itself
 * to it and registers with it as a CommonBoss. StartEffect does this setup, then shows a trimmed
 * HP bar and reports wave entry; if no boss is found, the part deactivates and stops. It never
 * acts on its turn and accepts statuses only from itself. When killed, it switches the boss to
 * shape 2 and marks it broke.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class HunterBossPart : Monster {

	/// <summary>
	/// The boss found in StartEffect; it stays null when none exists, and AfterKilled casts it to
	/// CommonBoss.
	/// </summary>
	Monster Boss;

	public override void SetUp (int theid, ObscuredFloat searchDist, ObscuredFloat roundFactor, ObscuredInt attack, Coins.AttackType attackType, 
      ObscuredFloat rangeFactor, ObscuredFloat rangeFactor2, ObscuredFloat theHP, ObscuredInt theDef, //damage
		Nature.Element theElement, ObscuredInt theSize, int theCharacterID,
		List<RewardServerData> rewardList, ObscuredFloat skillCDFactor, ObscuredBool amIBoss, ObscuredInt theRecover, float movement, int theAI, List<SkillServerData> pasSkill, 
		Dictionary<string, object> param, int rarity = (int)0, string name = "", string des = "") {

		base.SetUp (theid, searchDist, roundFactor, attack, attackType, rangeFactor, rangeFactor2, theHP, theDef, //damage
				theElement, theSize, theCharacterID, rewardList, skillCDFactor, amIBoss, theRecover, movement, theAI, pasSkill, param, rarity, name, des);

		// The first child stays hidden until StartEffect shows it.
		transform.GetChild (0).gameObject.SetActive (false);
	}
	
	public override void BeforeStartEffect(bool waveEnter = false, float delay = 0) {
		gameObject.SetActive (true);
		base.BeforeStartEffect (waveEnter, delay);
	}

	public override IEnumerator StartEffect(bool waveEnter = false, float delay = 0) {
		if (delay > 0) {
			Vector3 fromScale = transform.localScale;
			// Zero scale keeps the part invisible through the entry delay, and the saved scale is
			// restored afterward.
			transform.localScale = new Vector3 (0, 0, 0);
			yield return new WaitForSeconds (delay);
			transform.localScale = fromScale;
		}

		yield return new WaitForSeconds (1.15F);
		transform.GetChild (0).gameObject.SetActive (true);
		displayController.CoinFaceSprite.enabled = false;
		float STARTEFFECTDELAY = 0.35F;
		float STARTEFFECTTIME = 0.5F;

		// Every boss-type monster is visited, so when there are several, the last one becomes Boss
		// and parent.
		foreach (Monster monster in mBattleScene.monstersList) {
			if (monster.battleObjectType == BattleObjectType.BOSS) {
				transform.position = monster.transform.position;
				transform.SetParent (monster.transform);
				Vector3 pos = new Vector3(0,0,-1);
				Boss = monster;
				(Boss as CommonBoss).setHunterBossPart(this);
				if (AI == AItype.HunterBossPart_Transform) {
					// The Transform variant gets AttackNoDamage for 99999 rounds. The status
					// passes the AddStatus filter because the part adds it to itself.
					AddStatus (this, CoinsStatus.status.AttackNoDamage, 99999);
					(Boss as CommonBoss).getHunterBossPart().gameObject.SetActive (true);
				} else {
					(Boss as CommonBoss).getHunterBossPart().gameObject.SetActive (false);
				}
				// Moves the part one unit toward negative z from the boss's position.
				transform.position += pos;
			}
		}
		if (Boss == null) {
			gameObject.SetActive (false);
			yield break;
		}

		yield return new WaitForSeconds (STARTEFFECTDELAY + STARTEFFECTTIME);
		
		HpBar.gameObject.SetActive (true);
		HpBar.remainText.transform.parent.gameObject.SetActive (false);
		HpBar.transform.localPosition = new Vector3 (0, -0.5F, 0);

		setupDefaultStatus();

		if (waveEnter) {
			mBattleScene.ReportOneMonsterEnteredWave ();
		}

		AfterStartEffect ();
	}

	public override void AddStatus (Coins Adder, CoinsStatus.status statuID, int remain = 3) {
		// Statuses from any other adder are dropped.
		if (Adder != this)
				return;
		base.AddStatus (Adder, statuID, remain);
	}

	public override void AddStatus (Coins Adder, CoinsStatus.status statuID, SuperSkillStatus superSkillStatus, 
	                                Nature.Element element = Nature.Element.NONE, bool ignoreEffect = false) {
		if (Adder != this)
			return;
		base.AddStatus (Adder, statuID,superSkillStatus, element, ignoreEffect);

	}

	public override void StartSelfRound () {
		// Ends its round at once, so the part never acts.
		EndSelfRound ();
	}

	public override void PlayHurtAnimation ()
    {
    }

	protected override void BeforeKilled() {
        print("BeforeKilled");
        mSurival = false;
	}

	protected override void AfterKilled() {
        print("AfterKilled");
		(Boss as CommonBoss).shapeID = 2;
		(Boss as CommonBoss).setBossShape (2, false);
		(Boss as CommonBoss).isBroke = true;

		(Boss as CommonBoss).getHunterBossPart().gameObject.SetActive (false);
	}

}
