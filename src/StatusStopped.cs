using UnityEngine;

/// <summary>
/// Stopped (also its dark and light kinds): a flick or a push moves the owner no more (see Coins.Move).
/// </summary>
public class StatusStopped : CoinsStatus
{
	public StatusStopped(Coins coin, int remain)
		: base(coin, CoinsStatus.status.Stopped, remain)
	{
	}

	protected override void OnInstall()
	{
		if (mCoin != null)
			mCoin.stopMove();
	}
}
