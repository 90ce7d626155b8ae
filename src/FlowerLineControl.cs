using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out the vines of binding skills from a pool and takes them back.
/// </summary>
public class FlowerLineControl : MonoBehaviour
{
	static FlowerLineControl mInstance;

	public static FlowerLineControl GetInstance()
	{
		if (mInstance == null)
			mInstance = new GameObject("FlowerLineControl").AddComponent<FlowerLineControl>();
		return mInstance;
	}

	readonly List<FlowerLine> pool = new List<FlowerLine>();
	readonly List<FlowerLine> active = new List<FlowerLine>();

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	/// <summary>
	/// A vine from the hero to the target (type picks the look).
	/// </summary>
	public FlowerLine RequireLine(Coins master, Transform target, int type)
	{
		FlowerLine line;
		if (pool.Count > 0)
		{
			line = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
		}
		else
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/FlowerLine");
			GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("FlowerLine");
			go.transform.SetParent(transform, false);
			line = go.GetComponent<FlowerLine>();
			if (line == null)
				line = go.AddComponent<FlowerLine>();
		}
		line.gameObject.SetActive(true);
		line.setup(master != null ? master.transform : null, target, type);
		active.Add(line);
		return line;
	}

	public void ReleaseLine(FlowerLine line)
	{
		if (line == null || !active.Remove(line))
			return;
		line.gameObject.SetActive(false);
		pool.Add(line);
	}
}
