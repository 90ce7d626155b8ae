using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A fairy guarding a boss: while it lives it carries a share of the boss's damage cut
/// (CommonBoss.damageDeduction); when it dies that share is taken off the boss.
/// </summary>
public class Fairy_ProtectBoss : Monster
{
	protected float damageBossDeduction;

	public void setDamageBossDeduction(float value)
	{
		damageBossDeduction = value;
	}

	public float getDamageBossDeduction()
	{
		return damageBossDeduction;
	}

	protected override void AfterKilled()
	{
		base.AfterKilled();
		if (damageBossDeduction <= 0)
			return;
		foreach (Monster m in mBattleScene.monstersList)
		{
			CommonBoss boss = m as CommonBoss;
			if (boss != null && !boss.isDie())
				boss.damageDeduction = Mathf.Max(0f, boss.damageDeduction - damageBossDeduction);
		}
	}

	/// <summary>
	/// A revived fairy takes its share of the guard back.
	/// </summary>
	public override void Revive(float theHP)
	{
		base.Revive(theHP);
		if (damageBossDeduction <= 0)
			return;
		foreach (Monster m in mBattleScene.monstersList)
		{
			CommonBoss boss = m as CommonBoss;
			if (boss != null && !boss.isDie())
				boss.damageDeduction = Mathf.Min(1f, boss.damageDeduction + damageBossDeduction);
		}
	}
}
