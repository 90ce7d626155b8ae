using UnityEngine;

/// <summary>
/// The owner's hits miss with the chance value (a missed hit does the minimum damage).
/// </summary>
public class StatusMissAttack : CoinsStatus
{
	public StatusMissAttack(Coins coin, float value, int remain)
		: base(coin, CoinsStatus.status.MissAttack, remain)
	{
		this.value = value;
	}

	public override float OnFinalizeDamage(BattleObject target, Coins source, float damage)
	{
		if (TempSceneController.GetInstance().getRandomValue() < value)
		{
			AttackEffectController.getInstance().playMissEffect(target.transform, 0);
			return 0f;
		}
		return damage;
	}
}
