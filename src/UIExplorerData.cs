using System;

/// <summary>
/// A chapter's explorer (idle expedition) for the explorer pages: whether it is running and when it
/// ends.
/// </summary>
public class UIExplorerData
{
	public ChapterExplorerStaticInfo explorerServerData { get; private set; }

	public int chapterId { get { return explorerServerData.chapterId; } }
	public bool isExplorering { get { return explorerServerData.active; } }
	public DateTime startDate { get { return explorerServerData.startDateTime; } }
	public DateTime endDate { get { return explorerServerData.endDateTime; } }

	public UIExplorerData(ChapterExplorerStaticInfo explorerServerData)
	{
		this.explorerServerData = explorerServerData;
	}
}
