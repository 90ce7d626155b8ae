using System;
using System.Collections.Generic;

/// <summary>An item of a shop: what it gives, its price in value units and how the price grows with each purchase.</summary>
[Serializable]
public class ShopItemData
{
	public int shopItemID;
	public int shopID;
	public Stage.RewardType type;
	public int value;
	public int amount = 1;
	public RewardParameter parameter = new RewardParameter();
	public UserDefine.CurrencyType currencyType;
	public int cost;
	// Purchases so far; the price grows by valueRate per purchase up to maxValue.
	public int purchaseTimes;
	public float valueRate;
	public int maxValue;
	public int maxPurchase;
	public int order;
}
