using UnityEngine;

/// <summary>
/// Raises the owner's defence by value (a fraction) while it lasts.
/// </summary>
public class StatusDefUpBuff : StatusFactorBuff
{
	public StatusDefUpBuff(Coins coin, float value, int remain)
		: base(coin, CoinsStatus.status.DefUp, value, remain)
	{
	}
}
