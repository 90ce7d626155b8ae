using System;
using UnityEngine;

/// <summary>
/// How a SnapView is built: paging direction, the page prefab, the parent it fills, mask,
/// whether paging wraps around, the slide time, and the call made when a page has settled.
/// </summary>
public class SnapViewSetting
{
	public enum Mode
	{
		HORIZONTAL,
		VERTICAL
	}

	public Mode mode;

	public GameObject snapViewObjectPrefab;

	public RectTransform parent_RT;

	public bool haveMask = true;

	/// <summary>
	/// Next on the last page goes to the first, Prev on the first to the last.
	/// </summary>
	public bool canLoop;

	/// <summary>
	/// Seconds a page takes to slide into place.
	/// </summary>
	public float snapDuration = 0.25f;

	/// <summary>
	/// Called each time a page has come to rest in the middle (after Setup and each move).
	/// </summary>
	public Action onStandBy;

	public SnapViewSetting(Mode mode, GameObject snapViewObjectPrefab, RectTransform parent_RT)
	{
		this.mode = mode;
		this.snapViewObjectPrefab = snapViewObjectPrefab;
		this.parent_RT = parent_RT;
	}

	public SnapViewSetting SetOnStandBy(Action onStandBy)
	{
		this.onStandBy = onStandBy;
		return this;
	}
}
