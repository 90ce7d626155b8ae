using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Where a character's picture sits and how large it is inside its battle coin, for the normal
/// and the hurt picture.
/// </summary>
[Serializable]
public class InBattlePositionServerData
{
	public Vector2 normalPosition;
	public float normalScale = 1f;
	public Vector2 hurtPosition;
	public float hurtScale = 1f;

	static void Read(Dictionary<string, object> d, ref Vector2 pos, ref float scale)
	{
		if (d == null)
			return;
		float x = d.ContainsKey("x") ? Parser.JsonParse<float>(d["x"]) : 0f;
		float y = d.ContainsKey("y") ? Parser.JsonParse<float>(d["y"]) : 0f;
		pos = new Vector2(x, y);
		if (d.ContainsKey("scale"))
			scale = Parser.JsonParse<float>(d["scale"]);
	}

	public static InBattlePositionServerData Parse(Dictionary<string, object> normal, Dictionary<string, object> hurt)
	{
		InBattlePositionServerData data = new InBattlePositionServerData();
		Read(normal, ref data.normalPosition, ref data.normalScale);
		Read(hurt, ref data.hurtPosition, ref data.hurtScale);
		return data;
	}
}
