using System;
using System.Collections.Generic;

/// <summary>
/// One restriction of the stage ("stageLimit"): its kind and value (for example the number of
/// battle items that may be used).
/// </summary>
[Serializable]
public class StageLimitServerData
{
	public int stageLimitID;
	public int type;
	public int value;
	public string param = string.Empty;

	public static StageLimitServerData Parse(Dictionary<string, object> d)
	{
		StageLimitServerData data = new StageLimitServerData();
		if (d.ContainsKey("stageLimitID")) data.stageLimitID = Parser.JsonParse<int>(d["stageLimitID"]);
		if (d.ContainsKey("type")) data.type = Parser.JsonParse<int>(d["type"]);
		if (d.ContainsKey("value")) data.value = Parser.JsonParse<int>(d["value"]);
		if (d.ContainsKey("param") && d["param"] != null) data.param = d["param"].ToString();
		return data;
	}
}
