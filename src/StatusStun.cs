using UnityEngine;

/// <summary>
/// Stunned: the owner loses its actions while it lasts.
/// </summary>
public class StatusStun : CoinsStatus
{
	public StatusStun(Coins coin, int remain)
		: base(coin, CoinsStatus.status.Stunned, remain)
	{
	}

	public override bool blockAction
	{
		get { return true; }
	}
}
