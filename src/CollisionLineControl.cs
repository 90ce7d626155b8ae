using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The lines drawn between heroes (the six-star skill links its caster to the team). Lines come
/// from a pool, follow their two ends every physics step and go back to the pool when released.
/// </summary>
public class CollisionLineControl : MonoBehaviour
{
	static CollisionLineControl mInstance;

	public static CollisionLineControl GetInstance()
	{
		if (mInstance == null)
			mInstance = new GameObject("CollisionLineControl").AddComponent<CollisionLineControl>();
		return mInstance;
	}

	readonly List<CollisionLine> activeLines = new List<CollisionLine>();
	readonly List<CollisionLine> pool = new List<CollisionLine>();
	readonly Dictionary<Transform, int> sixLineOwners = new Dictionary<Transform, int>();

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	CollisionLine Require(Transform from, Transform to)
	{
		CollisionLine line;
		if (pool.Count > 0)
		{
			line = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
		}
		else
		{
			GameObject prefab = Resources.Load<GameObject>("Prefabs/CollisionLine");
			GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("CollisionLine");
			go.transform.SetParent(transform, false);
			line = go.GetComponent<CollisionLine>();
			if (line == null)
				line = go.AddComponent<CollisionLine>();
			if (line.line == null)
				line.line = go.AddComponent<LineRenderer>();
			if (line.line2 == null)
				line.line2 = new GameObject("line2").AddComponent<LineRenderer>();
			line.line2.transform.SetParent(go.transform, false);
		}
		line.gameObject.SetActive(true);
		line.setup(from, to);
		activeLines.Add(line);
		return line;
	}

	/// <summary>
	/// Whether the caster may draw its six-star lines now: not while its lines are still up.
	/// </summary>
	public bool enableSetSixLine(Heros master)
	{
		return master != null && !sixLineOwners.ContainsKey(master.transform);
	}

	/// <summary>
	/// A six-star line from the caster to a teammate; count is the number of teammates it links.
	/// </summary>
	public CollisionLine requireLineSix(Transform from, Transform to, int count)
	{
		int n;
		sixLineOwners.TryGetValue(from, out n);
		sixLineOwners[from] = Mathf.Min(n + 1, count);
		return Require(from, to);
	}

	public void releaseLine(CollisionLine line)
	{
		if (line == null || !activeLines.Remove(line))
			return;
		line.gameObject.SetActive(false);
		pool.Add(line);
	}

	public void releaseAllLine()
	{
		foreach (CollisionLine line in activeLines.ToArray())
			releaseLine(line);
		sixLineOwners.Clear();
	}

	void FixedUpdate()
	{
		foreach (CollisionLine line in activeLines.ToArray())
		{
			if (line == null)
				activeLines.Remove(line);
			else
				line.update();
		}
	}
}
