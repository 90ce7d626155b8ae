using UnityEngine;

/// <summary>
/// Raises the owner's attack by value (a fraction) while it lasts.
/// </summary>
public class StatusAtkUpBuff : StatusFactorBuff
{
	public StatusAtkUpBuff(Coins coin, float value, int remain)
		: base(coin, CoinsStatus.status.AtkUp, value, remain)
	{
	}
}
