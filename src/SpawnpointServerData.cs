using UnityEngine;
using System;

/// <summary>
/// Where and how a unit enters the field.
/// </summary>
[Serializable]
public class SpawnpointServerData
{
	public Vector3 position;
	public Stage.SpawnType type;

	public SpawnpointServerData()
	{
	}

	public SpawnpointServerData(Vector3 position, Stage.SpawnType type)
	{
		this.position = position;
		this.type = type;
	}
}
