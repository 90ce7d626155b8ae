using System;
using System.Collections.Generic;

/// <summary>A restriction on the team of a stage (kind and value, in groups).</summary>
[Serializable]
public class StageRestrictSyncData
{
	public int stageRestrictID;
	public int stageID;
	public int group;
	public Stage.StageRestrictionType type;
	public int value;
}
