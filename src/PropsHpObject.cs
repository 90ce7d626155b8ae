using UnityEngine;

/// <summary>
/// The hittable body of a prop with HP: a battle unit of kind PROPS that heroes (or monsters)
/// can damage; it breaks at 0 HP.
/// </summary>
public class PropsHpObject : BattleObject
{
	protected Props_HpObject mProps;

	public void SetUpProps(Props_HpObject props, float hp, float def)
	{
		mProps = props;
		SetUp(props != null ? props.pID : 0, hp, def, props != null ? props.element : Nature.Element.NO, (int)BattleDefine.CoinSize.M);
		if (HpBar != null)
			HpBar.UpdateHpBarWithoutAnim(this);
	}

	protected override void setBattleObjectType()
	{
		battleObjectType = BattleObjectType.PROPS;
	}

	/// <summary>Whether heroes may hit it now.</summary>
	public bool getCanAttack()
	{
		return surival && (mProps == null || mProps._HERO_CAN_ATTACK);
	}

	protected override void AfterAttacked(Coins from, float damage, float fromHp)
	{
		if (hP <= 0 && surival)
			Killed();
	}

	protected override void AfterAttacked()
	{
		if (hP <= 0 && surival)
			Killed();
	}

	protected override void AfterKilled()
	{
		base.AfterKilled();
		StatisticController.GetInstance().AddToBattleStat(BattleStatName.Number_Of_Prop_Destroy, 1);
		StartCoroutine(DieAnim());
	}
}
