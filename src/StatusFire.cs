using UnityEngine;

/// <summary>
/// Burning: the owner loses a twentieth of its max HP at the start of each of its rounds; it spreads on contact and water puts it out.
/// </summary>
public class StatusFire : StatusDamageOverTime
{
	public const float DAMAGE_FACTOR = 0.05f;

	public StatusFire(Coins coin, int remain)
		: base(coin, CoinsStatus.status.Fire, remain)
	{
	}

	public override float RoundDamage()
	{
		return (float)mCoin.maxHP * DAMAGE_FACTOR;
	}

	protected override string effectPath
	{
		get { return "EffectsFX/Prefabs/BattleStatus/Status_Burning"; }
	}
}
