/// <summary>
/// Which heroes the hero bag lists (kept in RuntimeData across page changes).
/// </summary>
public enum HeroBagMode
{
	ALL_HEROES
}
