/// <summary>
/// Shape of a super skill's attack range.
/// </summary>
public enum SuperSkillRangeType
{
	FAN,
	RECTANGLE,
	CIRCLE,
	FULLSCREEN,
	RECTANGLEANDCIRCLE,
	NULL,
	TARGET_ONE,
	TARGET_TWO,
}
