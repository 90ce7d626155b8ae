using System;

/// <summary>The sync changes of a table of IapRewardSyncData rows.</summary>
[Serializable]
public class IapRewardSyncList : SyncList<IapRewardSyncData> { }
