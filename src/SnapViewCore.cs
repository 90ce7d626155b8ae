using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Frame object of a SnapView: takes the drags on the pages and, each frame, slides the pages
/// towards the page being moved to. The SnapView tells it what to do through the callbacks.
/// </summary>
public class SnapViewCore : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>Drag moved the pages by this many page sizes (positive: towards the next page).</summary>
	internal Action<float> onDrag;

	/// <summary>Drag ended.</summary>
	internal Action onEndDrag;

	/// <summary>Frame step while sliding, with the time since the last frame.</summary>
	internal Action<float> onUpdate;

	internal float pageSize = 1f;

	internal bool horizontal = true;

	private Vector2 dragStart;

	public void OnBeginDrag(PointerEventData eventData)
	{
		dragStart = eventData.position;
	}

	public void OnDrag(PointerEventData eventData)
	{
		Vector2 delta = eventData.position - dragStart;
		// Dragging left (or up) brings the next page in.
		float moved = horizontal ? -delta.x : delta.y;
		if (onDrag != null)
		{
			onDrag(moved / Mathf.Max(1f, pageSize));
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (onEndDrag != null)
		{
			onEndDrag();
		}
	}

	private void Update()
	{
		if (onUpdate != null)
		{
			onUpdate(Time.deltaTime);
		}
	}
}
