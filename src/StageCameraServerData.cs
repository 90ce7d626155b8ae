using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A camera point of the stage ("stageCamera"): where the battle camera looks and how far it
/// zooms when a unit tied to it enters.
/// </summary>
[Serializable]
public class StageCameraServerData
{
	public int stageCameraID;
	public Vector3 position;
	public float size;
	public float time;

	public static StageCameraServerData Parse(Dictionary<string, object> d)
	{
		StageCameraServerData data = new StageCameraServerData();
		if (d.ContainsKey("stageCameraID")) data.stageCameraID = Parser.JsonParse<int>(d["stageCameraID"]);
		float x = d.ContainsKey("x") ? Parser.JsonParse<float>(d["x"]) : 0f;
		float y = d.ContainsKey("y") ? Parser.JsonParse<float>(d["y"]) : 0f;
		data.position = new Vector3(x, y, 0f);
		if (d.ContainsKey("size")) data.size = Parser.JsonParse<float>(d["size"]);
		if (d.ContainsKey("time")) data.time = Parser.JsonParse<float>(d["time"]);
		return data;
	}
}
