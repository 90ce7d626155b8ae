using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The stage row of a loaded stage (chapter, world, names, map prefab, size, wave count, story,
/// money and exp) with its parsed param and tutorial ids.
/// </summary>
[Serializable]
public class StageInfo
{
	public int chapterID;
	public string chapterName = string.Empty;
	public int worldID;
	public World.WorldType worldType;
	public string worldName = string.Empty;
	public int stageID;
	public int stageNo;
	public string stageName = string.Empty;
	public string stageDesc = string.Empty;
	public string prefabName = string.Empty;
	public int userStageID;
	public Vector2 size;
	public int wave;
	public string story = string.Empty;
	public int money;
	public int exp;
	public List<int> tutorials = new List<int>();
	public StageParamServerData theParams = new StageParamServerData();
	[NonSerialized]
	public List<StageObjectiveServerData> objectives = new List<StageObjectiveServerData>();

	public bool haveObjectives {
		get { return objectives != null && objectives.Count > 0; }
	}
}
