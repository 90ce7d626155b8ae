using UnityEngine;

/// <summary>
/// Cuts the hits of one race on the owner by value.
/// </summary>
public class StatusRaceDamageDown : CoinsStatus
{
	public Coins.Race race;

	public StatusRaceDamageDown(Coins coin, Coins.Race race, float value, int remain)
		: base(coin, CoinsStatus.status.RaceDamageDown, remain)
	{
		this.race = race;
		this.value = value;
		value2 = (int)race;
	}

	public override float OnBeforeAttacked(Coins from, float attackPoint, Nature.Element fromElement)
	{
		if (from != null && (race == Coins.Race.NO || from.race == race))
			return attackPoint * Mathf.Max(0f, 1f - value);
		return attackPoint;
	}
}
