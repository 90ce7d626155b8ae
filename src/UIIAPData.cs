using System;
using System.Collections.Generic;

/// <summary>
/// An in-app purchase package for the store pages: its kind (diamonds, starter kit, subscription),
/// when it is on sale, and the rewards it gives (filled by RuntimeDB.UpdateIAPData).
/// </summary>
public class UIIAPData
{
	public IAPDataContent iapServerData { get; private set; }

	public int packageID { get { return iapServerData.iapPackageID; } }
	public string productID { get { return iapServerData.productID; } }
	public int diamond { get { return iapServerData.diamond; } }
	public IAPDataContent.IAPType iAPType { get { return iapServerData.iAPType; } }

	public DateTime startTime { get { return iapServerData.startDate.GetConvertFromString(); } }
	public DateTime endTime { get { return iapServerData.endDate.GetConvertFromString(); } }

	/// <summary>When the player's subscription from this package ends; MinValue when none.</summary>
	public DateTime expireTime { get { return iapServerData.expireDate.GetConvertFromString(); } }

	/// <summary>
	/// On sale now: it has a store product, its start date (if any) has come and its end date (if
	/// any) has not.
	/// </summary>
	public bool isValid
	{
		get
		{
			if (string.IsNullOrEmpty(productID)) return false;
			if (!string.IsNullOrEmpty(iapServerData.startDate) && !startTime.IsPast()) return false;
			if (!string.IsNullOrEmpty(iapServerData.endDate) && endTime.IsPast()) return false;
			return true;
		}
	}

	public bool isSubscriptionKit { get { return iAPType == IAPDataContent.IAPType.SUBSCRIPTION; } }

	/// <summary>The starter kit is the one-time (non-consumable) package.</summary>
	public bool isStarterKit { get { return iAPType == IAPDataContent.IAPType.NON_CONSUMABLE; } }

	/// <summary>The diamond store sells the consumable products: diamonds and packages.</summary>
	public bool isDiamondStoreProduct { get { return iAPType == IAPDataContent.IAPType.CONSUMABLE; } }

	public List<UserAsset> iapRewards { get; private set; }

	public UIIAPData(IAPDataContent iapServerData)
	{
		this.iapServerData = iapServerData;
		iapRewards = new List<UserAsset>();
	}

	public void UpdateIAPRewards(List<UserAsset> rewards)
	{
		iapRewards = rewards ?? new List<UserAsset>();
	}
}
