using UnityEngine;

/// <summary>
/// A marked point of the map (param "pointType"): used by bosses as pool inside / outside
/// spots.
/// </summary>
public class Props_EmptyPoint : Props
{
	public enum PointType
	{
		NORMAL = 0,
		POOL_INSIDE,
		POOL_OUTSIDE,
	}

	public PointType pointType = PointType.NORMAL;

	public override void setup(PropsServerData data)
	{
		base.setup(data);
		pointType = (PointType)getInt("pointType", 0);
	}

	public PointType GetPointType()
	{
		return pointType;
	}
}
