using UnityEngine;

/// <summary>
/// A mark of one element with a level (1 to 4): each new mark of the same element raises the level; a skill of that element pays level times its value out and uses the mark up (UpdateStatus).
/// </summary>
public class StatusMarking : CoinsStatus
{
	public const int MAX_LEVEL = 4;

	public Nature.Element curElement
	{
		get { return element; }
		set { element = value; }
	}

	public StatusMarking(Coins coin, Nature.Element element, float value, int remain)
		: base(coin, CoinsStatus.status.Marking, remain)
	{
		this.element = element;
		this.value = value;
		level = 1;
	}

	public override void Stack(CoinsStatus other)
	{
		if (other.element != element)
		{
			element = other.element;
			level = 1;
		}
		else
		{
			level = Mathf.Min(level + 1, MAX_LEVEL);
		}
		value = other.value;
		if (other.remain > remain)
			remain = other.remain;
	}

	/// <summary>A mark added without rounds stays until a skill uses it up.</summary>
	public override void OnEndSelfRound()
	{
		if (remain <= 0)
			return;
		base.OnEndSelfRound();
	}

	/// <summary>Hits of the mark's element on the owner grow by value per level.</summary>
	public override float OnBeforeAttacked(Coins from, float attackPoint, Nature.Element fromElement)
	{
		if (fromElement == element && element != Nature.Element.NO)
			return attackPoint * (1f + value * level);
		return attackPoint;
	}
}
