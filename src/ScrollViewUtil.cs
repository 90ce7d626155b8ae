using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shared building blocks of ListView, GridView and SnapView: the scrolling frame (a ScrollRect
/// with its content, optional mask and scroll bar, and the empty-list label) made under a parent,
/// and the creation of one row object from the row prefab.
/// </summary>
public static class ScrollViewUtil
{
	/// <summary>
	/// The object's RectTransform (a plain Transform is turned into one, as UI objects have).
	/// </summary>
	public static RectTransform GetRect(GameObject go)
	{
		RectTransform rt = go.transform as RectTransform;
		if (rt == null)
		{
			rt = go.AddComponent<RectTransform>();
		}
		return rt;
	}

	/// <summary>
	/// A child filling the whole parent rect.
	/// </summary>
	public static RectTransform CreateStretched(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		RectTransform rt = (RectTransform)go.transform;
		rt.SetParent(parent, false);
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.pivot = new Vector2(0.5f, 0.5f);
		rt.sizeDelta = Vector2.zero;
		rt.anchoredPosition = Vector2.zero;
		if (parent != null)
		{
			go.layer = parent.gameObject.layer;
		}
		return rt;
	}

	/// <summary>
	/// The scroll frame: root (ScrollRect, Mask when asked) filling parent, its content anchored at
	/// the top (vertical) or left (horizontal) edge.
	/// </summary>
	public static ScrollRect CreateScrollRect(string name, Transform parent, bool vertical, bool haveMask)
	{
		RectTransform root = CreateStretched(name, parent);
		if (haveMask)
		{
			root.gameObject.AddComponent<Image>();
			root.gameObject.AddComponent<Mask>().showMaskGraphic = false;
		}
		ScrollRect scrollRect = root.gameObject.AddComponent<ScrollRect>();
		scrollRect.horizontal = !vertical;
		scrollRect.vertical = vertical;
		scrollRect.movementType = ScrollRect.MovementType.Elastic;

		RectTransform content = CreateStretched("Content", root);
		if (vertical)
		{
			content.anchorMin = new Vector2(0f, 1f);
			content.anchorMax = new Vector2(1f, 1f);
			content.pivot = new Vector2(0.5f, 1f);
		}
		else
		{
			content.anchorMin = new Vector2(0f, 0f);
			content.anchorMax = new Vector2(0f, 1f);
			content.pivot = new Vector2(0f, 0.5f);
		}
		content.sizeDelta = Vector2.zero;
		content.anchoredPosition = Vector2.zero;
		scrollRect.content = content;
		return scrollRect;
	}

	/// <summary>
	/// A vertical scroll bar along the right edge of the frame; margin moves it outwards (negative)
	/// or inwards (positive).
	/// </summary>
	public static Scrollbar CreateVerticalScrollbar(ScrollRect scrollRect, float margin)
	{
		GameObject go = new GameObject("Scrollbar", typeof(RectTransform));
		RectTransform rt = (RectTransform)go.transform;
		rt.SetParent(scrollRect.transform, false);
		rt.anchorMin = new Vector2(1f, 0f);
		rt.anchorMax = new Vector2(1f, 1f);
		rt.pivot = new Vector2(1f, 0.5f);
		rt.sizeDelta = new Vector2(10f, 0f);
		rt.anchoredPosition = new Vector2(-margin, 0f);
		go.layer = scrollRect.gameObject.layer;
		Scrollbar scrollbar = go.AddComponent<Scrollbar>();
		scrollRect.verticalScrollbar = scrollbar;
		return scrollbar;
	}

	/// <summary>
	/// The label shown in the middle of the frame while the list has no rows.
	/// </summary>
	public static Text CreateEmptyLabel(Transform parent)
	{
		RectTransform rt = CreateStretched("EmptyText", parent);
		Text text = rt.gameObject.AddComponent<Text>();
		rt.gameObject.SetActive(false);
		return text;
	}

	/// <summary>
	/// Shows the empty label (with the translated key or text) when count is 0, hides it otherwise.
	/// </summary>
	public static void RefreshEmptyLabel(Text label, string emptyText, int count)
	{
		bool show = count == 0 && !string.IsNullOrEmpty(emptyText);
		if (show)
		{
			label.text = Translate.T(emptyText);
		}
		label.gameObject.SetActive(show);
	}

	/// <summary>
	/// One row object made from the prefab under parent, carrying the row component T.
	/// </summary>
	public static T CreateObject<T>(GameObject prefab, Transform parent) where T : Component
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, parent, false);
		go.SetActive(true);
		if (parent != null)
		{
			go.layer = parent.gameObject.layer;
		}
		T obj = go.GetComponent<T>();
		if (obj == null)
		{
			obj = go.AddComponent<T>();
		}
		GetRect(go);
		return obj;
	}

	/// <summary>
	/// Size of the prefab's rect, or fallback when it has none or an empty one.
	/// </summary>
	public static Vector2 GetPrefabSize(GameObject prefab, Vector2 fallback)
	{
		RectTransform rt = prefab != null ? prefab.transform as RectTransform : null;
		if (rt == null)
		{
			return fallback;
		}
		Vector2 size = rt.rect.size;
		if (size.x <= 0f) size.x = fallback.x;
		if (size.y <= 0f) size.y = fallback.y;
		return size;
	}
}
