using System;

/// <summary>The sync changes of a table of Team rows.</summary>
[Serializable]
public class TeamSyncList : SyncList<Team> { }
