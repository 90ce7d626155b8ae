using System;

/// <summary>The sync changes of a table of GiftData rows.</summary>
[Serializable]
public class GiftSyncList : SyncList<GiftData> { }
