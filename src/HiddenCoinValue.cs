using UnityEngine;

/// <summary>
/// A stat transfer kept on a unit for some rounds (ATK_TO, DEF_TO, HP_TO, RCV_TO skills): while
/// installed its values add to the unit's attack, defence, recover and max HP; each round of the
/// unit one round passes, and with none left it is taken off (an HP gain that goes also takes the
/// HP it gave).
/// </summary>
public class HiddenCoinValue
{
	public int remain;
	public int atk;
	public int def;
	public int rcv;
	public int hp;
	public bool installed;

	protected Coins mCoin;

	public HiddenCoinValue(Coins coin, int remain, int atk, int def, int rcv, int hp)
	{
		mCoin = coin;
		this.remain = remain;
		this.atk = atk;
		this.def = def;
		this.rcv = rcv;
		this.hp = hp;
	}

	public HiddenCoinValue(Coins coin, HiddenCoinValueData data)
		: this(coin, data.remain, data.atk, data.def, data.rcv, data.hp)
	{
		installed = data.installed;
	}

	/// <summary>
	/// The values start to count; HP moves with the max HP.
	/// </summary>
	public void install()
	{
		if (installed)
			return;
		installed = true;
		if (mCoin != null && hp != 0)
		{
			mCoin.mHP = Mathf.Max(1f, (float)mCoin.mHP + hp);
			if (mCoin.HpBar != null)
				mCoin.HpBar.UpdateHpBar(mCoin);
		}
	}

	public void uninstall()
	{
		if (!installed)
			return;
		installed = false;
		if (mCoin != null && hp != 0)
		{
			mCoin.mHP = Mathf.Clamp((float)mCoin.mHP - hp, 1f, (float)mCoin.maxHP);
			if (mCoin.HpBar != null)
				mCoin.HpBar.UpdateHpBar(mCoin);
		}
	}

	/// <summary>
	/// One round passes; returns true (and uninstalls) when none is left.
	/// </summary>
	public bool passRound()
	{
		remain--;
		if (remain <= 0)
		{
			uninstall();
			return true;
		}
		return false;
	}

	public HiddenCoinValueData save()
	{
		HiddenCoinValueData data = new HiddenCoinValueData();
		data.remain = remain;
		data.atk = atk;
		data.def = def;
		data.rcv = rcv;
		data.hp = hp;
		data.installed = installed;
		return data;
	}
}
