using UnityEngine;

/// <summary>
/// Flower powder: the owner loses value (a fraction, 3% by default) of its max HP each round; water washes it off.
/// </summary>
public class StatusFlowerPowder : StatusDamageOverTime
{
	public StatusFlowerPowder(Coins coin, float value, int remain)
		: base(coin, CoinsStatus.status.FlowerPowder, remain)
	{
		this.value = value > 0 ? value : 0.03f;
	}

	public override float RoundDamage()
	{
		return (float)mCoin.maxHP * value;
	}
}
