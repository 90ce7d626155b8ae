using UnityEngine;

/// <summary>
/// Battle constants: coin size classes, their scale factor and friction.
/// </summary>
public class BattleDefine
{
	public enum CoinSize
	{
		NO = 0,
		S = 1,
		M = 2,
		L = 3,
	}

	/// <summary>
	/// Size factor of a coin: its display scale and, over 4, its collider radius (M = 2, so a
	/// middle coin has radius 0.5, one tile across). An unknown size counts as M.
	/// </summary>
	public static float GetCoinSizeFactor(CoinSize size)
	{
		switch (size)
		{
			case CoinSize.S: return 1.5f;
			case CoinSize.M: return 2f;
			case CoinSize.L: return 3f;
		}
		return 2f;
	}

	/// <summary>
	/// Extra linear drag of a coin from its size: big coins slide less far.
	/// </summary>
	public static float GetCoinSizeFriction(CoinSize size)
	{
		switch (size)
		{
			case CoinSize.S: return -0.5f;
			case CoinSize.M: return 0f;
			case CoinSize.L: return 0.5f;
		}
		return 0f;
	}
}
