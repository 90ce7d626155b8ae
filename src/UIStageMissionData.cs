/*
 * Exposes one stage mission row to the UI: the getters read straight from the server record, and
 * the constructor parses the record's param JSON string into a Parameter object with Unity's
 * JsonUtility.
 */
using System;
using UnityEngine;

public class UIStageMissionData
{
	public UIStageMissionData (StageMissionSyncData stageMissionServerData) {
		this.stageMissionServerData = stageMissionServerData;
		this.paramter = JsonUtility.FromJson<Parameter> (stageMissionServerData.param);
	}

	public StageMissionSyncData stageMissionServerData { get; private set; }
	public Parameter paramter { get; private set; }

	public int missionID { get { return stageMissionServerData.stageMissionID; } }
	public int stageID { get { return stageMissionServerData.stageID; } }
	public bool clear { get { return stageMissionServerData.clear; } }
	public string name { get { return stageMissionServerData.translatedName; } }
	public string description { get { return stageMissionServerData.translatedDescription; } }

	[Serializable]
	public class Parameter {
	}
}
