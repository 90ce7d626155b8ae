/// <summary>
/// Size class of a super skill's attack range (NO: no range).
/// </summary>
public enum SuperSkillRange
{
	SMALL,
	MIDDLE,
	BIG,
	NO,
}
