using UnityEngine;

/// <summary>
/// Lowers the owner's defence by value (a fraction) while it lasts.
/// </summary>
public class StatusDefDownBuff : StatusFactorBuff
{
	public StatusDefDownBuff(Coins coin, float value, int remain)
		: base(coin, CoinsStatus.status.DefDown, value, remain)
	{
	}
}
