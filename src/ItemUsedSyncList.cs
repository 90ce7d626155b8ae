using System;

/// <summary>The sync changes of a table of ItemUsedSyncData rows.</summary>
[Serializable]
public class ItemUsedSyncList : SyncList<ItemUsedSyncData> { }
