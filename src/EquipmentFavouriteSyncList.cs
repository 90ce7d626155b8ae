using System;

/// <summary>The sync changes of a table of EquipmentFavouriteSyncData rows.</summary>
[Serializable]
public class EquipmentFavouriteSyncList : SyncList<EquipmentFavouriteSyncData> { }
