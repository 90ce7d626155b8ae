using System;
using UnityEngine;

/// <summary>
/// Grid of cells of type D drawn by reused cell objects O (see ScrollViewBase): the cells fill
/// rows of setting.columns from the top, centred in the frame.
/// </summary>
public class GridView<D, O> : ScrollViewBase<D, O> where D : GridViewData where O : GridViewObject
{
	public GridViewSetting gridViewSetting;

	private Vector2 cellSize;

	public GridView(GridViewSetting gridViewSetting)
	{
		this.gridViewSetting = gridViewSetting;
		Build("GridView", gridViewSetting.gridViewObjectPrefab, gridViewSetting.parent_RT, gridViewSetting.haveMask, gridViewSetting.scrollBarMargin);
		cellSize = ScrollViewUtil.GetPrefabSize(gridViewSetting.gridViewObjectPrefab, gridViewSetting.defaultCellSize);
	}

	/// <summary>
	/// Shows datas at the normalized scroll position (1 top, 0 bottom).
	/// </summary>
	public void Setup(D[] datas, float normalizedPosition)
	{
		SetDatas(datas, normalizedPosition);
	}

	/// <summary>
	/// Shows new cells, keeping the scrolled distance.
	/// </summary>
	public void Refresh(D[] datas)
	{
		SetDatas(datas, null);
	}

	private int Columns
	{
		get { return Mathf.Max(1, gridViewSetting.columns); }
	}

	protected override float GetContentHeight()
	{
		int rows = (datas.Length + Columns - 1) / Columns;
		float height = gridViewSetting.overflowTop + gridViewSetting.overflowBottom;
		if (rows > 0)
		{
			height += rows * cellSize.y + (rows - 1) * gridViewSetting.objectsPaddingY;
		}
		return height;
	}

	protected override void GetItemBounds(int index, out float centerX, out float top, out Vector2 size)
	{
		int column = index % Columns;
		int row = index / Columns;
		float rowWidth = Columns * cellSize.x + (Columns - 1) * gridViewSetting.objectsPaddingX;
		centerX = -rowWidth / 2f + cellSize.x / 2f + column * (cellSize.x + gridViewSetting.objectsPaddingX);
		top = gridViewSetting.overflowTop + row * (cellSize.y + gridViewSetting.objectsPaddingY);
		size = cellSize;
	}

	protected override void Bind(O obj, D data, int index)
	{
		obj.SetData(data, index);
	}

	protected override string GetEmptyText()
	{
		return gridViewSetting.emptyText;
	}

	protected override Action<float, float> GetOnPositionUpdate()
	{
		return gridViewSetting.onPositionUpdate;
	}
}
