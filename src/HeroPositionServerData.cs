/*
 * Holds a hero's start point as two floats, and builds it from a parsed JSON dictionary.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// A hero's start position on one map of the stage.
/// </summary>
[Serializable]
public class HeroPositionServerData
{
	public float x;
	public float y;

	public HeroPositionServerData()
	{
	}

	public HeroPositionServerData(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	public static HeroPositionServerData Parse(Dictionary<string, object> d)
	{
		// Parse starts from (0, 0). It returns that on a null dictionary and replaces only the
		// coordinates whose keys are present, so { "y": 3 } gives (0, 3).
		HeroPositionServerData data = new HeroPositionServerData();
		if (d == null)
			return data;
		if (d.ContainsKey("x"))
			data.x = Parser.JsonParse<float>(d["x"]);
		if (d.ContainsKey("y"))
			data.y = Parser.JsonParse<float>(d["y"]);
		return data;
	}
}
