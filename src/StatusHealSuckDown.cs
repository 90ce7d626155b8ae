using UnityEngine;

/// <summary>
/// Cuts every heal the owner receives by value (a fraction) while it lasts.
/// </summary>
public class StatusHealSuckDown : StatusFactorBuff
{
	public StatusHealSuckDown(Coins coin, float value, int remain)
		: base(coin, CoinsStatus.status.HealSuckDown, value, remain)
	{
	}
}
