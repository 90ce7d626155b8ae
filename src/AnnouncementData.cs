using System;
using System.Collections.Generic;

/// <summary>A notice of the game, with its banners and the page it opens.</summary>
[Serializable]
public class AnnouncementData
{
	public int announcementID;
	public string title = string.Empty;
	public string content = string.Empty;
	public string banner = string.Empty;
	public string banner2 = string.Empty;
	public string url = string.Empty;
	public string startDate = string.Empty;
	public string endDate = string.Empty;
}
