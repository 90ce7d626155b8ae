using System;
using System.Collections.Generic;

/// <summary>A fuse recipe: the equipment it makes.</summary>
[Serializable]
public class EquipmentFuseData
{
	public int equipmentFuseID;
	public int equipmentID;
	public int level;
	// What the fuse makes.
	public int toEquipmentID;
	public int toLevel;
	public int money;
}
