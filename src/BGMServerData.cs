/*
 * Reads a story step's music from a JSON dictionary: start and loop clip names, a delay in seconds
 * and a stop flag.
 */
using System;
using System.Collections.Generic;

/// <summary>The music a story step starts (start, then loop) after delay seconds, or stops.</summary>
[Serializable]
public class BGMServerData
{
	public string start = string.Empty;
	public string loop = string.Empty;
	public float delay;
	public bool isStop;

	public static BGMServerData Parse(Dictionary<string, object> obj)
	{
		BGMServerData data = new BGMServerData();
		// A null dictionary gives empty names, zero delay and no stop, not a null object.
		if (obj == null)
			return data;
		// Missing clip names become empty strings, so callers never get null here.
		data.start = Parser.JsonParse<string>(StoryDialogueDataServerData.Get(obj, "start")) ?? string.Empty;
		data.loop = Parser.JsonParse<string>(StoryDialogueDataServerData.Get(obj, "loop")) ?? string.Empty;
		data.delay = Parser.JsonParse<float>(StoryDialogueDataServerData.Get(obj, "delay"));
		data.isStop = Parser.JsonParse<bool>(StoryDialogueDataServerData.Get(obj, "isStop"));
		return data;
	}
}
