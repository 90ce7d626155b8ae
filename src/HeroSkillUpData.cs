using System;
using System.Collections.Generic;

/// <summary>The skill-up state of a bag hero: times tried, coin cost, and the chance (percent) of each number of levels gained.</summary>
[Serializable]
public class HeroSkillUpData
{
	public int bagID;
	public int times;
	public int requiredMoney;
	[NonSerialized]
	public Dictionary<int, float> percentage = new Dictionary<int, float>();
}
