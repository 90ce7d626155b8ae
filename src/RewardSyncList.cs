using System;

/// <summary>The sync changes of a table of RewardSyncData rows.</summary>
[Serializable]
public class RewardSyncList : SyncList<RewardSyncData> { }
