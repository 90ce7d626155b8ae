using System;
using System.Collections.Generic;

/// <summary>A mission of a stage (extra objective with a reward).</summary>
[Serializable]
public class StageMissionSyncData
{
	public int stageMissionID;
	public int stageID;
	public int type;
	public int value;
	public string name = string.Empty;
	public string description = string.Empty;
	// The mission's settings as JSON text.
	public string param = string.Empty;
	public bool clear;
	public int rewardID;
	public string translatedName { get { return StringDefine.Translate(name); } }
	public string translatedDescription { get { return StringDefine.Translate(description); } }
}
