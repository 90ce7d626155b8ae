using System;
using System.Collections.Generic;

/// <summary>A mission of the player, its progress and whether friends were asked to help.</summary>
[Serializable]
public class MissionData
{
	public int userMissionID;
	public int missionID;
	public string name = string.Empty;
	public string description = string.Empty;
	public int currentValue;
	public int value;
	public bool completed;
	public bool collected;
	public bool askHelp;
	public List<RewardSyncData> reward = new List<RewardSyncData>();
}
