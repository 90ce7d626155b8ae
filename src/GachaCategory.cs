using System;
using System.Collections.Generic;

/// <summary>A draw category of the gacha: its name, price and period.</summary>
[Serializable]
public class GachaCategory
{
	public int drawCatID;
	public string origName = string.Empty;
	public UserDefine.CurrencyType currencyType;
	public int cost;
	public int times = 1;
	public string startDate = string.Empty;
	public string endDate = string.Empty;
	public string translatedName { get { return StringDefine.Translate(origName); } }
}
