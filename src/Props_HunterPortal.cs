using UnityEngine;

/// <summary>
/// A portal of a hunting map: a hero standing in it takes the team to map toMapId (param
/// "toMapId").
/// </summary>
public class Props_HunterPortal : Props
{
	public int toMapId;

	public override void setup(PropsServerData data)
	{
		base.setup(data);
		toMapId = getInt("toMapId", 0);
	}

	/// <summary>Whether a unit stands inside the portal (radius "radius", default 1).</summary>
	public bool isInside(BattleObject unit)
	{
		if (unit == null || !unit.surival)
			return false;
		return Ranger.Distance2D(unit.transform.position, transform.position) <= getFloat("radius", 1f);
	}
}
