using UnityEngine;

/// <summary>
/// The kind of StatusPoison put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusPoison : StatusPoison
{
	public MonsterStatusPoison(Coins coin, float atk, int remain)
		: base(coin, atk, remain)
	{
	}
}
