using System;
using System.Collections.Generic;

/// <summary>The reward of one day of the login calendar, and whether it was taken.</summary>
[Serializable]
public class LoginRewardData
{
	public int day;
	public Stage.RewardType type;
	public int value;
	public int amount = 1;
	public int level;
	public bool collected;
}
