using System;

/// <summary>The sync changes of a table of EquipmentFuseData rows.</summary>
[Serializable]
public class EquipmentFuseSyncList : SyncList<EquipmentFuseData> { }
