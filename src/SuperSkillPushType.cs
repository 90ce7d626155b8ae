/// <summary>
/// How a pushing super skill moves its targets (read from the status' remain).
/// </summary>
public enum SuperSkillPushType
{
	DEFAULT,
}
