using System;
using System.Collections.Generic;

/// <summary>An in-app purchase package of the store.</summary>
[Serializable]
public class IAPDataContent
{
	public enum IAPType
	{
		CONSUMABLE,
		NON_CONSUMABLE,
		SUBSCRIPTION
	}

	public int iapPackageID;
	public string productID = string.Empty;
	public string name = string.Empty;
	public string description = string.Empty;
	public int price;
	public string currency = string.Empty;
	public int diamond;
	public int bonusDiamond;
	public IAPType iAPType;
	public int limit;
	public string startDate = string.Empty;
	public string endDate = string.Empty;
	// For a subscription: when the player's running subscription ends (empty: never subscribed).
	public string expireDate = string.Empty;
}
