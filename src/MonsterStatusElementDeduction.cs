using UnityEngine;

/// <summary>
/// The kind of StatusElementDeduction put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusElementDeduction : StatusElementDeduction
{
	public MonsterStatusElementDeduction(Coins coin, Nature.Element element, float value, int remain, bool noDamage)
		: base(coin, element, value, remain, noDamage)
	{
	}
}
