using System;

/// <summary>The sync changes of a table of MissionData rows.</summary>
[Serializable]
public class MissionSyncList : SyncList<MissionData> { }
