using System;

/// <summary>
/// Saved state of one status of a unit (see CoinsStatus.save / load).
/// </summary>
[Serializable]
public class CoinsStatusData
{
	public CoinsStatus.status mStatus;
	public int remain;
	public int level;
	public float value;
	public float value2;
	public int element;
}
