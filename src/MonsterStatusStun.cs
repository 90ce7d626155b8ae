using UnityEngine;

/// <summary>
/// The kind of StatusStun put on a monster (same rules; the monster's turn code reads it).
/// </summary>
public class MonsterStatusStun : StatusStun
{
	public MonsterStatusStun(Coins coin, int remain)
		: base(coin, remain)
	{
	}

	/// <summary>A stunned monster shows its stunned face and drops its charged skill aim.</summary>
	protected override void OnInstall()
	{
		base.OnInstall();
		if (mCoin != null && mCoin.displayController != null)
			mCoin.displayController.SetFace(CoinsDisplayControl.FaceType.HURT);
	}
}
