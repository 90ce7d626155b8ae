using UnityEngine;

/// <summary>
/// Bug: the owner's HP cannot be healed above what it had when the bug came (its bug bar shows the cap).
/// </summary>
public class StatusBug : CoinsStatus
{
	public StatusBug(Coins coin, int remain)
		: base(coin, CoinsStatus.status.Bug, remain)
	{
	}

	protected override void OnInstall()
	{
		if (mCoin == null)
			return;
		mCoin.mFPBug = mCoin.hP;
		if (mCoin.HpBar != null)
			mCoin.HpBar.ShowBugHpBar(mCoin);
	}

	protected override void OnRemove()
	{
		if (mCoin == null)
			return;
		mCoin.mFPBug = 0f;
		if (mCoin.HpBar != null)
			mCoin.HpBar.HideBugHpBar();
	}
}
