using UnityEngine;

/// <summary>
/// Cuts the hits of one attack type (melee, range or mage) on the owner by value.
/// </summary>
public class StatusAttackTypeDamageDown : CoinsStatus
{
	public Coins.AttackType attackType;

	public StatusAttackTypeDamageDown(Coins coin, Coins.AttackType attackType, float value, int remain)
		: base(coin, CoinsStatus.status.AttackTypeDamageDown, remain)
	{
		this.attackType = attackType;
		this.value = value;
		value2 = (int)attackType;
	}

	public override float OnBeforeAttacked(Coins from, float attackPoint, Nature.Element fromElement)
	{
		if (from != null && (attackType == Coins.AttackType.NO || from.attackType == attackType))
			return attackPoint * Mathf.Max(0f, 1f - value);
		return attackPoint;
	}
}
