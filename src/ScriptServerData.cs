/*
 * Reads one script from a parsed JSON object, which must not be null because ContainsKey is called
 * on it.
 */
using System;
using System.Collections.Generic;

/// <summary>One script of a story: its background, whether it can be skipped, and its steps.</summary>
[Serializable]
public class ScriptServerData
{
	public string background = string.Empty;
	public bool canSkip = true;
	public List<StoryServerData> story = new List<StoryServerData>();

	public static ScriptServerData Parse(Dictionary<string, object> obj)
	{
		ScriptServerData data = new ScriptServerData();
		data.background = Parser.JsonParse<string>(StoryDialogueDataServerData.Get(obj, "background")) ?? string.Empty;
		if (obj.ContainsKey("canSkip"))
			data.canSkip = Parser.JsonParse<bool>(obj["canSkip"]);
		foreach (object step in StoryDialogueDataServerData.List(obj, "story"))
		{
			Dictionary<string, object> s = step as Dictionary<string, object>;
			// Non-object steps are kept as null entries so the other steps hold their positions.
			data.story.Add(s == null ? null : StoryServerData.Parse(s));
		}
		return data;
	}
}
