using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Common part of ListView and GridView: a vertical scroll frame whose content holds only the
/// objects of the rows now in view. Objects scrolled out are kept in a pool and reused for the
/// rows scrolled in, so a long list needs only about a screenful of objects.
/// </summary>
public abstract class ScrollViewBase<D, O> where O : iMono
{
	public ScrollRect scrollRect;

	protected RectTransform content;

	protected Text emptyLabel;

	protected D[] datas = new D[0];

	protected GameObject objectPrefab;

	private readonly Dictionary<int, O> activeObjects = new Dictionary<int, O>();

	private readonly Stack<O> pool = new Stack<O>();

	private bool isUpdating;

	protected void Build(string name, GameObject prefab, RectTransform parent_RT, bool haveMask, float scrollBarMargin)
	{
		objectPrefab = prefab;
		scrollRect = ScrollViewUtil.CreateScrollRect(name, parent_RT, true, haveMask);
		content = scrollRect.content;
		ScrollViewUtil.CreateVerticalScrollbar(scrollRect, scrollBarMargin);
		emptyLabel = ScrollViewUtil.CreateEmptyLabel(scrollRect.transform);
		scrollRect.onValueChanged.AddListener(OnScroll);
	}

	/// <summary>Height of the whole content for the current rows.</summary>
	protected abstract float GetContentHeight();

	/// <summary>Where row index lies: centre x from the content centre, top from the content top, size.</summary>
	protected abstract void GetItemBounds(int index, out float centerX, out float top, out Vector2 size);

	/// <summary>Draws data on obj (the object now showing row index).</summary>
	protected abstract void Bind(O obj, D data, int index);

	protected abstract string GetEmptyText();

	protected abstract Action<float, float> GetOnPositionUpdate();

	/// <summary>
	/// Current rows.
	/// </summary>
	public D[] GetCurrentDatas()
	{
		return datas;
	}

	/// <summary>
	/// The object showing row index, or null when that row is not in view (has no object).
	/// </summary>
	public O GetCurrentObjectByIndex(int index)
	{
		O obj;
		return activeObjects.TryGetValue(index, out obj) ? obj : null;
	}

	/// <summary>
	/// Normalized scroll position: 1 at the top, 0 at the bottom.
	/// </summary>
	public float normalizedPosition
	{
		get { return scrollRect.verticalNormalizedPosition; }
	}

	/// <summary>
	/// Replaces the rows; position is the normalized scroll position to show (null keeps it).
	/// </summary>
	protected void SetDatas(D[] newDatas, float? position)
	{
		datas = newDatas ?? new D[0];
		foreach (KeyValuePair<int, O> pair in activeObjects)
		{
			pair.Value.gameObject.SetActive(false);
			pool.Push(pair.Value);
		}
		activeObjects.Clear();

		float scrolled = content.anchoredPosition.y;
		content.sizeDelta = new Vector2(content.sizeDelta.x, GetContentHeight());
		ScrollViewUtil.RefreshEmptyLabel(emptyLabel, GetEmptyText(), datas.Length);

		isUpdating = true;
		if (position.HasValue)
		{
			scrollRect.verticalNormalizedPosition = Mathf.Clamp01(position.Value);
		}
		else
		{
			// Keeps the scrolled distance, within the new content.
			float maxScroll = Mathf.Max(0f, content.rect.height - ViewHeight);
			content.anchoredPosition = new Vector2(content.anchoredPosition.x, Mathf.Clamp(scrolled, 0f, maxScroll));
		}
		isUpdating = false;
		UpdateVisible();
	}

	private float ViewHeight
	{
		get { return ((RectTransform)scrollRect.transform).rect.height; }
	}

	/// <summary>
	/// Draws every row in view again (after a change the rows read through their delegates).
	/// </summary>
	public void UpdateAll()
	{
		foreach (KeyValuePair<int, O> pair in activeObjects)
		{
			Bind(pair.Value, datas[pair.Key], pair.Key);
		}
	}

	private void OnScroll(Vector2 position)
	{
		if (isUpdating)
		{
			return;
		}
		UpdateVisible();
		Action<float, float> onPositionUpdate = GetOnPositionUpdate();
		if (onPositionUpdate != null)
		{
			onPositionUpdate(position.y, content.anchoredPosition.y);
		}
	}

	/// <summary>
	/// Gives an object to each row in view and takes them back from rows scrolled out.
	/// </summary>
	protected void UpdateVisible()
	{
		float scrolled = content.anchoredPosition.y;
		float viewHeight = ViewHeight;
		List<int> visible = new List<int>();
		for (int i = 0; i < datas.Length; i++)
		{
			float centerX, top;
			Vector2 size;
			GetItemBounds(i, out centerX, out top, out size);
			if (top < scrolled + viewHeight && top + size.y > scrolled)
			{
				visible.Add(i);
			}
		}

		List<int> leaving = new List<int>();
		foreach (int index in activeObjects.Keys)
		{
			if (!visible.Contains(index))
			{
				leaving.Add(index);
			}
		}
		foreach (int index in leaving)
		{
			O obj = activeObjects[index];
			activeObjects.Remove(index);
			obj.gameObject.SetActive(false);
			pool.Push(obj);
		}

		foreach (int index in visible)
		{
			if (activeObjects.ContainsKey(index))
			{
				continue;
			}
			O obj = null;
			while (obj == null && pool.Count > 0)
			{
				obj = pool.Pop();
			}
			if (obj == null)
			{
				obj = ScrollViewUtil.CreateObject<O>(objectPrefab, content);
			}
			else
			{
				obj.gameObject.SetActive(true);
			}
			Place(obj, index);
			activeObjects[index] = obj;
			Bind(obj, datas[index], index);
		}
	}

	private void Place(O obj, int index)
	{
		float centerX, top;
		Vector2 size;
		GetItemBounds(index, out centerX, out top, out size);
		RectTransform rt = ScrollViewUtil.GetRect(obj.gameObject);
		rt.anchorMin = new Vector2(0.5f, 1f);
		rt.anchorMax = new Vector2(0.5f, 1f);
		rt.pivot = new Vector2(0.5f, 1f);
		rt.sizeDelta = size;
		rt.anchoredPosition = new Vector2(centerX, -top);
	}
}
