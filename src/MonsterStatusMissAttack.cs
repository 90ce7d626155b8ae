using UnityEngine;

/// <summary>
/// The kind of StatusMissAttack put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusMissAttack : StatusMissAttack
{
	public MonsterStatusMissAttack(Coins coin, float value, int remain)
		: base(coin, value, remain)
	{
	}
}
