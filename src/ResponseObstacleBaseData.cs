using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The spiked obstacles of the map that react to heroes, saved with a battle in progress: which
/// of them are raised and how many turns each stays so.
/// </summary>
[Serializable]
public class ResponseObstacleBaseData
{
	public List<Vector3> positions = new List<Vector3>();
	public List<bool> raised = new List<bool>();
	public List<int> remainTurn = new List<int>();
}
