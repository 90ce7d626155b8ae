using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// The stage "param" JSON: the boss prefab loaded by download (empty when none), the ghosts the
/// stage places, its tutorial ids and the raw text.
/// </summary>
[Serializable]
public class StageParamServerData
{
	public string boss = string.Empty;
	public List<string> ghost;
	public List<int> tutorial = new List<int>();
	public string raw = string.Empty;

	/// <summary>
	/// Accepts the param as a JSON string or an already decoded object. Unknown or broken text
	/// leaves the defaults.
	/// </summary>
	public static StageParamServerData Parse(object obj)
	{
		StageParamServerData data = new StageParamServerData();
		Dictionary<string, object> dict = obj as Dictionary<string, object>;
		string text = obj as string;
		if (dict == null && !string.IsNullOrEmpty(text)) {
			data.raw = text;
			try {
				dict = Json.Deserialize(text) as Dictionary<string, object>;
			} catch (Exception) {
				dict = null;
			}
		}
		if (dict == null)
			return data;
		if (dict.ContainsKey("boss") && dict["boss"] != null)
			data.boss = dict["boss"].ToString();
		if (dict.ContainsKey("ghost") && dict["ghost"] is List<object>) {
			data.ghost = new List<string>();
			foreach (object g in (List<object>)dict["ghost"]) {
				data.ghost.Add(g is string ? (string)g : Json.Serialize(g));
			}
		}
		if (dict.ContainsKey("tutorial") && dict["tutorial"] is List<object>) {
			foreach (object t in (List<object>)dict["tutorial"]) {
				data.tutorial.Add(Convert.ToInt32(t));
			}
		}
		return data;
	}
}
