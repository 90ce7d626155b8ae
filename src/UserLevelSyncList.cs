using System;

/// <summary>The sync changes of a table of UserLevelSyncData rows.</summary>
[Serializable]
public class UserLevelSyncList : SyncList<UserLevelSyncData> { }
