/// <summary>
/// One cell of a GridView. Subclasses hold what their cell object shows.
/// </summary>
public class GridViewData
{
	/// <summary>
	/// Position of this cell in the grid it was last set up in.
	/// </summary>
	public int gridViewIndex;
}
