using System;

/// <summary>The sync changes of a table of StageRankData rows.</summary>
[Serializable]
public class StageRankSyncList : SyncList<StageRankData> { }
