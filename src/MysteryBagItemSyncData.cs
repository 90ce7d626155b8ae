using System;
using System.Collections.Generic;

/// <summary>One possible content of a mystery bag.</summary>
[Serializable]
public class MysteryBagItemSyncData
{
	public int mysteryBagItemID;
	public int mysteryBagID;
	public Stage.RewardType type;
	public int value;
	public int level;
	public float rate;
}
