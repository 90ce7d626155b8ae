using System;
using System.Collections.Generic;

/// <summary>
/// One rating reward of a finished stage: the rating (stars) it was earned for and the rewards it
/// gives ("rewards", filled from the local DB by StageDataLoader.SetBattleRatingResult).
/// </summary>
[Serializable]
public class AutoRewardPopupData
{
	public int rating;
	public string title = string.Empty;
	public List<RewardServerData> rewardList = new List<RewardServerData>();

	public static AutoRewardPopupData Parse(Dictionary<string, object> d)
	{
		AutoRewardPopupData data = new AutoRewardPopupData();
		if (d == null)
			return data;
		if (d.ContainsKey("rating")) data.rating = Parser.JsonParse<int>(d["rating"]);
		if (d.ContainsKey("title") && d["title"] != null) data.title = d["title"].ToString();
		if (d.ContainsKey("rewards") && d["rewards"] is List<object>)
			data.rewardList = RewardServerData.Parse((List<object>)d["rewards"]);
		return data;
	}
}
