using System;

/// <summary>The sync changes of a table of BagHeroes rows.</summary>
[Serializable]
public class BagSyncList : SyncList<BagHeroes> { }
