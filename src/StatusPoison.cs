using UnityEngine;

/// <summary>
/// Poison: the owner loses a share of the poisoner's attack (value) at the start of each of its rounds.
/// </summary>
public class StatusPoison : StatusDamageOverTime
{
	public const float DAMAGE_FACTOR = 0.3f;

	public StatusPoison(Coins coin, float atk, int remain)
		: base(coin, CoinsStatus.status.Posion, remain)
	{
		value = atk;
	}

	public override float RoundDamage()
	{
		return value * DAMAGE_FACTOR;
	}

	protected override string effectPath
	{
		get { return "EffectsFX/Prefabs/BattleStatus/Status_Poison"; }
	}
}
