using System;
using System.Collections.Generic;

/// <summary>One hero drawn from the gacha: the hero and whether it was new to the player.</summary>
[Serializable]
public class GachaData
{
	public BagHeroes heroInfo;
	public bool isNew;
	public GachaData()
	{
	}
	
	public GachaData(BagHeroes heroInfo, bool isNew)
	{
		this.heroInfo = heroInfo;
		this.isNew = isNew;
	}
}
