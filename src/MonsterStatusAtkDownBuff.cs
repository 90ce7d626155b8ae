using UnityEngine;

/// <summary>
/// The kind of StatusAtkDownBuff put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusAtkDownBuff : StatusAtkDownBuff
{
	public MonsterStatusAtkDownBuff(Coins coin, float value, int remain)
		: base(coin, value, remain)
	{
	}
}
