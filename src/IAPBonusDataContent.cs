using System;
using System.Collections.Generic;

/// <summary>A bonus given with in-app purchases (first purchase, or during a period).</summary>
[Serializable]
public class IAPBonusDataContent
{
	public int iapBonusID;
	public string name = string.Empty;
	public string description = string.Empty;
	// 0: the first purchase ever; 1: purchases within the period.
	public int type;
	public List<RewardSyncData> rewards = new List<RewardSyncData>();
	public string startDate = string.Empty;
	public string endDate = string.Empty;
}
