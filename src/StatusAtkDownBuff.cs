using UnityEngine;

/// <summary>
/// Lowers the owner's attack by value (a fraction) while it lasts.
/// </summary>
public class StatusAtkDownBuff : StatusFactorBuff
{
	public StatusAtkDownBuff(Coins coin, float value, int remain)
		: base(coin, CoinsStatus.status.AtkDown, value, remain)
	{
	}
}
