/// <summary>
/// Visual cell of a GridView. Cells are reused for other data while scrolling, so Refresh must
/// set everything from the data it is given.
/// </summary>
public abstract class GridViewObject : iMono
{
	/// <summary>
	/// Index of the cell this object shows now.
	/// </summary>
	public int gridViewIndex;

	protected GridViewData gridViewData;

	protected abstract void Refresh(GridViewData gridViewData);

	internal void SetData(GridViewData data, int index)
	{
		gridViewIndex = index;
		gridViewData = data;
		data.gridViewIndex = index;
		Refresh(data);
	}

	/// <summary>
	/// Draws the current cell again.
	/// </summary>
	public void UpdateContent()
	{
		if (gridViewData != null)
		{
			Refresh(gridViewData);
		}
	}
}
