using System;
using System.Collections.Generic;

/// <summary>An equipment that gives a bonus when worn by a card.</summary>
[Serializable]
public class EquipmentFavouriteSyncData
{
	public int cardID;
	public int equipmentID;
}
