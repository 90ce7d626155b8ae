using System;
using System.Collections.Generic;

/// <summary>
/// A hero's super skill as the battle uses it: the shape and size of its range, how its damage
/// is worked out and how much, whom it hits, its element, effect art and sound, and its list of
/// statuses (flags read at set-up and statuses given to targets). SuperSkillDefine builds it from
/// the skill's server record.
/// </summary>
[Serializable]
public class SuperSkillData
{
	public int skillId;
	public SuperSkillRangeType rangeType = SuperSkillRangeType.CIRCLE;
	public SuperSkillRange range = SuperSkillRange.MIDDLE;
	public SuperSkillDamageType damageType = SuperSkillDamageType.NO_DAMAGE;
	/// <summary>
	/// The damage factor (a multiple of the attack, a fixed amount, or a part of the HP, as
	/// damageType says).
	/// </summary>
	public float damage;
	public SuperSkillTarget target = SuperSkillTarget.ENEMY;
	public Nature.Element element = Nature.Element.NO;
	/// <summary>
	/// Name of the attack effect prefab; empty uses the default light circle, null means none.
	/// </summary>
	public string effectPrefab = string.Empty;
	public string sound = string.Empty;
	public List<SuperSkillStatus> statusList = new List<SuperSkillStatus>();
}
