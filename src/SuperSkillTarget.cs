/// <summary>
/// Whom a super skill's effects go to.
/// </summary>
public enum SuperSkillTarget
{
	TEAM,
	ALL,
	ENEMY,
	SELF,
}
