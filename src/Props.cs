using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A prop of the stage (obstacle, switch, circle, cannon, portal ...), placed from its stage data.
/// Its param gives its kind's settings; an attacking prop has an element and an attack type.
/// </summary>
public class Props : MonoBehaviour
{
	public int pID;
	public Stage.PropsType propsType = Stage.PropsType.NO;
	public Nature.Element element = Nature.Element.NO;
	public Coins.AttackType attackType = Coins.AttackType.NO;
	public Dictionary<string, object> param = new Dictionary<string, object>();
	public List<RewardServerData> reward;
	public string prefab = string.Empty;

	/// <summary>
	/// Places the prop from its stage data; element ("element") and attack type ("attackType")
	/// come from its param.
	/// </summary>
	public virtual void setup(PropsServerData data)
	{
		pID = data.id;
		propsType = data.type;
		param = data.param ?? new Dictionary<string, object>();
		reward = data.reward;
		prefab = data.prefab;
		element = (Nature.Element)getInt("element", 0);
		attackType = (Coins.AttackType)getInt("attackType", (int)Coins.AttackType.NO);
		TempSceneController scene = TempSceneController.GetInstance();
		float z = scene != null ? scene.GetDepth(data.position) : 0f;
		transform.position = new Vector3(data.x, data.y, z);
	}

	protected int getInt(string key, int defaultValue)
	{
		return Common.getIntByKey(param, key, defaultValue);
	}

	protected float getFloat(string key, float defaultValue)
	{
		if (param == null || !param.ContainsKey(key) || param[key] == null)
			return defaultValue;
		return Parser.JsonParse<float>(param[key]);
	}

	protected bool getBool(string key, bool defaultValue)
	{
		if (param == null || !param.ContainsKey(key) || param[key] == null)
			return defaultValue;
		return Parser.JsonParse<bool>(param[key]);
	}

	public virtual PropsSaveData save()
	{
		PropsSaveData data = new PropsSaveData();
		data.pID = pID;
		data.x = transform.position.x;
		data.y = transform.position.y;
		data.z = transform.position.z;
		data.active = gameObject.activeSelf;
		return data;
	}

	/// <summary>
	/// z comes from the scene depth for this x and y, as for the battle units.
	/// </summary>
	public void setPosition(float x, float y)
	{
		transform.position = new Vector3(x, y, TempSceneController.GetInstance().GetDepth(new Vector3(x, y, 0)));
	}

	public virtual void load(PropsSaveData data)
	{
		transform.position = new Vector3(data.x, data.y, data.z);
		gameObject.SetActive(data.active);
	}
}
