/// <summary>
/// One row of a ListView. Subclasses hold what their row object shows and give the row height.
/// </summary>
public class ListViewData
{
	/// <summary>
	/// Position of this row in the list it was last set up in.
	/// </summary>
	public int listViewIndex;

	/// <summary>
	/// Height of the row; 0 or less uses the row prefab's own height.
	/// </summary>
	public virtual float GetHeight()
	{
		return 0f;
	}
}
