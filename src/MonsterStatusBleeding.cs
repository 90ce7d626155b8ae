using UnityEngine;

/// <summary>
/// The kind of StatusBleeding put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusBleeding : StatusBleeding
{
	public MonsterStatusBleeding(Coins coin, float factor, int level, int remain)
		: base(coin, factor, level, remain)
	{
	}
}
