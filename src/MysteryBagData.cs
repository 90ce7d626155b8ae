using System;
using System.Collections.Generic;

/// <summary>A mystery bag on sale: its price and when it can be opened.</summary>
[Serializable]
public class MysteryBagData
{
	public int mysteryBagID;
	public string name = string.Empty;
	public UserDefine.CurrencyType currencyType;
	public int cost;
	public int times;
	public string startDate = string.Empty;
	public string endDate = string.Empty;
}
