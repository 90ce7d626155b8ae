using System;
using System.Collections.Generic;

/// <summary>Where a character's picture sits in its profile page.</summary>
[Serializable]
public class ProfilePositionServerData
{
	public float x;
	public float y;
	public float scale = 1f;

	/// <summary>Reads {"x", "y", "scale"}; missing keys (or no object) keep 0, 0 and scale 1.</summary>
	public static ProfilePositionServerData Parse(Dictionary<string, object> obj)
	{
		ProfilePositionServerData data = new ProfilePositionServerData();
		if (obj == null)
			return data;
		if (obj.ContainsKey("x")) data.x = Parser.JsonParse<float>(obj["x"]);
		if (obj.ContainsKey("y")) data.y = Parser.JsonParse<float>(obj["y"]);
		if (obj.ContainsKey("scale")) data.scale = Parser.JsonParse<float>(obj["scale"]);
		return data;
	}
}
