using System;
using System.Collections.Generic;

/// <summary>A row of the reward table: what a reward gives (type, value, and for heroes and equipment the level in parameter).</summary>
[Serializable]
public class RewardSyncData
{
	public int rewardID;
	public Stage.RewardType type;
	public int value;
	public int amount = 1;
	// The reward's settings as JSON text, and the same read into parameter.
	public string param = string.Empty;
	public RewardParameter parameter = new RewardParameter();
}
