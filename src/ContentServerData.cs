using System;
using System.Collections.Generic;

/// <summary>A line (or prefab name, or background) of a story step, shown after delay seconds.</summary>
[Serializable]
public class ContentServerData
{
	public string script = string.Empty;
	public float delay;
	public string effect = string.Empty;

	public static ContentServerData Parse(Dictionary<string, object> obj)
	{
		ContentServerData data = new ContentServerData();
		data.script = Parser.JsonParse<string>(StoryDialogueDataServerData.Get(obj, "script")) ?? string.Empty;
		data.delay = Parser.JsonParse<float>(StoryDialogueDataServerData.Get(obj, "delay"));
		data.effect = Parser.JsonParse<string>(StoryDialogueDataServerData.Get(obj, "effect")) ?? string.Empty;
		return data;
	}
}
