using UnityEngine;

/// <summary>
/// The kind of StatusMarking put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusMarking : StatusMarking
{
	public MonsterStatusMarking(Coins coin, Nature.Element element, float value, int remain)
		: base(coin, element, value, remain)
	{
	}
}
