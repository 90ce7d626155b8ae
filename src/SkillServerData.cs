using System;
using System.Collections.Generic;

/// <summary>
/// A skill as the server sends it, for a hero (super, leader and passive skills), an equipment
/// or an enemy. param is the skill's parameter text as sent: for a super skill the JSON list read
/// by SuperSkillDefine, for a passive skill a JSON object of effect entries.
/// </summary>
[Serializable]
public class SkillServerData
{
	public int skillID;
	public int level = 1;
	public SkillDefine.SkillTypeForPlayerInBattle type;
	public string name = string.Empty;
	public string description = string.Empty;
	public string param = string.Empty;
	public int cd;

	public SkillServerData()
	{
	}

	/// <summary>
	/// The battle form of a skill record of the local DB.
	/// </summary>
	public SkillServerData(SkillSyncData syncData)
	{
		if (syncData == null)
		{
			return;
		}
		skillID = syncData.skillID;
		level = syncData.level;
		type = (SkillDefine.SkillTypeForPlayerInBattle)syncData.type;
		name = syncData.name ?? string.Empty;
		description = syncData.description ?? string.Empty;
		param = syncData.param ?? string.Empty;
		cd = syncData.cd;
	}

	/// <summary>
	/// Reads one skill object of a server reply. param may come as text or as parsed JSON; parsed
	/// JSON is turned back into its text.
	/// </summary>
	public static SkillServerData Parse(Dictionary<string, object> dict)
	{
		SkillServerData data = new SkillServerData();
		if (dict == null)
		{
			return data;
		}
		data.skillID = Parser.JsonParse<int>(dict.ContainsKey("skillID") ? dict["skillID"] : null);
		if (dict.ContainsKey("level"))
		{
			data.level = Parser.JsonParse<int>(dict["level"]);
		}
		data.type = (SkillDefine.SkillTypeForPlayerInBattle)Parser.JsonParse<int>(dict.ContainsKey("type") ? dict["type"] : null);
		data.name = Parser.JsonParse<string>(dict.ContainsKey("name") ? dict["name"] : null) ?? string.Empty;
		data.description = Parser.JsonParse<string>(dict.ContainsKey("description") ? dict["description"] : null) ?? string.Empty;
		data.cd = Parser.JsonParse<int>(dict.ContainsKey("cd") ? dict["cd"] : null);
		object param = dict.ContainsKey("param") ? dict["param"] : null;
		if (param is string)
		{
			data.param = (string)param;
		}
		else if (param != null)
		{
			data.param = MiniJSON.Json.Serialize(param);
		}
		return data;
	}
}
