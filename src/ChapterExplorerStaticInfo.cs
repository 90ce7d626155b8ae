using System;
using System.Collections.Generic;

/// <summary>A chapter's explorer (idle expedition) and the player's running expedition in it.</summary>
[Serializable]
public class ChapterExplorerStaticInfo
{
	public int chapterID;
	public int explorerID;
	public int hours;
	public int cost;
	public bool active;
	public bool free;
	public string startDate = string.Empty;
	public string endDate = string.Empty;
	public int chapterId { get { return chapterID; } }
	public DateTime startDateTime { get { return startDate.GetConvertFromString(); } }
	public DateTime endDateTime { get { return endDate.GetConvertFromString(); } }
}
