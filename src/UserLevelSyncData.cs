using System;
using System.Collections.Generic;

/// <summary>The exp a player level requires, and what it brings.</summary>
[Serializable]
public class UserLevelSyncData
{
	public int level;
	public int requireExp;
	public int maxAp;
	public int cost;
	public int friendSlot;
}
