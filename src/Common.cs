using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Small helpers shared by the game: list conversions of battle units, angles, random picks,
/// resource loading, touch input and text helpers.
/// </summary>
public class Common
{
	#region Battle unit lists

	public static List<BattleObject> convertHeroToBattleObject(List<Heros> list)
	{
		List<BattleObject> result = new List<BattleObject>();
		if (list != null)
			foreach (Heros h in list) result.Add(h);
		return result;
	}

	public static List<BattleObject> convertMonsterToBattleObject(List<Monster> list)
	{
		List<BattleObject> result = new List<BattleObject>();
		if (list != null)
			foreach (Monster m in list) result.Add(m);
		return result;
	}

	/// <summary>The heroes of the list (other units are left out).</summary>
	public static List<Heros> convertBattleObjectToHero(List<BattleObject> list)
	{
		List<Heros> result = new List<Heros>();
		if (list != null)
			foreach (BattleObject o in list)
				if (o is Heros) result.Add(o as Heros);
		return result;
	}

	/// <summary>The monsters of the list (other units are left out).</summary>
	public static List<Monster> convertBattleObjectToMonster(List<BattleObject> list)
	{
		List<Monster> result = new List<Monster>();
		if (list != null)
			foreach (BattleObject o in list)
				if (o is Monster) result.Add(o as Monster);
		return result;
	}

	public static List<Transform> convertHerosToTransform(List<Heros> list)
	{
		List<Transform> result = new List<Transform>();
		if (list != null)
			foreach (Heros h in list)
				if (h != null) result.Add(h.transform);
		return result;
	}

	public static List<Transform> convertPropsToTransform(List<Props> list)
	{
		List<Transform> result = new List<Transform>();
		if (list != null)
			foreach (Props p in list)
				if (p != null) result.Add(p.transform);
		return result;
	}

	/// <summary>
	/// count different units of the list picked at random (all of them when the list is
	/// shorter), drawn with the battle's random numbers so hunting players stay in step.
	/// </summary>
	public static List<BattleObject> getRandomBattleObject(List<BattleObject> list, int count)
	{
		List<BattleObject> pool = new List<BattleObject>(list ?? new List<BattleObject>());
		List<BattleObject> result = new List<BattleObject>();
		while (result.Count < count && pool.Count > 0)
		{
			int index = TempSceneController.GetInstance().getRandomRange(0, pool.Count);
			if (index < 0 || index >= pool.Count) index = 0;
			result.Add(pool[index]);
			pool.RemoveAt(index);
		}
		return result;
	}

	#endregion

	/// <summary>
	/// Angle in degrees (counter-clockwise from the x axis) of the line from one point to another.
	/// </summary>
	public static float getAngle(Vector3 from, Vector3 to)
	{
		return Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;
	}

	public static bool IsArrayIndexExist<T>(IList<T> array, int index)
	{
		return array != null && index >= 0 && index < array.Count;
	}

	/// <summary>
	/// An int value of a parameter object (a dictionary, or its JSON text); defaultValue when the
	/// key is not there.
	/// </summary>
	public static int getIntByKey(Dictionary<string, object> param, string key, int defaultValue)
	{
		if (param == null || !param.ContainsKey(key) || param[key] == null)
			return defaultValue;
		return Parser.JsonParse<int>(param[key]);
	}

	public static int getIntByKey(string paramJson, string key, int defaultValue)
	{
		if (string.IsNullOrEmpty(paramJson))
			return defaultValue;
		return getIntByKey(MiniJSON.Json.Deserialize(paramJson) as Dictionary<string, object>, key, defaultValue);
	}

	/// <summary>
	/// Price after purchaseTimes buys when each buy adds valueRate (a share of the base value) to
	/// it, capped at maxValue (0: no cap); e.g. 100 after 2 buys at 0.5 costs 200.
	/// </summary>
	public static int CostAccumulate(float value, float purchaseTimes, float valueRate, float maxValue)
	{
		double cost = value;
		if (purchaseTimes > 0)
			cost = value * (1.0 + valueRate * purchaseTimes);
		int result = (int)Math.Round(cost);
		if (maxValue > 0 && result > maxValue)
			result = (int)maxValue;
		return result;
	}

	/// <summary>
	/// A colour from "#rrggbb" or "#rrggbbaa".
	/// </summary>
	public static Color Hex2Color(string hex)
	{
		if (string.IsNullOrEmpty(hex))
			return Color.white;
		hex = hex.TrimStart('#');
		float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
		float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
		float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
		float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
		return new Color(r, g, b, a);
	}

	/// <summary>
	/// Text escaped for sending (as JavaScript escape() does: letters, digits and @*_+-./ stay,
	/// other characters become %XX or %uXXXX).
	/// </summary>
	public static string Escape(string text)
	{
		if (text == null)
			return string.Empty;
		StringBuilder sb = new StringBuilder();
		foreach (char c in text)
		{
			if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "@*_+-./".IndexOf(c) >= 0)
				sb.Append(c);
			else if (c < 256)
				sb.Append('%').Append(((int)c).ToString("X2"));
			else
				sb.Append("%u").Append(((int)c).ToString("X4"));
		}
		return sb.ToString();
	}

	#region Resources

	public static Transform GetResources(string path)
	{
		GameObject obj = Resources.Load<GameObject>(path);
		return obj != null ? obj.transform : null;
	}

	public static Texture GetTexture(string path)
	{
		return Resources.Load<Texture>(path);
	}

	public static Sprite LoadSprite(string path)
	{
		return Resources.Load<Sprite>(path);
	}

	#endregion

	#region Touch

	public static int GetTouchCount()
	{
		if (Input.touchCount > 0)
			return Input.touchCount;
		return Input.GetMouseButton(0) ? 1 : 0;
	}

	public static Vector2 GetTouchPosition(int index)
	{
		if (Input.touchCount > index)
			return Input.GetTouch(index).position;
		return new Vector2(Input.mousePosition.x, Input.mousePosition.y);
	}

	public static bool IsTouchUp()
	{
		for (int i = 0; i < Input.touchCount; i++)
		{
			TouchPhase phase = Input.GetTouch(i).phase;
			if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
				return true;
		}
		return Input.GetMouseButtonUp(0);
	}

	#endregion
}
