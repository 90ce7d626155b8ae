/*
 * Holds one achievement for display: the player's currentValue against the target value, the
 * completed and collected flags and the reward list. Name and description are translated again on
 * every read.
 */
using System;
using System.Collections.Generic;

/// <summary>An achievement with the player's progress and its reward.</summary>
[Serializable]
public class AchievementPopupData
{
	public int achievementID;
	public UserDefine.AchievementGroup group;
	public string name = string.Empty;
	public string description = string.Empty;
	public int currentValue;
	public int value;
	public bool completed;
	public bool collected;
	public List<RewardSyncData> reward = new List<RewardSyncData>();
	public string translatedName { get { return StringDefine.Translate(name); } }
	public string translatedDescription { get { return StringDefine.Translate(description); } }
}
