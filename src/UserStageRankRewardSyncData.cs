using System;
using System.Collections.Generic;

/// <summary>A ranking reward the player earned, and whether it was collected.</summary>
[Serializable]
public class UserStageRankRewardSyncData
{
	public int stageRankRewardID;
	public int stageRankID;
	public bool collected;
}
