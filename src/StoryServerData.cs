using System;
using System.Collections.Generic;

/// <summary>
/// A step of a story script: its kind (type: dialogue, show, hide, prefab, black screen ...), the
/// character speaking, an effect, the lines (content) and the music it starts or stops.
/// </summary>
[Serializable]
public class StoryServerData
{
	public int id;
	public string type = string.Empty;
	public int charID;
	public string charName = string.Empty;
	public string effect = string.Empty;
	public List<ContentServerData> content = new List<ContentServerData>();
	public BGMServerData BGM = new BGMServerData();

	public static StoryServerData Parse(Dictionary<string, object> obj)
	{
		StoryServerData data = new StoryServerData();
		data.id = Parser.JsonParse<int>(StoryDialogueDataServerData.Get(obj, "id"));
		data.type = Parser.JsonParse<string>(StoryDialogueDataServerData.Get(obj, "type")) ?? string.Empty;
		data.charID = Parser.JsonParse<int>(StoryDialogueDataServerData.Get(obj, "charID"));
		data.charName = Parser.JsonParse<string>(StoryDialogueDataServerData.Get(obj, "charName")) ?? string.Empty;
		data.effect = Parser.JsonParse<string>(StoryDialogueDataServerData.Get(obj, "effect")) ?? string.Empty;
		foreach (object line in StoryDialogueDataServerData.List(obj, "content"))
		{
			Dictionary<string, object> c = line as Dictionary<string, object>;
			if (c != null)
				data.content.Add(ContentServerData.Parse(c));
		}
		data.BGM = BGMServerData.Parse(StoryDialogueDataServerData.Get(obj, "BGM") as Dictionary<string, object>);
		return data;
	}
}
