using System;
using System.Collections.Generic;

/// <summary>
/// A reward the stage can give ("stageGameReward"): the reward row from the local DB with the
/// points needed for it, the stage's total points and whether it is a bonus.
/// </summary>
[Serializable]
public class StageGameRewardData
{
	public RewardSyncData reward;
	public int rewardID;
	public int point;
	public int totalPoint;
	public bool isBonus;

	public StageGameRewardData()
	{
	}

	public StageGameRewardData(RewardSyncData reward)
	{
		this.reward = reward;
	}

	public static StageGameRewardData Parse(Dictionary<string, object> d)
	{
		StageGameRewardData data = new StageGameRewardData();
		if (d.ContainsKey("rewardID")) data.rewardID = Parser.JsonParse<int>(d["rewardID"]);
		if (d.ContainsKey("point")) data.point = Parser.JsonParse<int>(d["point"]);
		if (d.ContainsKey("totalPoint")) data.totalPoint = Parser.JsonParse<int>(d["totalPoint"]);
		if (d.ContainsKey("isBonus")) data.isBonus = Parser.JsonParse<bool>(d["isBonus"]);
		return data;
	}
}
