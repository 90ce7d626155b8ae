using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The props of the stage: creates each prop of its kind from the stage data, keeps the list of
/// props and of the prop parts heroes can attack, passes the battle's moments on to them (start,
/// before the heroes attack, after the monsters moved, after a skill, a coin dying or losing its
/// collider), and saves and loads them.
/// </summary>
public class PropsController : MonoBehaviour
{
	static PropsController mInstance;

	public static PropsController getInstance()
	{
		if (mInstance == null)
			mInstance = new GameObject("PropsController").AddComponent<PropsController>();
		return mInstance;
	}

	public List<Props> propsList = new List<Props>();
	/// <summary>
	/// Prop parts with HP that heroes hit like monsters.
	/// </summary>
	public List<BattleObject> heroCanAttackList = new List<BattleObject>();
	/// <summary>
	/// How close (in world units) a hero must stop to a portal to use it.
	/// </summary>
	public float portalRadius = 1.5f;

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
	/// Creates the props of the stage (helper characters are made by the scene itself).
	/// </summary>
	public void setup(List<PropsServerData> dataList)
	{
		removeAllProps();
		if (dataList == null)
			return;
		for (int i = 0; i < dataList.Count; i++)
		{
			PropsServerData data = dataList[i];
			if (data == null || data.type == Stage.PropsType.HERO_NPC)
				continue;
			GameObject go = CreateObject(data);
			Props props = go.GetComponent<Props>();
			if (props == null)
				props = AddKind(go, data);
			props.setup(data);
			propsList.Add(props);
			foreach (PropsHpObject part in go.GetComponentsInChildren<PropsHpObject>(true))
				heroCanAttackList.Add(part);
		}
	}

	static GameObject CreateObject(PropsServerData data)
	{
		GameObject prefab = null;
		if (!string.IsNullOrEmpty(data.prefab))
		{
			prefab = AssetBundleController.GetInstance().GetAsset<GameObject>(data.prefab, data.prefab);
			if (prefab == null)
				prefab = Resources.Load<GameObject>("Prefabs/Props/" + data.prefab);
		}
		GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("Props_" + data.type);
		go.name = "Props_" + data.id;
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// The prop class of a kind of prop.
	/// </summary>
	static Props AddKind(GameObject go, PropsServerData data)
	{
		if (data.param != null && data.param.ContainsKey("toMapId"))
			return go.AddComponent<Props_HunterPortal>();
		switch (data.type)
		{
		case Stage.PropsType.DESTROY_OBSTACLE:
			return go.AddComponent<Props_HpObject>();
		case Stage.PropsType.BUG_DAMAGE_CIRCLE_SWITCH:
			return go.AddComponent<Props_OnOffCircle>();
		case Stage.PropsType.CANNON:
			return go.AddComponent<Props_OnOffTower>();
		case Stage.PropsType.EMPTY_POINT:
			return go.AddComponent<Props_EmptyPoint>();
		case Stage.PropsType.TRANSLATE_POINT_CONTROLLER:
			return go.AddComponent<Props_TranslatePointController>();
		case Stage.PropsType.ICE_BLOCK_CONTROLLER:
			return go.AddComponent<Props_IceBlockController>();
		}
		if (data.param != null && data.param.ContainsKey("circle"))
			return go.AddComponent<Props_Circle>();
		return go.AddComponent<Props>();
	}

	void Send(string message, object arg = null)
	{
		foreach (Props p in propsList.ToArray())
		{
			if (p != null && p.gameObject.activeSelf)
				p.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void onStartGame()
	{
		Send("onStartGame");
	}

	public void beforeAllHeroAttack()
	{
		Send("beforeAllHeroAttack");
	}

	public void afterMonsterMove()
	{
		Send("afterMonsterMove");
	}

	public void afterUseSkill(Heros hero, SuperSkills skill)
	{
		Send("afterUseSkill", hero);
	}

	public void afterDisableCollider(Coins coin)
	{
		Send("afterDisableCollider", coin);
	}

	/// <summary>
	/// A coin died: props react and a destroyed prop part stops being a target.
	/// </summary>
	public void coinsDie(Coins coin)
	{
		Send("coinsDie", coin);
		heroCanAttackList.RemoveAll(o => o == null);
	}

	/// <summary>
	/// The portal some living hero stands in, or null.
	/// </summary>
	public Props_HunterPortal isAnyHeroInHunterPortal()
	{
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene == null)
			return null;
		foreach (Props p in propsList)
		{
			Props_HunterPortal portal = p as Props_HunterPortal;
			if (portal == null || !portal.gameObject.activeSelf)
				continue;
			foreach (Heros h in scene.getActiveHeroList())
			{
				Vector2 d = new Vector2(h.transform.position.x - portal.transform.position.x, h.transform.position.y - portal.transform.position.y);
				if (d.magnitude <= portalRadius)
					return portal;
			}
		}
		return null;
	}

	static bool IsHeroHouse(Props p)
	{
		return p is Props_HpObject && p.param != null && p.param.ContainsKey("heroHouse") && Parser.JsonParse<bool>(p.param["heroHouse"]);
	}

	/// <summary>
	/// Whether a house the heroes must protect was destroyed (the battle is lost then).
	/// </summary>
	public bool isAnyHeroHouseDestroyed()
	{
		foreach (Props p in propsList)
		{
			if (p != null && IsHeroHouse(p) && (p as Props_HpObject).isDie())
				return true;
		}
		return false;
	}

	public void reviveAllHeroHouse()
	{
		foreach (Props p in propsList)
		{
			if (p != null && IsHeroHouse(p))
			{
				p.gameObject.SetActive(true);
				foreach (PropsHpObject part in p.GetComponentsInChildren<PropsHpObject>(true))
				{
					part.gameObject.SetActive(true);
					part.Revive();
					if (!heroCanAttackList.Contains(part))
						heroCanAttackList.Add(part);
				}
			}
		}
	}

	public void removeAllProps()
	{
		foreach (Props p in propsList)
		{
			if (p != null)
				Destroy(p.gameObject);
		}
		propsList.Clear();
		heroCanAttackList.Clear();
	}

	public List<PropsSaveData> save()
	{
		List<PropsSaveData> list = new List<PropsSaveData>();
		foreach (Props p in propsList)
		{
			if (p != null)
				list.Add(p.save());
		}
		return list;
	}

	public void load(List<PropsSaveData> list)
	{
		if (list == null)
			return;
		foreach (PropsSaveData d in list)
		{
			foreach (Props p in propsList)
			{
				if (p != null && p.pID == d.pID)
				{
					p.load(d);
					break;
				}
			}
		}
	}
}
