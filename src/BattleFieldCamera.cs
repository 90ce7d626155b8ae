using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The camera over the battle field. It frames its targets (the acting hero, a monster using a
/// skill, monsters entering, a bomb dropping), keeps inside the map, and shakes on big hits.
/// The spawn and skill methods return how long the camera needs, so callers can wait for it.
/// </summary>
public class BattleFieldCamera : MonoBehaviour
{
	static BattleFieldCamera mInstance;

	public static BattleFieldCamera getInstance()
	{
		if (mInstance == null)
			mInstance = new GameObject("BattleFieldCamera").AddComponent<BattleFieldCamera>();
		return mInstance;
	}

	/// <summary>
	/// The design aspect (width / height) of the game's screens.
	/// </summary>
	public const float DESIGN_ASPECT = 9f / 16f;

	/// <summary>
	/// An orthographic size made for the design aspect, widened for narrower screens so the
	/// field keeps its width.
	/// </summary>
	public static float Resize(float size)
	{
		if (Screen.height <= 0)
			return size;
		float aspect = (float)Screen.width / Screen.height;
		return aspect < DESIGN_ASPECT ? size * DESIGN_ASPECT / aspect : size;
	}

	public Camera battleFieldCamera;
	public List<Transform> targetList = new List<Transform>();
	/// <summary>
	/// Skips the next framing move (set when a popup changes the view).
	/// </summary>
	public bool disableOnce;
	public float followSpeed = 5f;
	public float moveTime = 0.5f;

	Bounds mapBounds;
	bool hasMap;
	float shakeTime;
	float shakePower = 0.2f;
	Vector3 basePosition;

	void Awake()
	{
		mInstance = this;
		if (battleFieldCamera == null)
			battleFieldCamera = GetComponent<Camera>();
		if (battleFieldCamera == null)
			battleFieldCamera = gameObject.AddComponent<Camera>();
		battleFieldCamera.orthographic = true;
		basePosition = transform.position;
	}

	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	/// <summary>
	/// Takes the map's edge to keep the view inside it, and looks at the middle of the map.
	/// </summary>
	public void setup(EdgeCollider2D edge)
	{
		hasMap = false;
		if (edge == null || edge.points == null || edge.points.Length == 0)
			return;
		Vector3 offset = edge.transform.position;
		Vector3 first = new Vector3(edge.points[0].x + offset.x, edge.points[0].y + offset.y, 0f);
		mapBounds = new Bounds(first, Vector3.zero);
		foreach (Vector2 p in edge.points)
			mapBounds.Encapsulate(new Vector3(p.x + offset.x, p.y + offset.y, 0f));
		hasMap = true;
		basePosition = new Vector3(mapBounds.center.x, mapBounds.center.y, transform.position.z == 0f ? -10f : transform.position.z);
		transform.position = Clamp(basePosition);
	}

	#region targets

	public void addTarget(Transform t)
	{
		if (t != null && !targetList.Contains(t))
			targetList.Add(t);
	}

	public void addTarget(BattleObject o)
	{
		if (o != null)
			addTarget(o.transform);
	}

	public void addTarget(List<Monster> list)
	{
		if (list == null)
			return;
		foreach (Monster m in list)
			addTarget(m);
	}

	public void removeAllTarget()
	{
		targetList.Clear();
	}

	#endregion

	#region framing (each returns the time it needs)

	/// <summary>
	/// Frames monsters entering the field; null just resets the view to the whole map.
	/// </summary>
	public float spawnMonster(List<Monster> monsters)
	{
		if (monsters == null || monsters.Count == 0)
		{
			removeAllTarget();
			return 0f;
		}
		addTarget(monsters);
		return moveTime + 0.1f * monsters.Count;
	}

	public float spawnNpc(List<HeroNpc> npcs)
	{
		if (npcs == null || npcs.Count == 0)
			return 0f;
		foreach (HeroNpc n in npcs)
			addTarget(n);
		return moveTime + 0.1f * npcs.Count;
	}

	public float spawnObject(BattleObject o)
	{
		if (o == null)
			return 0f;
		removeAllTarget();
		addTarget(o);
		return moveTime;
	}

	public void heroReadyMove(Heros hero)
	{
		removeAllTarget();
		addTarget(hero);
	}

	/// <summary>
	/// Frames the hero aiming a skill; a zoomSize above 0 sets the view to show that range.
	/// </summary>
	public void heroReadyUseSkill(Heros hero, float zoomSize = 0f)
	{
		removeAllTarget();
		addTarget(hero);
		if (zoomSize > 0f && battleFieldCamera != null)
			battleFieldCamera.orthographicSize = Resize(zoomSize);
	}

	/// <summary>
	/// Frames the hero using its skill and the targets it hits.
	/// </summary>
	public float heroUseSkill(Heros hero, List<BattleObject> targetInHit = null)
	{
		addTarget(hero);
		if (targetInHit != null)
		{
			foreach (BattleObject o in targetInHit)
				addTarget(o);
		}
		shake(0.1f);
		return moveTime + (targetInHit != null && targetInHit.Count > 0 ? 0.2f : 0f);
	}

	public float monsterUseSkill(BattleObject monster)
	{
		removeAllTarget();
		addTarget(monster);
		return moveTime;
	}

	public float monsterUseSkill(BattleObject monster, List<BattleObject> targets)
	{
		removeAllTarget();
		addTarget(monster);
		if (targets != null)
		{
			foreach (BattleObject o in targets)
				addTarget(o);
		}
		return moveTime + (targets != null && targets.Count > 0 ? 0.2f : 0f);
	}

	public float monsterUseSkill(BattleObject monster, Transform target)
	{
		removeAllTarget();
		addTarget(monster);
		addTarget(target);
		return moveTime + 0.2f;
	}

	public float objectAttack(BattleObject attacker, List<BattleObject> targets)
	{
		addTarget(attacker);
		if (targets != null)
		{
			foreach (BattleObject o in targets)
				addTarget(o);
		}
		return moveTime + (targets != null && targets.Count > 0 ? 0.2f : 0f);
	}

	public void objectMove(BattleObject o)
	{
		removeAllTarget();
		addTarget(o);
	}

	public void shake(float time)
	{
		shakeTime = Mathf.Max(shakeTime, time);
	}

	#endregion

	/// <summary>
	/// The point the camera wants: the middle of its living targets, inside the map.
	/// </summary>
	public Vector3 GetTargetPosition()
	{
		targetList.RemoveAll(t => t == null);
		Vector3 pos = basePosition;
		int n = 0;
		Vector3 sum = Vector3.zero;
		foreach (Transform t in targetList)
		{
			if (!t.gameObject.activeInHierarchy)
				continue;
			sum += t.position;
			n++;
		}
		if (n > 0)
		{
			pos.x = sum.x / n;
			pos.y = sum.y / n;
		}
		return Clamp(pos);
	}

	Vector3 Clamp(Vector3 pos)
	{
		if (!hasMap || battleFieldCamera == null)
			return pos;
		float halfH = battleFieldCamera.orthographicSize;
		float halfW = halfH * battleFieldCamera.aspect;
		float minX = mapBounds.min.x + halfW, maxX = mapBounds.max.x - halfW;
		float minY = mapBounds.min.y + halfH, maxY = mapBounds.max.y - halfH;
		pos.x = minX > maxX ? mapBounds.center.x : Mathf.Clamp(pos.x, minX, maxX);
		pos.y = minY > maxY ? mapBounds.center.y : Mathf.Clamp(pos.y, minY, maxY);
		return pos;
	}

	void LateUpdate()
	{
		if (disableOnce)
		{
			disableOnce = false;
			return;
		}
		Vector3 target = GetTargetPosition();
		target.z = transform.position.z;
		Vector3 pos = Vector3.Lerp(transform.position, target, Mathf.Clamp01(Time.deltaTime * followSpeed));
		if (shakeTime > 0f)
		{
			shakeTime -= Time.deltaTime;
			pos.x += (Random.value - 0.5f) * shakePower;
			pos.y += (Random.value - 0.5f) * shakePower;
		}
		transform.position = pos;
	}
}
