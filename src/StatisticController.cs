using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Counts the statistics of the current battle (keys from BattleStatName) that are submitted with
/// the match result: running totals (AddToBattleStat), maxima (SetMaxBattleStat) and landings on
/// magic circles per circle kind. A plain singleton that lives as long as the game.
/// </summary>
public class StatisticController
{
	private static StatisticController mInstance;

	private Dictionary<string, object> battleStat = new Dictionary<string, object>();
	private Dictionary<string, CustomLandOnCircleStat> battleStatOnCircle = new Dictionary<string, CustomLandOnCircleStat>();

	public static StatisticController GetInstance()
	{
		if (mInstance == null) {
			mInstance = new StatisticController();
		}
		return mInstance;
	}

	public void ClearBattleStat()
	{
		battleStat.Clear();
		battleStatOnCircle.Clear();
	}

	public void AddToBattleStat(string key, int value = 1)
	{
		battleStat[key] = GetIntStat(key) + value;
	}

	public void AddToBattleStat(string key, float value)
	{
		float current = 0f;
		if (battleStat.ContainsKey(key)) {
			current = System.Convert.ToSingle(battleStat[key]);
		}
		battleStat[key] = current + value;
	}

	/// <summary>
	/// Keeps the larger of the stored and the given value.
	/// </summary>
	public void SetMaxBattleStat(string key, int value)
	{
		if (!battleStat.ContainsKey(key) || GetIntStat(key) < value) {
			battleStat[key] = value;
		}
	}

	public void SetBattleStat(string key, object value)
	{
		battleStat[key] = value;
	}

	public int GetIntStat(string key)
	{
		if (!battleStat.ContainsKey(key))
			return 0;
		object v = battleStat[key];
		if (v is int) return (int)v;
		if (v is ObscuredInt) return (int)(ObscuredInt)v;
		if (v is float) return (int)(float)v;
		return System.Convert.ToInt32(v);
	}

	/// <summary>
	/// Counts a landing on a circle of the given kind under the given key (element or id).
	/// </summary>
	public void AddToBattleStatOnCircle(string circleKind, string key, int count = 1)
	{
		CustomLandOnCircleStat stat;
		if (!battleStatOnCircle.TryGetValue(circleKind, out stat)) {
			stat = new CustomLandOnCircleStat();
			battleStatOnCircle.Add(circleKind, stat);
		}
		stat.Add(key, count);
		AddToBattleStat(BattleStatName.Land_On_Circle, count);
	}

	public Dictionary<string, object> GetBattleStat()
	{
		return battleStat;
	}

	public Dictionary<string, CustomLandOnCircleStat> GetBattleStatOnCircle()
	{
		return battleStatOnCircle;
	}

	public StatisticControllerData save()
	{
		StatisticControllerData data = new StatisticControllerData();
		foreach (KeyValuePair<string, object> kv in battleStat) {
			if (kv.Value is float || kv.Value is ObscuredFloat) {
				data.floatKeys.Add(kv.Key);
				data.floatValues.Add(kv.Value is float ? (float)kv.Value : (float)(ObscuredFloat)kv.Value);
			} else {
				data.intKeys.Add(kv.Key);
				data.intValues.Add(GetIntStat(kv.Key));
			}
		}
		foreach (KeyValuePair<string, CustomLandOnCircleStat> kv in battleStatOnCircle) {
			data.circleKeys.Add(kv.Key);
			data.circleStats.Add(kv.Value);
		}
		return data;
	}

	public void load(StatisticControllerData data)
	{
		ClearBattleStat();
		if (data == null)
			return;
		for (int i = 0; i < data.intKeys.Count && i < data.intValues.Count; i++)
			battleStat[data.intKeys[i]] = data.intValues[i];
		for (int i = 0; i < data.floatKeys.Count && i < data.floatValues.Count; i++)
			battleStat[data.floatKeys[i]] = data.floatValues[i];
		for (int i = 0; i < data.circleKeys.Count && i < data.circleStats.Count; i++)
			battleStatOnCircle[data.circleKeys[i]] = data.circleStats[i];
	}
}
