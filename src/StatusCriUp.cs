using UnityEngine;

/// <summary>
/// Raises the owner's critical chance by value (a fraction) while it lasts.
/// </summary>
public class StatusCriUp : StatusFactorBuff
{
	public StatusCriUp(Coins coin, float value, int remain)
		: base(coin, CoinsStatus.status.CriUp, value, remain)
	{
	}
}
