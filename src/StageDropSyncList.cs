using System;

/// <summary>The sync changes of a table of StageDropSyncData rows.</summary>
[Serializable]
public class StageDropSyncList : SyncList<StageDropSyncData> { }
