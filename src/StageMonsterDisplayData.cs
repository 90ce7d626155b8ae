/*
 * Holds one monster's displayed stats and drop list for a stage. The empty constructor keeps level
 * 1 and an empty reward list, and the full one sets every field.
 */
using System;
using System.Collections.Generic;

/// <summary>A monster shown in a stage's info: its stats and possible drops.</summary>
[Serializable]
public class StageMonsterDisplayData
{
	public int stageID;
	public int monsterID;
	public float hp;
	public int attack;
	public int def;
	public int recover;
	public int monsterNo;
	public int cardID;
	public int level = 1;
	public List<RewardSyncData> rewards = new List<RewardSyncData>();

	public StageMonsterDisplayData()
	{
	}

	public StageMonsterDisplayData(int stageID, int monsterID, float hp, int attack, int def, int recover, int monsterNo, int cardID, int level, List<RewardSyncData> rewards)
	{
		this.stageID = stageID;
		this.monsterID = monsterID;
		this.hp = hp;
		this.attack = attack;
		this.def = def;
		this.recover = recover;
		this.monsterNo = monsterNo;
		this.cardID = cardID;
		this.level = level;
		// A null list becomes empty, so rewards is never null after this constructor.
		this.rewards = rewards ?? new List<RewardSyncData>();
	}
}
