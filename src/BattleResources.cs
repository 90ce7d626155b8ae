using UnityEngine;

/// <summary>
/// The prefabs the battle creates units from: hero, monster, summon, helper character (hero NPC)
/// and bomb. Prefabs the scene does not wire are loaded from Resources; each carries its unit
/// component, so every copy has it.
/// </summary>
public class BattleResources : MonoBehaviour
{
	static BattleResources mInstance;

	public static BattleResources instance {
		get {
			if (mInstance == null)
				mInstance = new GameObject("BattleResources").AddComponent<BattleResources>();
			return mInstance;
		}
	}

	public Transform hero;
	public Transform monster;
	public Transform summon;
	public Transform heroNpc;
	public Transform bomb;

	void Awake()
	{
		mInstance = this;
		hero = Prefab<Heros>(hero, "Prefabs/Hero");
		monster = Prefab<Monster>(monster, "Prefabs/Monster");
		summon = Prefab<Summon>(summon, "Prefabs/Summon");
		heroNpc = Prefab<HeroNpc>(heroNpc, "Prefabs/HeroNpc");
		bomb = Prefab<Bomb>(bomb, "Prefabs/Bomb");
	}

	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	/// <summary>
	/// Every unit prefab is a round body: Coins.SetUp sizes its CircleCollider2D, moves use its
	/// Rigidbody2D. A unit prefab that lacks them (a blank stand-in) gets them.
	/// </summary>
	public static void AddBody(GameObject prefab)
	{
		if (prefab.GetComponent<CircleCollider2D>() == null)
			prefab.AddComponent<CircleCollider2D>();
		if (prefab.GetComponent<Rigidbody2D>() == null)
			prefab.AddComponent<Rigidbody2D>();
	}

	/// <summary>
	/// A wired prefab is kept; a blank object standing in the scene for it (a child of this
	/// object) is replaced by the prefab from Resources.
	/// </summary>
	Transform Prefab<T>(Transform current, string path) where T : Component
	{
		if (current == null || current.parent == transform)
		{
			if (current != null)
				Destroy(current.gameObject);
			current = Resources.Load<GameObject>(path).transform;
		}
		AddBody(current.gameObject);
		if (current.GetComponent<T>() == null)
			current.gameObject.AddComponent<T>();
		return current;
	}
}
