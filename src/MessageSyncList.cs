using System;

/// <summary>The sync changes of a table of MessageData rows.</summary>
[Serializable]
public class MessageSyncList : SyncList<MessageData> { }
