using System;

/// <summary>The sync changes of a table of StageObjectiveSyncData rows.</summary>
[Serializable]
public class StageObjectiveSyncList : SyncList<StageObjectiveSyncData> { }
