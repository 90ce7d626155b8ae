using UnityEngine;

/// <summary>
/// Elements of the battle units and the rules of element damage: water beats fire, fire beats
/// wood, wood beats water; light and dark beat each other. A strong hit does 1.5 times the damage,
/// a weak hit half of it.
/// </summary>
public class Nature
{
	public enum Element
	{
		NO = 0,
		WATER = 1,
		FIRE = 2,
		WOOD = 3,
		LIGHT = 4,
		DARK = 5,
		AllElement = 6,

		NONE = NO,
		FLAME = FIRE,
		EARTH = WOOD,
	}

	public const float STRONG_FACTOR = 1.5f;
	public const float WEAK_FACTOR = 0.5f;

	/// <summary>
	/// 1 when the attacking element is strong against the defending one, -1 when it is weak, 0
	/// otherwise (NO on either side is always neutral).
	/// </summary>
	public static int getIsEffectDamage(Element from, Element to)
	{
		if (from == Element.NO || to == Element.NO || from == Element.AllElement || to == Element.AllElement)
			return 0;

		if (IsStrong(from, to))
			return 1;
		if (IsStrong(to, from) && !((from == Element.LIGHT || from == Element.DARK)))
			return -1;
		return 0;
	}

	static bool IsStrong(Element from, Element to)
	{
		switch (from)
		{
			case Element.WATER: return to == Element.FIRE;
			case Element.FIRE: return to == Element.WOOD;
			case Element.WOOD: return to == Element.WATER;
			case Element.LIGHT: return to == Element.DARK;
			case Element.DARK: return to == Element.LIGHT;
		}
		return false;
	}

	public static float getElementFactor(Element from, Element to)
	{
		int effect = getIsEffectDamage(from, to);
		if (effect > 0) return STRONG_FACTOR;
		if (effect < 0) return WEAK_FACTOR;
		return 1f;
	}

	public static float elementEffectDamage(Element from, Element to, float damage)
	{
		return damage * getElementFactor(from, to);
	}

	/// <summary>
	/// Element damage of a unit hitting another; a target that carries a status changing the
	/// element rules (ElementNoDamage, ElementDamageDown) gets it applied later by its statuses.
	/// </summary>
	public static float ElementEffectDamage(Coins source, BattleObject target, float damage)
	{
		if (source == null || target == null)
			return damage;
		return elementEffectDamage(source.element, target.element, damage);
	}
}
