using System;
using System.Collections.Generic;

/// <summary>Where the effects of a character's lines play in the dialogue scene.</summary>
[Serializable]
public class DialogueEffectPositionServerData
{
	public float x;
	public float y;
	public float scale = 1f;

	/// <summary>Reads {"x", "y", "scale"}; missing keys (or no object) keep 0, 0 and scale 1.</summary>
	public static DialogueEffectPositionServerData Parse(Dictionary<string, object> obj)
	{
		DialogueEffectPositionServerData data = new DialogueEffectPositionServerData();
		if (obj == null)
			return data;
		if (obj.ContainsKey("x")) data.x = Parser.JsonParse<float>(obj["x"]);
		if (obj.ContainsKey("y")) data.y = Parser.JsonParse<float>(obj["y"]);
		if (obj.ContainsKey("scale")) data.scale = Parser.JsonParse<float>(obj["scale"]);
		return data;
	}
}
