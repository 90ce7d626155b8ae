using System;

/// <summary>The sync changes of a table of GachaCardSyncData rows.</summary>
[Serializable]
public class GachaCardSyncList : SyncList<GachaCardSyncData> { }
