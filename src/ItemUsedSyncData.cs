using System;
using System.Collections.Generic;

/// <summary>How many of a battle item the player used today.</summary>
[Serializable]
public class ItemUsedSyncData
{
	public Stage.RewardType type;
	public int count;
	public string date = string.Empty;
}
