using System;
using System.Collections.Generic;

/// <summary>A card that a gacha category can draw.</summary>
[Serializable]
public class GachaCardSyncData
{
	public int drawCatID;
	public int cardID;
	public int level = 1;
	public float rate;
}
