using System;
using System.Collections.Generic;

/// <summary>An item a stage can drop.</summary>
[Serializable]
public class StageDropSyncData
{
	public int stageDropID;
	public int stageID;
	public int rewardID;
	public float rate;
}
