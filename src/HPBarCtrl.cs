using UnityEngine;

/// <summary>
/// The large HP bar of a boss: moved between the anchor points of the boss's shapes, and it shows
/// the HP as "left / max".
/// </summary>
public class HPBarCtrl : HpBar
{
	public void UpdateBossHpBar(BattleObject unit, bool noAnim = false)
	{
		UpdateHpBar(unit, noAnim);
		if (remainText != null && unit != null)
			remainText.text = ((int)(float)unit.hP) + " / " + ((int)(float)unit.maxHP);
	}
}
