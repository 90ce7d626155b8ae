using UnityEngine;

/// <summary>
/// Cuts the damage of one element (AllElement: of every element) by value while it lasts; with noDamage set, hits of that element do nothing (ElementNoDamage).
/// </summary>
public class StatusElementDeduction : CoinsStatus
{
	public StatusElementDeduction(Coins coin, Nature.Element element, float value, int remain, bool noDamage)
		: base(coin, noDamage ? CoinsStatus.status.ElementNoDamage : CoinsStatus.status.ElementDamageDown, remain)
	{
		this.element = element;
		this.value = noDamage ? 1f : value;
	}

	/// <summary>Slot of Coins.damageReduce: one per element, 6 for every element.</summary>
	protected int reduceIndex
	{
		get
		{
			if (element == Nature.Element.AllElement || element == Nature.Element.NO)
				return 6;
			return (int)element;
		}
	}

	protected override void OnInstall()
	{
		if (mCoin != null && mCoin.damageReduce != null && reduceIndex < mCoin.damageReduce.Count)
			mCoin.damageReduce[reduceIndex] += value;
	}

	protected override void OnRemove()
	{
		if (mCoin != null && mCoin.damageReduce != null && reduceIndex < mCoin.damageReduce.Count)
			mCoin.damageReduce[reduceIndex] -= value;
	}
}
