using System;
using System.Collections.Generic;

/// <summary>The base chance (percent) of gaining levels in a skill-up, by rarity.</summary>
[Serializable]
public class HeroSkillUpRateSyncData
{
	public int rarity;
	public int levels;
	public float chance;
}
