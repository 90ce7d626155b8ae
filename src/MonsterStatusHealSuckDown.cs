using UnityEngine;

/// <summary>
/// The kind of StatusHealSuckDown put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusHealSuckDown : StatusHealSuckDown
{
	public MonsterStatusHealSuckDown(Coins coin, float value, int remain)
		: base(coin, value, remain)
	{
	}
}
