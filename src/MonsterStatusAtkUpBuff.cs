using UnityEngine;

/// <summary>
/// The kind of StatusAtkUpBuff put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusAtkUpBuff : StatusAtkUpBuff
{
	public MonsterStatusAtkUpBuff(Coins coin, float value, int remain)
		: base(coin, value, remain)
	{
	}
}
