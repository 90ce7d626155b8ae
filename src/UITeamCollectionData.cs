/*
 * Keeps the player's editable team list next to a second set built from the same server teams at
 * construction, so that edits can be compared against it. Restructure moves valid teams toward the
 * front, and IsChanged compares the two sets slot by slot. GetAsServerTeams converts the edited
 * teams back to server form, and Revert rebuilds teams from the stored server list.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class UITeamCollectionData  {

	List<Team> teamServerDatas;
	public List<UITeamData> teams = new List<UITeamData>();
	public List<UITeamData> orignalTeams = new List<UITeamData>();

	public UITeamCollectionData () {
		teamServerDatas = ServerConnection.GetInstance().GetTeamList();
		teams = new List<UITeamData> ();
		foreach (Team teamServerData in teamServerDatas) {
			teams.Add (new UITeamData (teamServerData));
			orignalTeams.Add (new UITeamData (teamServerData));
		}
	}

	/// <summary>
	/// Valid teams are restructured and collected in order. Then slot i takes the members of the
	/// i-th valid team, and the slots left over are cleared. With [A valid, B invalid, C valid],
	/// slot 0 gets A, slot 1 gets C and slot 2 is cleared.
	/// </summary>
	public void Restructure () {
		List<UITeamData> validTeams = new List<UITeamData> ();
		foreach (UITeamData team in teams) {
			if( team != null && team.isValid){
				team.Restructure ();
				validTeams.Add (team);
			}
		}
		
		for (int i = 0; i < teams.Count; ++i) {
			if( validTeams.Count > i){
				teams [i].ReplaceMembers (validTeams [i]);
			} else {
				teams [i].Clear ();
			}
		}
	}

	/// <summary>
	/// Compares by index over orignalTeams, so teams must have at least as many entries; the first
	/// slot that differs returns true.
	/// </summary>
	public bool IsChanged () {
		for (int i = 0; i < orignalTeams.Count; ++i) {
			if (!orignalTeams [i].IsEqualTo (teams [i])) {
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Counts filled slots across all teams, at most four per team.
	/// </summary>
	public int GetMembersCount () {
		int count = 0;

		foreach (UITeamData team in teams) {
			if (team.haveLeaderHero)
				count++;
			if (team.haveMemberHero1)
				count++;
			if (team.haveMemberHero2)
				count++;
			if (team.haveMemberHero3)
				count++;
		}
		return count;
	}

	public List<Team> GetAsServerTeams () {
		List<Team> teamList = new List<Team> ();
		foreach (UITeamData team in teams) {
			teamList.Add (team.GetAsServerTeam ());
		}
		return teamList;
	}

	/// <summary>
	/// This rebuilds teams from the same server teams as the snapshot, so later edits do not
	/// change orignalTeams.
	/// </summary>
	public void Revert () {
		teams = new List<UITeamData> ();
		foreach (Team teamServerData in teamServerDatas) {
			teams.Add (new UITeamData (teamServerData));
		}
	}

}
