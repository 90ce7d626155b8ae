using UnityEngine;
using System;

/// <summary>
/// A functional area (magic circle) of the stage ("stageArea") or one a super skill creates:
/// position, kind, radius, turns it lasts, value, range, group and the chance it shows.
/// </summary>
[Serializable]
public class FunctionalAreaServerData
{
	public int id;
	public Vector3 position;
	public Stage.FunctionalAreaType type;
	public float radius;
	public int turn;
	public float value;
	public float range;
	public int groupID;
	public int percentage;
	public string param;

	public FunctionalAreaServerData()
	{
	}

	public FunctionalAreaServerData(int id, Vector3 position, Stage.FunctionalAreaType type, float radius, int turn,
	                                float value, float range, int groupID, int percentage, string param = null)
	{
		this.id = id;
		this.position = position;
		this.type = type;
		this.radius = radius;
		this.turn = turn;
		this.value = value;
		this.range = range;
		this.groupID = groupID;
		this.percentage = percentage;
		this.param = param;
	}
}
