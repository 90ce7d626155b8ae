using System;

/// <summary>The sync changes of a table of FriendRequestData rows.</summary>
[Serializable]
public class FriendRequestSyncList : SyncList<FriendRequestData> { }
