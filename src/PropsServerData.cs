/*
 * Describes a placed prop. Because param is not serialized, its contents travel as JSON in
 * paramJson, so WriteData must run before the object is serialized and LoadData after it is read
 * back, or param is lost.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// One prop placed on the stage ("stageProps"): its id, position, kind, rewards, prefab and param.
/// </summary>
[Serializable]
public class PropsServerData
{
	public int id;
	public float x;
	public float y;
	public Stage.PropsType type;
	public List<RewardServerData> reward;
	public string prefab = string.Empty;
	[NonSerialized]
	public Dictionary<string, object> param = new Dictionary<string, object>();
	public string paramJson = string.Empty;

	public PropsServerData()
	{
	}

	public PropsServerData(int id, float x, float y, Stage.PropsType type, List<RewardServerData> reward, string prefab, Dictionary<string, object> param)
	{
		this.id = id;
		this.x = x;
		this.y = y;
		this.type = type;
		this.reward = reward;
		this.prefab = prefab;
		this.param = param ?? new Dictionary<string, object>();
	}

	public Vector3 position {
		get { return new Vector3(x, y, 0f); }
	}

	public void WriteData()
	{
		paramJson = param == null ? string.Empty : Json.Serialize(param);
	}

	public void LoadData()
	{
		// An empty string, or JSON that is not an object, leaves param as a new empty dictionary,
		// never null.
		param = string.IsNullOrEmpty(paramJson) ? new Dictionary<string, object>() : (Json.Deserialize(paramJson) as Dictionary<string, object> ?? new Dictionary<string, object>());
	}
}
