/// <summary>
/// Look of the hunting progress text in the battle HUD.
/// </summary>
public enum HudHuntingProgressType
{
	NATURAL,
	WARNING,
}
