using System;

/// <summary>The sync changes of a table of StageRankScoreData rows.</summary>
[Serializable]
public class StageRankScoreSyncList : SyncList<StageRankScoreData> { }
