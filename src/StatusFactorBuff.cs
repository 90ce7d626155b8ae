using UnityEngine;

/// <summary>
/// Base of the statuses that change a stat factor of their owner (attack, defence, critical, heal): the owner sums them again whenever one comes or goes.
/// </summary>
public class StatusFactorBuff : CoinsStatus
{
	public StatusFactorBuff(Coins coin, CoinsStatus.status theStatus, float value, int remain)
		: base(coin, theStatus, remain)
	{
		this.value = value;
	}

	protected override void OnInstall()
	{
		if (mCoin != null)
		{
			mCoin.RecalculateStatusFactors();
			mCoin.showStatusIcon(theStatus);
		}
	}

	protected override void OnRemove()
	{
		if (mCoin != null)
			mCoin.RecalculateStatusFactors();
	}
}
