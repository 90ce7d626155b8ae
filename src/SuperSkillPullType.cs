/// <summary>
/// How a pulling super skill draws its targets in (read from the status' remain).
/// </summary>
public enum SuperSkillPullType
{
	DEFAULT,
	RAFFLESIA,
}
