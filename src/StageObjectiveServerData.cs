/*
 * Reads one stage objective from a parsed JSON object, which must not be null. Each key is
 * optional, and a missing one keeps the field's default: 0, false or an empty description.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// One objective of the stage ("stageObjective"): its kind, values, whether it is the main one and
/// its translated description.
/// </summary>
[Serializable]
public class StageObjectiveServerData
{
	public int stageObjectiveID;
	public ObjectiveLookUp.ObjectiveType type;
	public float value1;
	public float value2;
	public bool isMain;
	public string description = string.Empty;

	public float value {
		get { return value1; }
	}

	public string translatedDescription {
		get { return StringDefine.Translate(description); }
	}

	public static StageObjectiveServerData Parse(Dictionary<string, object> d)
	{
		StageObjectiveServerData data = new StageObjectiveServerData();
		if (d.ContainsKey("stageObjectiveID")) data.stageObjectiveID = Parser.JsonParse<int>(d["stageObjectiveID"]);
		// The number is cast to the enum without checking that it names a member.
		if (d.ContainsKey("type")) data.type = (ObjectiveLookUp.ObjectiveType)Parser.JsonParse<int>(d["type"]);
		if (d.ContainsKey("value1")) data.value1 = Parser.JsonParse<float>(d["value1"]);
		else if (d.ContainsKey("value")) data.value1 = Parser.JsonParse<float>(d["value"]);
		if (d.ContainsKey("value2")) data.value2 = Parser.JsonParse<float>(d["value2"]);
		if (d.ContainsKey("isMain")) data.isMain = Parser.JsonParse<bool>(d["isMain"]);
		if (d.ContainsKey("description") && d["description"] != null) data.description = d["description"].ToString();
		return data;
	}
}
