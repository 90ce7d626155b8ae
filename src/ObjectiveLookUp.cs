/// <summary>
/// The kinds of stage objectives (the rating stars of a stage).
/// </summary>
public class ObjectiveLookUp
{
	public enum ObjectiveType
	{
		NONE = 0,
		CLEAR_STAGE,
		MOVE_LESS_THAN,
		NO_HERO_DIE,
		KILL_ALL_MONSTER,
		COMBO_MORE_THAN,
		USE_SKILL_LESS_THAN,
		NO_ITEM_USED,
	}
}
