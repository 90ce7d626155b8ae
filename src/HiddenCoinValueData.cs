using System;

/// <summary>
/// Saved state of a HiddenCoinValue.
/// </summary>
[Serializable]
public class HiddenCoinValueData
{
	public int remain;
	public int atk;
	public int def;
	public int rcv;
	public int hp;
	public bool installed;
}
