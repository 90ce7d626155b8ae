using System;
using System.Collections.Generic;

/// <summary>A hero's skill-up record: times tried so far.</summary>
[Serializable]
public class HeroSkillUpSyncData
{
	public int bagID;
	public int times;
}
