using System;

/// <summary>The sync changes of a table of UserStageRankSyncData rows.</summary>
[Serializable]
public class UserStageRankSyncList : SyncList<UserStageRankSyncData> { }
