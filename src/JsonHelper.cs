/*
 * Wraps the array text as the "items" field of an object so that JsonUtility can read it into a
 * List<T>. Null, empty and non-array input all give an empty list, never null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Reads a top-level JSON array, which JsonUtility cannot read by itself.</summary>
public static class JsonHelper
{
	[Serializable]
	class Wrapper<T>
	{
		public List<T> items = new List<T>();
	}

	public static List<T> GetJsonArray<T>(string json)
	{
		if (string.IsNullOrEmpty(json))
			return new List<T>();
		string trimmed = json.Trim();
		// Any text that does not start with "[" after trimming, such as a JSON object, gives an
		// empty list instead of an error.
		if (!trimmed.StartsWith("["))
			return new List<T>();
		Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>("{\"items\":" + trimmed + "}");
		return wrapper == null || wrapper.items == null ? new List<T>() : wrapper.items;
	}
}
