using UnityEngine;

/// <summary>
/// Frozen: the owner loses its actions while it lasts.
/// </summary>
public class StatusFrozen : CoinsStatus
{
	public StatusFrozen(Coins coin, int remain)
		: base(coin, CoinsStatus.status.Frozen, remain)
	{
	}

	public override bool blockAction
	{
		get { return true; }
	}
}
