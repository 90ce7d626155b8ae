/// <summary>
/// Visual page of a SnapView. Page objects are reused for other pages while paging, so Refresh
/// must set everything from the data it is given.
/// </summary>
public abstract class SnapViewObject : iMono
{
	/// <summary>
	/// Index of the page this object shows now.
	/// </summary>
	public int snapViewIndex;

	protected SnapViewData snapViewData;

	protected abstract void Refresh(SnapViewData snapViewData);

	internal void SetData(SnapViewData data, int index)
	{
		if (snapViewData == data && snapViewIndex == index)
		{
			return;
		}
		snapViewIndex = index;
		snapViewData = data;
		data.snapViewIndex = index;
		Refresh(data);
	}

	/// <summary>
	/// Draws the current page again.
	/// </summary>
	public void UpdateContent()
	{
		if (snapViewData != null)
		{
			Refresh(snapViewData);
		}
	}
}
