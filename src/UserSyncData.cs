using System;
using System.Collections.Generic;

/// <summary>The player's row of the user table: level, exp, currencies, stamina (ap, and when it was last counted), slots and item counts.</summary>
[Serializable]
public class UserSyncData
{
	/// <summary>How many of an item (ticket) the player holds, by the item's currency name.</summary>
	[Serializable]
	public class ItemCount
	{
		public string name = string.Empty;
		public int count;
	}
	
	public int userID;
	public string name = string.Empty;
	public string nickname = string.Empty;
	public int level = 1;
	public int exp;
	public int nextExp;
	public int coin;
	public int diamond;
	public int palPoint;
	public int candy;
	public int ap;
	public int maxAp;
	// When ap was last counted; one point comes back every energyRecoverPeriod seconds after it.
	public string updateDate = string.Empty;
	public int cost;
	public int heroSlot;
	public int equipSlot;
	public int friendSlot;
	public int ingameBase;
	public int title;
	public int passTutorial;
	public string dailyGiftDate = string.Empty;
	public string giftDate = string.Empty;
	public string specialShopDate = string.Empty;
	public List<ItemCount> items = new List<ItemCount>();
}
