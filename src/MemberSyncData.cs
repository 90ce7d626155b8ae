using System;

/// <summary>A member of a team: the bag id of the hero in a slot (order 0 is the leader).</summary>
[Serializable]
public class MemberSyncData
{
	public int teamID;
	public int bagID;
	public int order;
}
