using System;
using System.Collections.Generic;

/// <summary>A shop of the game: its kind and when its stock refreshes.</summary>
[Serializable]
public class ShopData
{
	public enum ShopType
	{
		NORMAL,
		GACHA,
		GIFT,
		SLOT,
		SPECIAL,
		CANDY
	}
	
	public int shopID;
	public ShopType type;
	public string name = string.Empty;
	public string refreshDate = string.Empty;
	public int refreshCost;
	public string startDate = string.Empty;
	public string endDate = string.Empty;
}
