using System;

/// <summary>The sync changes of a table of StageStaticInfo rows.</summary>
[Serializable]
public class StageSyncList : SyncList<StageStaticInfo> { }
