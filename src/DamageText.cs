using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Damage numbers popping over the units: a pool of ANIM_AMOUNT texts used in turn (the unit picks
/// the slot, so back-to-back hits do not overwrite each other); each shows the number in the
/// colour of its kind, rises and fades.
/// </summary>
public class DamageText : MonoBehaviour
{
	public enum DamageType
	{
		NORMAL = 0,
		CRITICAL,
		BLOCK,
		CRITICAL_BLOCK,
		BLOCKCRI,
		SKILL,
		COMBO,
	}

	public const int ANIM_AMOUNT = 8;
	public const float SHOW_TIME = 0.8f;
	public const float RISE = 0.8f;

	public List<Text> texts = new List<Text>();

	public int getANIM_AMOUNT()
	{
		return ANIM_AMOUNT;
	}

	/// <summary>
	/// Makes sure the pool holds ANIM_AMOUNT texts, all hidden.
	/// </summary>
	public void Setup()
	{
		while (texts.Count < ANIM_AMOUNT)
		{
			GameObject obj = new GameObject("DamageText_" + texts.Count);
			obj.transform.SetParent(transform);
			texts.Add(obj.AddComponent<Text>());
		}
		foreach (Text t in texts)
		{
			if (t != null)
				t.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows damage at pos in slot clipName (an index). isEffectDamage: 1 strong element (shown
	/// bigger with "!"), -1 weak element, 0 neutral.
	/// </summary>
	public void Play(Vector3 pos, int damage, Nature.Element element, DamageType damageType, int isEffectDamage, string clipName)
	{
		if (texts.Count < ANIM_AMOUNT)
			Setup();
		int index;
		if (!int.TryParse(clipName, out index) || index < 0 || index >= texts.Count)
			index = 0;
		Text text = texts[index];
		if (text == null)
			return;
		string value = damage.ToString();
		if (damageType == DamageType.CRITICAL || damageType == DamageType.CRITICAL_BLOCK || damageType == DamageType.BLOCKCRI)
			value += "!";
		if (isEffectDamage > 0)
			value += "!";
		text.text = value;
		text.color = colorOf(damageType, element);
		text.fontSize = isEffectDamage > 0 ? 48 : (isEffectDamage < 0 ? 28 : 36);
		gameObject.SetActive(true);
		text.gameObject.SetActive(true);
		text.transform.position = pos;
		StartCoroutine(rise(text, pos));
	}

	IEnumerator rise(Text text, Vector3 pos)
	{
		float time = 0f;
		Color c = text.color;
		while (time < SHOW_TIME)
		{
			time += Time.deltaTime;
			float k = Mathf.Clamp01(time / SHOW_TIME);
			text.transform.position = pos + new Vector3(0, RISE * k, -1f);
			text.color = new Color(c.r, c.g, c.b, 1f - k * k);
			yield return null;
		}
		text.gameObject.SetActive(false);
	}

	static Color colorOf(DamageType type, Nature.Element element)
	{
		switch (type)
		{
			case DamageType.CRITICAL: return new Color(1f, 0.3f, 0.1f);
			case DamageType.BLOCK:
			case DamageType.CRITICAL_BLOCK:
			case DamageType.BLOCKCRI: return new Color(0.6f, 0.6f, 0.6f);
			case DamageType.COMBO: return new Color(1f, 0.85f, 0.1f);
			case DamageType.SKILL: return new Color(0.7f, 0.4f, 1f);
		}
		switch (element)
		{
			case Nature.Element.WATER: return new Color(0.3f, 0.6f, 1f);
			case Nature.Element.FIRE: return new Color(1f, 0.4f, 0.3f);
			case Nature.Element.WOOD: return new Color(0.4f, 0.9f, 0.3f);
			case Nature.Element.LIGHT: return new Color(1f, 1f, 0.6f);
			case Nature.Element.DARK: return new Color(0.7f, 0.3f, 0.9f);
		}
		return Color.white;
	}
}
