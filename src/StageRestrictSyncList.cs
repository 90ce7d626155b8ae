using System;

/// <summary>The sync changes of a table of StageRestrictSyncData rows.</summary>
[Serializable]
public class StageRestrictSyncList : SyncList<StageRestrictSyncData> { }
