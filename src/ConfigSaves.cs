using UnityEngine;

/// <summary>
/// Reads the game's locally saved config and index files (JSON text) back into their classes.
/// </summary>
public static class ConfigSaves
{
	/// <summary>The object written in json, or default(T) for empty text.</summary>
	public static T CreateFromJSON<T>(string json)
	{
		if (string.IsNullOrEmpty(json))
			return default(T);
		return JsonUtility.FromJson<T>(json);
	}
}
