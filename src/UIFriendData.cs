using System;

/// <summary>
/// A friend (or partner) for the friend lists and the stage team panel: the hero card they lend,
/// with who they are and when they were last online.
/// </summary>
public class UIFriendData : UIHeroData
{
	public FriendData friendServerData { get; private set; }

	public int userID { get { return friendServerData.userID; } }
	public string friendName { get { return friendServerData.name; } }
	/// <summary>The friend's player level.</summary>
	public int rank { get { return friendServerData.level; } }
	public int friendTeamID { get { return friendServerData.teamID; } }
	public bool isFriend { get { return friendServerData.isFriend; } }
	public DateTime lastLoginDate { get { return friendServerData.lastLoginDate.GetConvertFromString(); } }

	/// <summary>A lent hero's leader skill works only for a real friend, not a foreign partner.</summary>
	public bool isLeaderSkillActive { get { return isFriend; } }

	/// <summary>
	/// How long ago the friend was last online, in the largest whole unit (days, hours, minutes),
	/// through the translated LAST_LOGIN_* texts.
	/// </summary>
	public string lastLoginDateText
	{
		get
		{
			if (string.IsNullOrEmpty(friendServerData.lastLoginDate)) return "-";
			TimeSpan span = TimerController.getInstance().getCurrentTime() - lastLoginDate;
			if (span.TotalDays >= 1) return Translate.T("LAST_LOGIN_DAYS", (int)span.TotalDays);
			if (span.TotalHours >= 1) return Translate.T("LAST_LOGIN_HOURS", (int)span.TotalHours);
			return Translate.T("LAST_LOGIN_MINUTES", Math.Max(0, (int)span.TotalMinutes));
		}
	}

	public UIFriendData(FriendData friendServerData) : base(friendServerData.card)
	{
		this.friendServerData = friendServerData;
	}
}
