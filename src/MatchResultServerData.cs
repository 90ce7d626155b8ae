using System;
using System.Collections.Generic;

/// <summary>What the client reports at the end of a battle (sent by SubmitMatchResult).</summary>
[Serializable]
public class MatchResultServerData
{
	public int stageID;
	public int worldID;
	public int userStageID;
	public int teamID;
	public int partnerUserID;
	public int partnerTeamID;
	public bool isWin;
	public bool isGiveUp;
	// Stars earned (0 when lost).
	public int rating;
	public int turn;
	public int move;
	public int maxCombo;
	public int wave;
	public int money;
	public int chest;
	// The ids of the stage monsters killed.
	public List<int> killMonster = new List<int>();

	/// <summary>The report as request parameters (field name to value).</summary>
	public static Dictionary<string, object> ParseToJson(MatchResultServerData result)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		if (result == null)
			return param;
		param["stageID"] = result.stageID;
		param["worldID"] = result.worldID;
		param["userStageID"] = result.userStageID;
		param["teamID"] = result.teamID;
		param["partnerUserID"] = result.partnerUserID;
		param["partnerTeamID"] = result.partnerTeamID;
		param["isWin"] = result.isWin;
		param["isGiveUp"] = result.isGiveUp;
		param["rating"] = result.rating;
		param["turn"] = result.turn;
		param["move"] = result.move;
		param["maxCombo"] = result.maxCombo;
		param["wave"] = result.wave;
		param["money"] = result.money;
		param["chest"] = result.chest;
		List<object> killed = new List<object>();
		if (result.killMonster != null)
		{
			foreach (int id in result.killMonster)
				killed.Add(id);
		}
		param["killMonster"] = killed;
		return param;
	}
}
