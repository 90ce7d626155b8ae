using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Range checks on the battle field. A range value is the diameter of the range circle (its
/// display scale), so its radius is half of it; a target counts as inside when its edge (a quarter
/// of its coin size) reaches the circle.
/// </summary>
public class Ranger
{
	public static float Distance2D(Vector3 a, Vector3 b)
	{
		return Vector2.Distance(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
	}

	public static bool CheckInRange(float range, Vector3 from, Vector3 to, float targetSize)
	{
		return Distance2D(from, to) - targetSize / 4f <= range / 2f;
	}

	/// <summary>
	/// Whether target lies inside the attack range (rangeFactor) of source.
	/// </summary>
	public static bool CheckInRange(Coins source, BattleObject target)
	{
		if (source == null || target == null)
			return false;
		return CheckInRange((float)source.rangeFactor, source.transform.position, target.transform.position, (float)target.coinSize);
	}

	/// <summary>
	/// How deep target stands in source's range: 3 in the inner third, 2 in the middle third, 1 in
	/// the outer third, 0 outside.
	/// </summary>
	public static int CheckInSweetDistance(Coins source, BattleObject target)
	{
		if (!CheckInRange(source, target))
			return 0;
		float radius = (float)source.rangeFactor / 2f;
		if (radius <= 0)
			return 1;
		float depth = Distance2D(source.transform.position, target.transform.position) - (float)target.coinSize / 4f;
		if (depth <= radius / 3f)
			return 3;
		if (depth <= radius * 2f / 3f)
			return 2;
		return 1;
	}

	/// <summary>
	/// The targets of the list whose edge lies within radius of center.
	/// </summary>
	public static List<BattleObject> checkInRange(Vector3 center, float radius, List<BattleObject> targets)
	{
		List<BattleObject> result = new List<BattleObject>();
		if (targets == null)
			return result;
		foreach (BattleObject target in targets)
		{
			if (target == null)
				continue;
			if (Distance2D(center, target.transform.position) - (float)target.coinSize / 4f <= radius)
				result.Add(target);
		}
		return result;
	}
}
