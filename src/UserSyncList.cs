using System;

/// <summary>The sync changes of a table of UserSyncData rows.</summary>
[Serializable]
public class UserSyncList : SyncList<UserSyncData> { }
