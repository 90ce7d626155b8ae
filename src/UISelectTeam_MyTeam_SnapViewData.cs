using UnityEngine;

/// <summary>
/// Data for one team card of the stage info popup's team carousel: serverIndex is the team's
/// position in the server's raw list, and totalTeams is the count of teams with a leader.
/// </summary>
public class UISelectTeam_MyTeam_SnapViewData : SnapViewData
{
	public UITeamData teamData { get; private set; }
	public int serverIndex { get; private set; }
	public int totalTeams { get; private set; }
	public UIStageData stageData { get; private set; }

	public UISelectTeam_MyTeam_SnapViewData(int serverIndex, int totalTeams, UIStageData stageData, UITeamData teamData)
	{
		this.serverIndex = serverIndex;
		this.totalTeams = totalTeams;
		this.stageData = stageData;
		this.teamData = teamData;
	}
}
