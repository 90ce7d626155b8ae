/// <summary>
/// The backdrop a menu page shows behind a world, chapter or stage: the story backdrops for normal
/// and hard mode, the home backdrop, and the night and day world maps.
/// </summary>
public enum BackgroundID
{
	NORMAL,
	HARD,
	HOME,
	NIGHT_WORLD,
	DAY_WORLD
}
