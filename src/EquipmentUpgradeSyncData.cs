using System;
using System.Collections.Generic;

/// <summary>The coins an equipment costs to reach a level.</summary>
[Serializable]
public class EquipmentUpgradeSyncData
{
	public int equipmentID;
	public int level;
	public int money;
}
