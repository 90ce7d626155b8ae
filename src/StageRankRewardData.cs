using System;
using System.Collections.Generic;

/// <summary>A reward of a ranking event for a rank range.</summary>
[Serializable]
public class StageRankRewardData
{
	public int stageRankRewardID;
	public int stageRankID;
	public Stage.RankRewardType type;
	public int rankFrom;
	public int rankTo;
	public int rewardID;
}
