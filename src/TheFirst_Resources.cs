using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The pictures tutorial pages show, found by name.
/// </summary>
public class TheFirst_Resources : MonoBehaviour
{
	public List<Sprite> resouces = new List<Sprite>();

	public Sprite Find(string name)
	{
		foreach (Sprite s in resouces)
		{
			if (s != null && s.name == name)
				return s;
		}
		return null;
	}
}
