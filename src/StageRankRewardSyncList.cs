using System;

/// <summary>The sync changes of a table of StageRankRewardData rows.</summary>
[Serializable]
public class StageRankRewardSyncList : SyncList<StageRankRewardData> { }
