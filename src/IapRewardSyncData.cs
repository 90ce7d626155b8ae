using System;
using System.Collections.Generic;

/// <summary>A reward included in an in-app purchase package.</summary>
[Serializable]
public class IapRewardSyncData
{
	public int iapRewardID;
	public int iapPackageID;
	public int rewardID;
}
