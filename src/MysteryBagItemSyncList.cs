using System;

/// <summary>The sync changes of a table of MysteryBagItemSyncData rows.</summary>
[Serializable]
public class MysteryBagItemSyncList : SyncList<MysteryBagItemSyncData> { }
