using System;

/// <summary>The sync changes of a table of FriendData rows.</summary>
[Serializable]
public class FriendSyncList : SyncList<FriendData> { }
