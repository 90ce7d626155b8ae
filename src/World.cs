/// <summary>World kinds and fixed worlds.</summary>
public static class World
{
	// The id of the tutorial world.
	public const int TUTOR = 1;

	public enum WorldType
	{
		NO = 0,
		STORY,
		HARDSTORY,
		SIDESTORY,
		SPECIAL,
		PERIOD,
		HUNTING,
		RANK,
		TUTORIAL,
		MINI_GAME
	}
}
