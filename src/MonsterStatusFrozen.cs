using UnityEngine;

/// <summary>
/// The kind of StatusFrozen put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusFrozen : StatusFrozen
{
	public MonsterStatusFrozen(Coins coin, int remain)
		: base(coin, remain)
	{
	}

	protected override void OnInstall()
	{
		base.OnInstall();
		if (mCoin != null)
			mCoin.stopMove();
	}
}
