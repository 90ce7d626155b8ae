/// <summary>
/// The step of the opening tutorial the player is in (see UITutorialController.state); NONE once it
/// is passed.
/// </summary>
public enum TutorialState
{
	NONE,
	BASIC_TUTORIAL,
	DRAW_CARD
}
