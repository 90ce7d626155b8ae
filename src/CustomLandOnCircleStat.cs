using System;
using System.Collections.Generic;

/// <summary>
/// How often heroes landed on the magic circles of one kind, counted per key (the circle's
/// element or id). Sent with the match result as a map of key to count.
/// </summary>
[Serializable]
public class CustomLandOnCircleStat
{
	public List<string> keys = new List<string>();
	public List<int> counts = new List<int>();

	public void Add(string key, int count = 1)
	{
		int i = keys.IndexOf(key);
		if (i < 0) {
			keys.Add(key);
			counts.Add(count);
		} else {
			counts[i] += count;
		}
	}

	public int Get(string key)
	{
		int i = keys.IndexOf(key);
		return i < 0 ? 0 : counts[i];
	}

	public Dictionary<string, object> ToJson()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		for (int i = 0; i < keys.Count; i++) {
			dict[keys[i]] = counts[i];
		}
		return dict;
	}
}
