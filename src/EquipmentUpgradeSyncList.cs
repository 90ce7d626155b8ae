using System;

/// <summary>The sync changes of a table of EquipmentUpgradeSyncData rows.</summary>
[Serializable]
public class EquipmentUpgradeSyncList : SyncList<EquipmentUpgradeSyncData> { }
