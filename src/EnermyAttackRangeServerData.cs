using System;

/// <summary>
/// An enemy's attack kind and its two range values.
/// </summary>
[Serializable]
public class EnermyAttackRangeServerData
{
	public Coins.AttackType type;
	public float range1;
	public float range2;

	public EnermyAttackRangeServerData()
	{
	}

	public EnermyAttackRangeServerData(Coins.AttackType type, float range1, float range2)
	{
		this.type = type;
		this.range1 = range1;
		this.range2 = range2;
	}
}
