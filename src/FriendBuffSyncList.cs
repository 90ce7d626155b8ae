using System;

/// <summary>The sync changes of a table of FriendBuffSyncData rows.</summary>
[Serializable]
public class FriendBuffSyncList : SyncList<FriendBuffSyncData> { }
