using UnityEngine;

/// <summary>
/// The kind of StatusDefDownBuff put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusDefDownBuff : StatusDefDownBuff
{
	public MonsterStatusDefDownBuff(Coins coin, float value, int remain)
		: base(coin, value, remain)
	{
	}
}
