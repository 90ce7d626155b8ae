/// <summary>
/// How a super skill's damage is worked out.
/// </summary>
public enum SuperSkillDamageType
{
	NO_DAMAGE,
	FIX_DAMAGE,
	LOWER_HP_KILL,
	HEAL_DAMAGE,
	CLEAR_MARKING_DAMAGE,
	PERCENT_DAMAGE,
}
