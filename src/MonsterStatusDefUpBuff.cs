using UnityEngine;

/// <summary>
/// The kind of StatusDefUpBuff put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusDefUpBuff : StatusDefUpBuff
{
	public MonsterStatusDefUpBuff(Coins coin, float value, int remain)
		: base(coin, value, remain)
	{
	}
}
