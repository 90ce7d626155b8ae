using System;

/// <summary>The sync changes of a table of StageMissionSyncData rows.</summary>
[Serializable]
public class StageMissionSyncList : SyncList<StageMissionSyncData> { }
