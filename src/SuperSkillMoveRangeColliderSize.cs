/// <summary>
/// Size of the detecting collider of a movable skill range (read from the status' param).
/// </summary>
public enum SuperSkillMoveRangeColliderSize
{
	NO,
	S,
	M,
	L,
}
