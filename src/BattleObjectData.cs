/*
 * Plain serializable record of one battle unit's state with no logic beyond the constructor. The
 * meaning of each field is set by the code that writes and reads it. One group of fields is shared
 * by all units: position, scale, death point, HP, lock and aim flags, the Coins slots and the
 * status lists. The other groups are filled only for heroes, only for monsters, or only for bosses
 * and summons, and stay at their defaults for other units.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of one battle unit (hero, monster, boss, summon, bomb, props ...), written by
/// BattleObject.save and its overrides and read back by load. The cf slots hold the Coins buff
/// values, each slot always read back into the same field.
/// </summary>
[Serializable]
public class BattleObjectData
{
	public float x;
	public float y;
	public float sx;
	public float sy;
	/// <summary>
	/// The point where the unit died, kept as three separate floats so the record stays plain
	/// serializable values.
	/// </summary>
	public float mWhereIDiedX;
	public float mWhereIDiedY;
	public float mWhereIDiedZ;
	public float mHP;
	public bool mSurival;
	public float mCoinStatuFriction;
	public bool lockStatus;
	public bool lockStatus2;
	public bool inAim;
	public int id;
	public bool active;

	// Coins values (see Coins.save)
	public float cf1;
	public float cf2;
	public float cf3;
	public float cf4;
	public float cf5;
	public float cf6;
	public float cf7;
	public float cf8;
	public float cf9;
	public float cf10;
	public float cf11;
	public float cf12;
	public float cf13;
	public float cf14;
	public float cf15;
	public float cf16;
	public float cf17;
	public float cf18;
	public float cf19;
	public float cf20;
	public float cf21;
	public float cf22;
	public float cf23;
	public float cf24;
	public float cf25;
	public float cf26;
	public float cf27;
	public float cf28;
	public float cf29;
	public float cf30;
	public float cf31;
	public float cf32;
	public float cf33;
	public float cf34;
	public float cf35;
	public float cf36;
	public float cf37;
	public float cf38;
	public float cf39;
	public float cf40;
	public float cf41;
	public float cf42;
	public float cf43;
	public float cf44;
	public float cf45;
	public float cf46;
	public float cf47;
	public float cf48;
	public float cf49;
	public float cf50;
	public float cf51;
	public float cf52;
	public float cf53;
	public float cf54;
	public float cf55;
	public float cf56;
	public float cf57;
	public float cf58;
	public float cf59;
	public float cf60;
	public float cf61;
	public float cf62;
	public List<float> cfList1;
	public List<float> cfList2;

	public List<CoinsStatusData> status;
	public bool spawned;
	public bool spawned2;
	public List<HiddenCoinValueData> hiddenCoinValue;

	// Heros
	public int sp;
	/// <summary>
	/// Hero turn state: whether the hero already acted, may move again or skips its turn, plus its
	/// super-skill cooldown.
	/// </summary>
	public bool actioned;
	public bool moveAgain;
	public bool skipTurn;
	public int superSkillCd;
	public bool canFlyMod;
	public int hitCount;
	public bool isHyper;
	public bool buffnextround;

	// Monster
	public int remainRound;
	public bool skillInCharge;
	public bool skillLockHero;
	public float currentAngle;
	public int callMonsterID;
	public bool isAutoSpawn;
	public List<int> attackedMeHeroId;
	public List<int> attackedMeCount;

	// Boss kinds and summons
	public List<BossData> bossData;
	public List<CommonBossData> commonBossData;
	public List<SummonData> summonData;

	/// <summary>
	/// Every list starts empty, so a newly created record has lists to add to rather than nulls.
	/// </summary>
	public BattleObjectData()
	{
		cfList1 = new List<float>();
		cfList2 = new List<float>();
		status = new List<CoinsStatusData>();
		hiddenCoinValue = new List<HiddenCoinValueData>();
		bossData = new List<BossData>();
		commonBossData = new List<CommonBossData>();
		summonData = new List<SummonData>();
		attackedMeHeroId = new List<int>();
		attackedMeCount = new List<int>();
	}
}
