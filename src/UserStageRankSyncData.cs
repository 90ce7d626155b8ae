using System;
using System.Collections.Generic;

/// <summary>The player's standing in a ranking event.</summary>
[Serializable]
public class UserStageRankSyncData
{
	public int stageRankID;
	public int rank;
	public int point;
	public int totalPoint;
}
