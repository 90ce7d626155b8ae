using System;

/// <summary>The sync changes of a table of ShopData rows.</summary>
[Serializable]
public class ShopSyncList : SyncList<ShopData> { }
