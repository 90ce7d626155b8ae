using UnityEngine;
using System;

/// <summary>
/// A circle a monster or boss placed on the field, saved with a battle in progress: its kind,
/// position, radius, value, turns left and the id of the monster that made it.
/// </summary>
[Serializable]
public class MonsterMagicCircleData
{
	public Stage.FunctionalAreaType type;
	public Vector3 position;
	public float radius;
	public float value;
	public int remainTurn;
	public int ownerID;
}
