using System;

/// <summary>The sync changes of a table of UserStageRankRewardSyncData rows.</summary>
[Serializable]
public class UserStageRankRewardSyncList : SyncList<UserStageRankRewardSyncData> { }
