using UnityEngine;

/// <summary>
/// A circle on the floor that acts on the units stopping in it (for heroes when forHero is set,
/// else for monsters); it counts how often it fired.
/// </summary>
public class Props_Circle : Props
{
	public bool forHero = true;
	protected int triggerTime;

	public override void setup(PropsServerData data)
	{
		base.setup(data);
		forHero = getBool("forHero", true);
		triggerTime = 0;
	}

	public int getTriggerTime()
	{
		return triggerTime;
	}

	/// <summary>
	/// A unit stopped in the circle: counted when it is of the side the circle is for.
	/// </summary>
	public bool trigger(Coins coin)
	{
		if (coin == null || (coin is Heros) != forHero)
			return false;
		triggerTime++;
		StatisticController.GetInstance().AddToBattleStat(forHero ? BattleStatName.Hero_Land_On_Circle : BattleStatName.Enemy_Land_On_Circle, 1);
		return true;
	}

	public override PropsSaveData save()
	{
		PropsSaveData data = base.save();
		data.i1 = triggerTime;
		return data;
	}

	public override void load(PropsSaveData data)
	{
		base.load(data);
		triggerTime = data.i1;
	}
}
