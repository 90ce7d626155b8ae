using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The ice blocks protecting a boss (its children): Reset shows them all again, AllHide takes
/// them away when the guard breaks.
/// </summary>
public class Props_IceBlockController : Props
{
	public List<Transform> blocks = new List<Transform>();

	void collect()
	{
		if (blocks.Count > 0)
			return;
		for (int i = 0; i < transform.childCount; i++)
			blocks.Add(transform.GetChild(i));
	}

	public void Reset()
	{
		collect();
		foreach (Transform b in blocks)
			if (b != null) b.gameObject.SetActive(true);
	}

	public void AllHide()
	{
		collect();
		foreach (Transform b in blocks)
			if (b != null) b.gameObject.SetActive(false);
	}
}
