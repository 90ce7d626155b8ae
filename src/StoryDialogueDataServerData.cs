using System;
using System.Collections.Generic;

/// <summary>
/// A story file: its scripts (each a sequence of dialogue steps) and the characters and prefabs
/// to load before playing it.
/// </summary>
[Serializable]
public class StoryDialogueDataServerData
{
	public List<ScriptServerData> scripts = new List<ScriptServerData>();
	public PreloadServerData preload = new PreloadServerData();

	/// <summary>Reads a story file's JSON object; missing parts stay empty.</summary>
	public static StoryDialogueDataServerData Parse(Dictionary<string, object> obj)
	{
		StoryDialogueDataServerData data = new StoryDialogueDataServerData();
		if (obj == null)
			return data;
		foreach (object script in List(obj, "scripts"))
		{
			Dictionary<string, object> s = script as Dictionary<string, object>;
			if (s != null)
				data.scripts.Add(ScriptServerData.Parse(s));
		}
		data.preload = PreloadServerData.Parse(Get(obj, "preload") as Dictionary<string, object>);
		return data;
	}

	internal static object Get(Dictionary<string, object> obj, string key)
	{
		return obj != null && obj.ContainsKey(key) ? obj[key] : null;
	}

	internal static List<object> List(Dictionary<string, object> obj, string key)
	{
		return Parser.JsonParse<List<object>>(Get(obj, key)) ?? new List<object>();
	}
}
