using UnityEngine;

/// <summary>
/// The kind of StatusFire put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusFire : StatusFire
{
	public MonsterStatusFire(Coins coin, int remain)
		: base(coin, remain)
	{
	}
}
