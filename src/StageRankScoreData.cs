using System;
using System.Collections.Generic;

/// <summary>How ranking points are scored in a ranking event.</summary>
[Serializable]
public class StageRankScoreData
{
	public int stageRankScoreID;
	public int stageRankID;
	public int type;
	public int value;
	public int point;
}
