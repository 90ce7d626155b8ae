using System;

/// <summary>
/// Visual row of a ListView. Rows are reused for other data while scrolling, so Refresh must set
/// everything from the data it is given.
/// </summary>
public abstract class ListViewObject : iMono
{
	/// <summary>
	/// Index of the row this object shows now.
	/// </summary>
	public int listViewIndex;

	protected ListViewData listViewData;

	/// <summary>
	/// Set by the list view when rows are selectable: called when this row is clicked.
	/// </summary>
	internal Action onSelected;

	internal bool isSelectWired;

	protected abstract void Refresh(ListViewData listViewData);

	internal void SetData(ListViewData data, int index)
	{
		listViewIndex = index;
		listViewData = data;
		data.listViewIndex = index;
		Refresh(data);
	}

	/// <summary>
	/// Draws the current row again.
	/// </summary>
	public void UpdateContent()
	{
		if (listViewData != null)
		{
			Refresh(listViewData);
		}
	}

	/// <summary>
	/// Click on the row (wired to the row's Button by the list view).
	/// </summary>
	public void OnClickSelect()
	{
		if (onSelected != null)
		{
			onSelected();
		}
	}
}
