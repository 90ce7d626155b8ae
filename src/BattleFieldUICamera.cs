using UnityEngine;

/// <summary>
/// The camera of the effects drawn over the battle field (hit sparks when heroes collide).
/// </summary>
public class BattleFieldUICamera : MonoBehaviour
{
	static BattleFieldUICamera mInstance;

	public static BattleFieldUICamera GetInstance()
	{
		if (mInstance == null)
			mInstance = new GameObject("BattleFieldUICamera").AddComponent<BattleFieldUICamera>();
		return mInstance;
	}

	public Camera uiCamera;
	public string collisionEffectPath = "EffectsFX/Prefabs/BattleAttack/HeroCollision";
	public float effectTime = 0.5f;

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
	/// Plays the collision spark at a world point of the field.
	/// </summary>
	public void PlayHeroCollisionEffect(Vector2 pos)
	{
		GameObject prefab = Resources.Load<GameObject>(collisionEffectPath);
		GameObject effect = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("HeroCollisionEffect");
		effect.transform.SetParent(transform, false);
		effect.transform.position = new Vector3(pos.x, pos.y, -5f);
		effect.SetActive(true);
		Destroy(effect, effectTime);
	}
}
