using System;

/// <summary>The sync changes of a table of EquipmentFuseItemsData rows.</summary>
[Serializable]
public class EquipmentFuseItemsSyncList : SyncList<EquipmentFuseItemsData> { }
