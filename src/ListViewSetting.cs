using System;
using UnityEngine;

/// <summary>
/// How a ListView is built: the row prefab, the parent it fills, spacing, the extra space above
/// the first and below the last row, mask, scroll bar, the empty-list text and the scroll callback.
/// </summary>
public class ListViewSetting
{
	public GameObject listViewObjectPrefab;

	public RectTransform parent_RT;

	/// <summary>
	/// Space between two rows.
	/// </summary>
	public float objectsPadding;

	public float overflowTop;

	public float overflowBottom;

	public bool haveMask = true;

	/// <summary>
	/// Offset of the scroll bar from the right edge (negative moves it outside).
	/// </summary>
	public float scrollBarMargin;

	/// <summary>
	/// Text key (or text) shown while the list is empty.
	/// </summary>
	public string emptyText;

	/// <summary>
	/// Called on every scroll with the normalized position (1 top, 0 bottom) and the scrolled
	/// distance in pixels from the top.
	/// </summary>
	public Action<float, float> onPositionUpdate;

	public ListViewSetting(GameObject listViewObjectPrefab, RectTransform parent_RT)
	{
		this.listViewObjectPrefab = listViewObjectPrefab;
		this.parent_RT = parent_RT;
	}

	public ListViewSetting SetOverflow(float top, float bottom)
	{
		overflowTop = top;
		overflowBottom = bottom;
		return this;
	}

	public ListViewSetting SetOnPositionUpdate(Action<float, float> onPositionUpdate)
	{
		this.onPositionUpdate = onPositionUpdate;
		return this;
	}
}
