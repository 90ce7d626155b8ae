using System;
using System.Collections.Generic;

/// <summary>A team of the player: its number, total cost and members (by bag id).</summary>
[Serializable]
public class Team
{
	public int teamId;
	public int teamNo;
	public int totalCost;
	public List<MemberSyncData> members = new List<MemberSyncData>();
	// The member heroes, filled by the DB from the bag.
	[NonSerialized]
	public List<BagHeroes> heroes = new List<BagHeroes>();

	public Team()
	{
	}

	public Team(int teamId, int teamNo, int totalCost, List<MemberSyncData> members, List<BagHeroes> heroes)
	{
		this.teamId = teamId;
		this.teamNo = teamNo;
		this.totalCost = totalCost;
		this.members = members ?? new List<MemberSyncData>();
		this.heroes = heroes ?? new List<BagHeroes>();
	}
}
