using System;
using System.Collections.Generic;

/// <summary>
/// One reward as the server sends it with monsters, props and rating rewards: its kind, amount
/// (or hero/equipment id) and optional level.
/// </summary>
[Serializable]
public class RewardServerData
{
	[Serializable]
	public class RewardParam
	{
		public int level;
	}

	public Stage.RewardType reward;
	public long value;
	public RewardParam param;

	public RewardServerData()
	{
	}

	public RewardServerData(Stage.RewardType reward, long value, RewardParam param = null)
	{
		this.reward = reward;
		this.value = value;
		this.param = param;
	}

	/// <summary>
	/// A mystery bag entry from the local DB becomes a reward of the same kind and amount.
	/// </summary>
	public RewardServerData(MysteryBagItemSyncData item)
	{
		reward = item.type;
		value = item.value;
		if (item.level > 0) {
			param = new RewardParam();
			param.level = item.level;
		}
	}

	public static RewardServerData Parse(Dictionary<string, object> d)
	{
		RewardServerData data = new RewardServerData();
		if (d == null)
			return data;
		if (d.ContainsKey("reward")) data.reward = (Stage.RewardType)Parser.JsonParse<int>(d["reward"]);
		else if (d.ContainsKey("type")) data.reward = (Stage.RewardType)Parser.JsonParse<int>(d["type"]);
		if (d.ContainsKey("value")) data.value = Parser.JsonParse<long>(d["value"]);
		object p = d.ContainsKey("param") ? d["param"] : null;
		if (p is string && !string.IsNullOrEmpty((string)p))
			p = MiniJSON.Json.Deserialize((string)p);
		Dictionary<string, object> pd = p as Dictionary<string, object>;
		if (pd != null && pd.ContainsKey("level")) {
			data.param = new RewardParam();
			data.param.level = Parser.JsonParse<int>(pd["level"]);
		} else if (d.ContainsKey("level")) {
			data.param = new RewardParam();
			data.param.level = Parser.JsonParse<int>(d["level"]);
		}
		return data;
	}

	public static List<RewardServerData> Parse(List<object> list)
	{
		List<RewardServerData> result = new List<RewardServerData>();
		if (list == null)
			return result;
		foreach (object o in list) {
			if (o is Dictionary<string, object>)
				result.Add(Parse((Dictionary<string, object>)o));
		}
		return result;
	}
}
