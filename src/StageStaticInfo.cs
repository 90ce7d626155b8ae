using System;
using System.Collections.Generic;

/// <summary>A row of the stage table with the player's progress in it.</summary>
[Serializable]
public class StageStaticInfo
{
	public int stageID;
	public int chapterID;
	public int worldID;
	public Stage.StageType type;
	public Stage.StageStatus status;
	public string name = string.Empty;
	public string description = string.Empty;
	public string story = string.Empty;
	// Stars earned (0: never cleared).
	public int rating;
	public int requiredAp;
	public int rewardCoins;
	public int rewardExp;
	// Plays left today, the currency that buys more, and when they refill.
	public int times;
	public UserDefine.CurrencyType timesCurrency;
	public string timesRefreshDate = string.Empty;
	public bool canClean;
	public bool canCleanNow;
	public bool noFriend;
	public bool assignTeam;
	public List<UIDefine.StageFeatureType> features = new List<UIDefine.StageFeatureType>();
	// Open period and weekdays ("0123456", Sunday = 0) of period stages.
	public string startDate = string.Empty;
	public string endDate = string.Empty;
	public string weekDay = string.Empty;

	public int id { get { return stageID; } }
	public int chapterId { get { return chapterID; } }

	public string translatedName { get { return StringDefine.Translate(name); } }
	public string translatedDescription { get { return StringDefine.Translate(description); } }

	public DateTime startDateTime { get { return startDate.GetConvertFromString(); } }
	public DateTime endDateTime { get { return endDate.GetConvertFromString(); } }
	public DateTime timesRefreshDateTime { get { return timesRefreshDate.GetConvertFromString(); } }
}
