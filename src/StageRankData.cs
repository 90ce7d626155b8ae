using System;
using System.Collections.Generic;

/// <summary>A ranking event (a ranking stage over a period).</summary>
[Serializable]
public class StageRankData
{
	public int stageRankID;
	public int stageID;
	public string name = string.Empty;
	public string startDate = string.Empty;
	public string endDate = string.Empty;
	public DateTime startDateTime { get { return startDate.GetConvertFromString(); } }
	public DateTime endDateTime { get { return endDate.GetConvertFromString(); } }
}
