using UnityEngine;

/// <summary>
/// Base of the statuses that hurt their owner at the start of each of its rounds (poison, fire, bleeding, flower powder).
/// </summary>
public abstract class StatusDamageOverTime : CoinsStatus
{
	protected StatusDamageOverTime(Coins coin, CoinsStatus.status theStatus, int remain)
		: base(coin, theStatus, remain)
	{
	}

	/// <summary>Damage of one round.</summary>
	public abstract float RoundDamage();

	protected virtual string effectPath
	{
		get { return string.Empty; }
	}

	public override void OnStartAction()
	{
		if (mCoin == null || mCoin.isDie())
			return;
		float damage = RoundDamage();
		if (damage < 1f)
			damage = 1f;
		if (effectPath != string.Empty)
			AttackEffectController.getInstance().PlayEffect(effectPath, 1.5f, mCoin.transform);
		mCoin.DirectDamage(damage, false);
	}
}
