using System;

/// <summary>The sync changes of a table of ShopItemData rows.</summary>
[Serializable]
public class ShopItemSyncList : SyncList<ShopItemData> { }
