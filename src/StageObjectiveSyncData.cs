using System;
using System.Collections.Generic;

/// <summary>An objective of a stage; the main one decides the clear.</summary>
[Serializable]
public class StageObjectiveSyncData
{
	public int stageObjectiveID;
	public int stageID;
	public int type;
	public int value;
	public bool isMain;
	public string description = string.Empty;
	public string translatedDescription { get { return StringDefine.Translate(description); } }
}
