using System;

/// <summary>The sync changes of a table of MysteryBagData rows.</summary>
[Serializable]
public class MysteryBagSyncList : SyncList<MysteryBagData> { }
