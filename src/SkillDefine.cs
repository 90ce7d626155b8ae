using System;

/// <summary>
/// Skill kinds as the server marks them.
/// </summary>
public class SkillDefine
{
	/// <summary>
	/// The "type" of a skill record: what the skill is for its owner in battle. The server also
	/// sends skills no longer in use (CANCELED), which the battle skips.
	/// </summary>
	public enum SkillTypeForPlayerInBattle
	{
		CANCELED,
		SUPER_SKILL,
		LEADER_SKILL,
		PASSIVE,
		SPECIAL_PASSIVE,
	}
}
