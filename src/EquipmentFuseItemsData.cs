using System;
using System.Collections.Generic;

/// <summary>A material of a fuse recipe.</summary>
[Serializable]
public class EquipmentFuseItemsData
{
	public int equipmentFuseItemsID;
	public int equipmentFuseID;
	public int equipmentID;
	public int level;
	public int amount = 1;
}
