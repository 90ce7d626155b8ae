using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The battle scene's shared objects: range and skill range shapes, aim marks, status effects,
/// the bomb, the tap effect, and the preloaded pictures of every character of the stage. Each
/// Get call gives a new instance of the prefab (a blank object named after it when the prefab is
/// missing).
/// </summary>
public class SceneResources : MonoBehaviour
{
	static SceneResources mInstance;

	public static SceneResources GetInstance()
	{
		if (mInstance == null)
			mInstance = new GameObject("SceneResources").AddComponent<SceneResources>();
		return mInstance;
	}

	const string EFFECT = "EffectsFX/Prefabs/";
	const string RANGE = "Prefabs/Range/";

	readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	readonly Dictionary<int, Sprite> characterNormal = new Dictionary<int, Sprite>();
	readonly Dictionary<int, Sprite> characterIcon = new Dictionary<int, Sprite>();

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	Transform Create(string path)
	{
		GameObject prefab;
		if (!prefabs.TryGetValue(path, out prefab))
		{
			prefab = Resources.Load<GameObject>(path);
			prefabs[path] = prefab;
		}
		GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject(path.Substring(path.LastIndexOf('/') + 1));
		go.SetActive(true);
		return go.transform;
	}

	#region shapes and marks

	/// <summary>
	/// The attack range shape, sized for the hero (no hero: unit size).
	/// </summary>
	public Transform GetRange(Coins.AttackRange attackRange, Heros hero)
	{
		Transform t = Create(RANGE + "Range_" + attackRange);
		float size = hero != null && hero.rangeFactor > 0f ? (float)hero.rangeFactor : 1f;
		t.localScale = new Vector3(size, size, 1f);
		return t;
	}

	public Transform GetSkillRange(SuperSkillRangeType rangeType, SuperSkillRange range)
	{
		Transform t = Create(RANGE + "SkillRange_" + rangeType);
		float size = SuperSkillDefine.GetSuperSkillRange(rangeType, range);
		t.localScale = new Vector3(size, size, 1f);
		return t;
	}

	public Transform GetSkillRange_Monster(SuperSkillRangeType rangeType)
	{
		return Create(RANGE + "MonsterSkillRange_" + rangeType);
	}

	public Transform GetAimEffect()
	{
		return Named(Create(EFFECT + "Status/Status_Aim"), "Status_Aim");
	}

	public Transform GetAimEffect2()
	{
		return Named(Create(EFFECT + "Status/Status_Aim2"), "Status_Aim2");
	}

	public Transform GetAimEffect_team()
	{
		return Named(Create(EFFECT + "Status/Status_Aim_team"), "Status_Aim_team");
	}

	public Transform GetAimEffect2_team()
	{
		return Named(Create(EFFECT + "Status/Status_Aim2_team"), "Status_Aim2_team");
	}

	static Transform Named(Transform t, string name)
	{
		t.name = name;
		return t;
	}

	public Transform GetBindEffect()
	{
		return Create(EFFECT + "Status/Status_Bind");
	}

	public Transform GetBulletHitEffect()
	{
		return Named(Create(EFFECT + "BattleAttack/Bullet_Hit"), "Bullet_Hit");
	}

	public Transform GetBurningEffect()
	{
		return Create(EFFECT + "Status/Status_Burning");
	}

	/// <summary>
	/// A new bomb (inactive until placed).
	/// </summary>
	public Transform GetBomb()
	{
		Transform t = Create("Prefabs/Bomb");
		if (t.GetComponent<Bomb>() == null)
			t.gameObject.AddComponent<Bomb>();
		return t;
	}

	/// <summary>
	/// The ripple where the player tapped the field.
	/// </summary>
	public void PlayTapEffect(Vector2 pos)
	{
		Transform t = Create(EFFECT + "UI/TapEffect");
		t.position = new Vector3(pos.x, pos.y, -5f);
		Destroy(t.gameObject, 0.5f);
	}

	#endregion

	#region character pictures

	/// <summary>
	/// Loads the pictures of every hero and monster of the stage before the battle starts.
	/// </summary>
	public void PreloadCharacterImage(GameData gameData)
	{
		if (gameData == null)
			return;
		foreach (BattleHeroServerData h in gameData.heroesList)
		{
			if (h != null && h.cardID > 0)
				PreloadSingleCharacterImage(h.cardID);
		}
		foreach (WaveServerData w in gameData.waves)
		{
			foreach (EnermyServerData e in w.enermyList)
			{
				if (e.monsterNo > 0)
					PreloadSingleCharacterImage(e.monsterNo);
			}
		}
	}

	/// <summary>
	/// As PreloadCharacterImage, plus the heroes of every player of the room.
	/// </summary>
	public void PreloadCharacterImage_Hunter(HunterGameData gameData)
	{
		PreloadCharacterImage(gameData);
		if (gameData == null || gameData.users == null)
			return;
		foreach (HunterUserData u in gameData.users)
		{
			if (u == null || u.stageHero == null)
				continue;
			foreach (BattleHeroServerData h in u.stageHero)
			{
				if (h != null && h.cardID > 0)
					PreloadSingleCharacterImage(h.cardID);
			}
		}
	}

	public void PreloadSingleCharacterImage(int characterID)
	{
		if (characterID <= 0 || characterNormal.ContainsKey(characterID))
			return;
		characterNormal[characterID] = UIResource.GetHeroIngamePicSprite(characterID);
		characterIcon[characterID] = UIResource.GetHeroIconSprite(characterID);
	}

	public Sprite GetCharacterImage(int characterID)
	{
		Sprite s;
		if (!characterNormal.TryGetValue(characterID, out s))
		{
			PreloadSingleCharacterImage(characterID);
			characterNormal.TryGetValue(characterID, out s);
		}
		return s;
	}

	#endregion
}
