using System;
using System.Collections.Generic;

/// <summary>
/// A reward the server gave by itself with a result (e.g. a stage's clear reward): its name and the
/// ids of the rows of the reward table it gives.
/// </summary>
[Serializable]
public class AutoRewardData
{
	public string name = string.Empty;
	public List<int> rewardIDs = new List<int>();

	public string translatedName { get { return StringDefine.Translate(name); } }
}
