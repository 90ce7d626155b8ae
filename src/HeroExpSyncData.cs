using System;
using System.Collections.Generic;

/// <summary>The exp a hero of a rarity needs to reach a level.</summary>
[Serializable]
public class HeroExpSyncData
{
	public int rarity;
	public int level;
	public int exp;
}
