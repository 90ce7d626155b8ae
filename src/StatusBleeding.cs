using UnityEngine;

/// <summary>
/// Bleeding: the owner loses factor percent of its max HP per level at the start of each of its rounds; adding it again raises the level.
/// </summary>
public class StatusBleeding : StatusDamageOverTime
{
	public const int MAX_LEVEL = 5;

	public StatusBleeding(Coins coin, float factor, int level, int remain)
		: base(coin, CoinsStatus.status.Bleeding, remain)
	{
		value = factor;
		this.level = level < 1 ? 1 : level;
	}

	public override float RoundDamage()
	{
		return (float)mCoin.maxHP * value / 100f * level;
	}

	public override void Stack(CoinsStatus other)
	{
		if (other.remain > remain)
			remain = other.remain;
		level = Mathf.Min(level + other.level, MAX_LEVEL);
	}
}
