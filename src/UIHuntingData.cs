using System;
using SmartCity.Socket.Data;

/// <summary>
/// A hunting boss open in the district: its stage and the time it is open (from the socket's
/// district info; the stage's own period when the server sends none).
/// </summary>
public class UIHuntingData
{
	public UIStageData stageData { get; private set; }
	public DateTime startDate { get; private set; }
	public DateTime endDate { get; private set; }

	public int stageId { get { return stageData.stageId; } }

	public UIChapterData chapterData { get { return stageData.chapterData; } }

	/// <summary>The banner art of the boss: its chapter's banner.</summary>
	public string bannerSpriteName
	{
		get { return chapterData != null ? chapterData.bannerSpriteName : string.Empty; }
	}

	public string title { get { return stageData.stageName; } }

	/// <summary>Whether the boss can be hunted now.</summary>
	public bool isOpen
	{
		get
		{
			DateTime now = TimerController.getInstance().getCurrentTime();
			return now >= startDate && now <= endDate;
		}
	}

	public UIHuntingData(UIStageData stageData, DistrictInfo.HuntingBoss boss)
	{
		this.stageData = stageData;
		// The socket sends unix seconds; 0 means the stage's own period.
		startDate = boss != null && boss.startTime > 0 ? FromUnixSeconds(boss.startTime) : stageData.startDate;
		endDate = boss != null && boss.endTime > 0 ? FromUnixSeconds(boss.endTime) : (stageData.haveTimeLimit ? stageData.endDate : DateTime.MaxValue);
	}

	static DateTime FromUnixSeconds(long seconds)
	{
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
	}
}
