using System;
using System.Collections.Generic;

/// <summary>Settings of a reward, shop item or drop: the level of the hero or equipment it gives.</summary>
[Serializable]
public class RewardParameter
{
	public int level;
}
