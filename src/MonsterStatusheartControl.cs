using UnityEngine;

/// <summary>
/// The kind of StatusheartControl put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusheartControl : StatusheartControl
{
	public MonsterStatusheartControl(Coins coin, int remain)
		: base(coin, remain)
	{
	}
}
