using UnityEngine;

/// <summary>
/// The kind of StatusStopped put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusStopped : StatusStopped
{
	public MonsterStatusStopped(Coins coin, int remain)
		: base(coin, remain)
	{
	}
}
