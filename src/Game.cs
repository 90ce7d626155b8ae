using System;
using System.Collections.Generic;

/// <summary>
/// Entry points shared by the menus: the session's runtime data, the main UI controller of the
/// main scene, and the values of the server's config table.
/// </summary>
public static class Game
{
	public static RuntimeData runtimeData { get { return RuntimeData._instance; } }

	public static MainUIController mainUIController { get { return MainUIController.GetInstance(); } }

	/// <summary>The config value under key, as T; defaultValue when the table lacks it.</summary>
	public static T GetConfigValue<T>(string key, T defaultValue = default(T))
	{
		string value = DB.GetInstance().GetConfigValue(key);
		if (value == null)
			return defaultValue;
		if (typeof(T) == typeof(string))
			return (T)(object)value;
		return Parser.JsonParse<T>(value);
	}
}
