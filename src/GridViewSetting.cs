using System;
using UnityEngine;

/// <summary>
/// How a GridView is built: the cell prefab, the parent it fills, the number of columns, cell
/// spacing, extra space above and below, mask, scroll bar, empty-list text and scroll callback.
/// </summary>
public class GridViewSetting
{
	public GameObject gridViewObjectPrefab;

	public RectTransform parent_RT;

	public int columns = 1;

	/// <summary>
	/// Cell size used when the prefab gives none.
	/// </summary>
	public Vector2 defaultCellSize = new Vector2(100f, 100f);

	public float objectsPaddingX;

	public float objectsPaddingY;

	public float overflowTop;

	public float overflowBottom;

	public bool haveMask = true;

	public float scrollBarMargin;

	/// <summary>
	/// Text key (or text) shown while the grid is empty.
	/// </summary>
	public string emptyText;

	/// <summary>
	/// Called on every scroll with the normalized position (1 top, 0 bottom) and the scrolled
	/// distance in pixels from the top.
	/// </summary>
	public Action<float, float> onPositionUpdate;

	public GridViewSetting(GameObject gridViewObjectPrefab, RectTransform parent_RT)
	{
		this.gridViewObjectPrefab = gridViewObjectPrefab;
		this.parent_RT = parent_RT;
	}

	public GridViewSetting SetOverflow(float top, float bottom)
	{
		overflowTop = top;
		overflowBottom = bottom;
		return this;
	}

	public GridViewSetting SetOnPositionUpdate(Action<float, float> onPositionUpdate)
	{
		this.onPositionUpdate = onPositionUpdate;
		return this;
	}
}
