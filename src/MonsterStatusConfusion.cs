using UnityEngine;

/// <summary>
/// The kind of StatusConfusion put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusConfusion : StatusConfusion
{
	public MonsterStatusConfusion(Coins coin, int remain)
		: base(coin, remain)
	{
	}
}
