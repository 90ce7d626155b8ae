using System;
using System.Collections.Generic;

/// <summary>A friend's mission the player can help with.</summary>
[Serializable]
public class MissionHelpData
{
	public int userMissionID;
	public int userID;
	public string userName = string.Empty;
	public string missionName = string.Empty;
	public bool helped;
}
