using System;
using UnityEngine;

/// <summary>Base of data classes that write themselves as JSON (their serialized fields).</summary>
[Serializable]
public class JsonBase
{
	public string ToJson()
	{
		return JsonUtility.ToJson(this);
	}
}
