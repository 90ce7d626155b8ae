using System;

/// <summary>The sync changes of a table of EquipBagSyncData rows.</summary>
[Serializable]
public class EquipBagSyncList : SyncList<EquipBagSyncData> { }
