using System;
using UnityEngine;

/// <summary>
/// Pages of type D shown one at a time, sliding to the previous or next page (by Prev/Next or a
/// drag) and coming to rest centred. Three page objects O (previous, current, next) are reused
/// for all pages.
/// </summary>
public class SnapView<D, O> where D : SnapViewData where O : SnapViewObject
{
	public SnapViewSetting snapViewSetting;

	/// <summary>
	/// The frame object holding the pages.
	/// </summary>
	public GameObject snapViewCore;

	/// <summary>
	/// Index of the page in the middle.
	/// </summary>
	public int currentIndex { get; private set; }

	private SnapViewCore core;

	private D[] datas = new D[0];

	// Objects for the previous, current and next page.
	private O[] slots = new O[3];

	// Offset of the pages in page sizes: 1 means the next page is centred, -1 the previous one.
	private float shift;

	private float shiftFrom;

	private float shiftTo;

	private float slideTime = -1f;

	private bool isDragging;

	private Vector2 pageSize;

	public SnapView(SnapViewSetting snapViewSetting)
	{
		this.snapViewSetting = snapViewSetting;
		RectTransform frame = ScrollViewUtil.CreateStretched("SnapView", snapViewSetting.parent_RT);
		if (snapViewSetting.haveMask)
		{
			frame.gameObject.AddComponent<UnityEngine.UI.Image>();
			frame.gameObject.AddComponent<UnityEngine.UI.Mask>().showMaskGraphic = false;
		}
		snapViewCore = frame.gameObject;
		core = snapViewCore.AddComponent<SnapViewCore>();
		core.horizontal = snapViewSetting.mode == SnapViewSetting.Mode.HORIZONTAL;

		Vector2 frameSize = frame.rect.size;
		pageSize = ScrollViewUtil.GetPrefabSize(snapViewSetting.snapViewObjectPrefab, frameSize.x > 0f && frameSize.y > 0f ? frameSize : new Vector2(100f, 100f));
		core.pageSize = core.horizontal ? pageSize.x : pageSize.y;
		core.onDrag = OnDrag;
		core.onEndDrag = OnEndDrag;
		core.onUpdate = OnUpdate;
	}

	/// <summary>
	/// Shows datas with page index in the middle.
	/// </summary>
	public void Setup(D[] datas, int index)
	{
		this.datas = datas ?? new D[0];
		currentIndex = this.datas.Length == 0 ? index : Mathf.Clamp(index, 0, this.datas.Length - 1);
		shift = 0f;
		slideTime = -1f;
		isDragging = false;
		Redraw();
	}

	/// <summary>
	/// Slides to the next page (from the last to the first when looping).
	/// </summary>
	public void Next()
	{
		if (slideTime < 0f && !isDragging && HasPage(1))
		{
			SlideTo(1f);
		}
	}

	/// <summary>
	/// Slides to the previous page (from the first to the last when looping).
	/// </summary>
	public void Prev()
	{
		if (slideTime < 0f && !isDragging && HasPage(-1))
		{
			SlideTo(-1f);
		}
	}

	// Page index at offset from the current one, or -1 when there is none.
	private int PageAt(int offset)
	{
		int count = datas.Length;
		if (count == 0)
		{
			return -1;
		}
		int index = currentIndex + offset;
		if (index >= 0 && index < count)
		{
			return index;
		}
		if (!snapViewSetting.canLoop || count < 2)
		{
			return -1;
		}
		return ((index % count) + count) % count;
	}

	private bool HasPage(int offset)
	{
		return PageAt(offset) >= 0;
	}

	private void SlideTo(float target)
	{
		shiftFrom = shift;
		shiftTo = target;
		slideTime = 0f;
	}

	private void OnDrag(float moved)
	{
		if (slideTime >= 0f || datas.Length == 0)
		{
			return;
		}
		isDragging = true;
		shift = Mathf.Clamp(moved, HasPage(-1) ? -1f : 0f, HasPage(1) ? 1f : 0f);
		Place();
	}

	private void OnEndDrag()
	{
		if (!isDragging)
		{
			return;
		}
		isDragging = false;
		// A drag of more than a fifth of a page moves on; otherwise the page slides back.
		if (shift > 0.2f)
		{
			SlideTo(1f);
		}
		else if (shift < -0.2f)
		{
			SlideTo(-1f);
		}
		else
		{
			SlideTo(0f);
		}
	}

	private void OnUpdate(float deltaTime)
	{
		if (slideTime < 0f)
		{
			return;
		}
		float duration = Mathf.Max(0.0001f, snapViewSetting.snapDuration);
		slideTime += deltaTime;
		float t = Mathf.Clamp01(slideTime / duration);
		// Ease out: fast start, gentle stop.
		float eased = 1f - (1f - t) * (1f - t);
		shift = Mathf.Lerp(shiftFrom, shiftTo, eased);
		Place();
		if (t >= 1f)
		{
			slideTime = -1f;
			int moved = Mathf.RoundToInt(shiftTo);
			if (moved != 0)
			{
				currentIndex = PageAt(moved);
				// The object that showed the new page becomes the middle one.
				slots = moved > 0 ? new O[] { slots[1], slots[2], slots[0] } : new O[] { slots[2], slots[0], slots[1] };
			}
			shift = 0f;
			Redraw();
			if (snapViewSetting.onStandBy != null)
			{
				snapViewSetting.onStandBy();
			}
		}
	}

	// Gives the three objects their pages and places them.
	private void Redraw()
	{
		for (int i = 0; i < 3; i++)
		{
			int page = PageAt(i - 1);
			if (page < 0)
			{
				if (slots[i] != null)
				{
					slots[i].gameObject.SetActive(false);
				}
				continue;
			}
			if (slots[i] == null)
			{
				slots[i] = ScrollViewUtil.CreateObject<O>(snapViewSetting.snapViewObjectPrefab, snapViewCore.transform);
			}
			slots[i].gameObject.SetActive(true);
			slots[i].SetData(datas[page], page);
		}
		Place();
	}

	private void Place()
	{
		for (int i = 0; i < 3; i++)
		{
			if (slots[i] == null)
			{
				continue;
			}
			RectTransform rt = ScrollViewUtil.GetRect(slots[i].gameObject);
			rt.anchorMin = new Vector2(0.5f, 0.5f);
			rt.anchorMax = new Vector2(0.5f, 0.5f);
			rt.pivot = new Vector2(0.5f, 0.5f);
			rt.sizeDelta = pageSize;
			float offset = (i - 1) - shift;
			rt.anchoredPosition = core.horizontal ? new Vector2(offset * pageSize.x, 0f) : new Vector2(0f, -offset * pageSize.y);
		}
	}
}
