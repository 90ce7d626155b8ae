using UnityEngine;

/// <summary>
/// Base of every unit on the battle field (BattleObject and its kinds): a component on the unit's
/// game object, with the JSON value reading its passive-skill code uses.
/// </summary>
public class CommonObject : MonoBehaviour
{
	/// <summary>
	/// Reads a value of the skill and stage data (a JSON number, bool, string, list or object)
	/// as T.
	/// </summary>
	protected static T JsonParse<T>(object value)
	{
		return Parser.JsonParse<T>(value);
	}
}
