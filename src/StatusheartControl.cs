using UnityEngine;

/// <summary>
/// Charmed: the owner turns on its own side (a monster attacks monsters), and its moves are not its own.
/// </summary>
public class StatusheartControl : CoinsStatus
{
	public StatusheartControl(Coins coin, int remain)
		: base(coin, CoinsStatus.status.heartControl, remain)
	{
	}
}
