using System;
using System.Collections.Generic;

/// <summary>An equipment a call gave.</summary>
[Serializable]
public class ServerEquipmentResultData
{
	public int equipBagID;
	public int equipmentID;
	public int level = 1;
	public string status = string.Empty;
}
