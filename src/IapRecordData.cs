/*
 * Serializable record of one purchase: package and product ids, price and the purchase date as
 * text.
 */
using System;
using System.Collections.Generic;

/// <summary>A past in-app purchase.</summary>
[Serializable]
public class IapRecordData
{
	public int iapRecordID;
	public string packageID = string.Empty;
	public string productID = string.Empty;
	public int price;
	public string purchaseDate = string.Empty;
}
