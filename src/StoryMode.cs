/// <summary>
/// Which side of the main story the player is browsing: the normal chapters or their hard-mode
/// twins.
/// </summary>
public enum StoryMode
{
	NORMAL,
	HARD
}
