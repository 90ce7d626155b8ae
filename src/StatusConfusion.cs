using UnityEngine;

/// <summary>
/// Confused: the owner's next moves go in a random direction.
/// </summary>
public class StatusConfusion : CoinsStatus
{
	public StatusConfusion(Coins coin, int remain)
		: base(coin, CoinsStatus.status.Confusion, remain)
	{
	}

	/// <summary>The direction a confused move takes instead of the aimed one.</summary>
	public static Vector2 RandomDirection()
	{
		float angle = TempSceneController.GetInstance().getRandomValue() * 360f * Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
	}
}
