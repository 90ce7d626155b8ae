using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Vertical list of rows of type D drawn by reused row objects O (see ScrollViewBase). Rows may
/// differ in height (ListViewData.GetHeight).
/// </summary>
public class ListView<D, O> : ScrollViewBase<D, O> where D : ListViewData where O : ListViewObject
{
	public ListViewSetting listViewSetting;

	private Action<D, O> onSelect;

	private float[] tops = new float[0];

	private float[] heights = new float[0];

	private Vector2 prefabSize;

	public ListView(RectTransform parent_RT, ListViewSetting listViewSetting)
	{
		this.listViewSetting = listViewSetting;
		Build("ListView", listViewSetting.listViewObjectPrefab, parent_RT, listViewSetting.haveMask, listViewSetting.scrollBarMargin);
		prefabSize = ScrollViewUtil.GetPrefabSize(listViewSetting.listViewObjectPrefab, new Vector2(Mathf.Max(content.rect.width, 100f), 100f));
	}

	/// <summary>
	/// Shows datas at the normalized scroll position (1 top, 0 bottom).
	/// </summary>
	public void Setup(D[] datas, float normalizedPosition)
	{
		Layout(datas);
		SetDatas(datas, normalizedPosition);
	}

	/// <summary>
	/// Shows new rows; keepPosition keeps the scrolled distance, otherwise the list goes to the top.
	/// </summary>
	public void Refresh(D[] datas, bool keepPosition)
	{
		Refresh(datas, null, keepPosition);
	}

	/// <summary>
	/// As Refresh, with onSelect called with the row and its object when a row is clicked.
	/// </summary>
	public void Refresh(D[] datas, Action<D, O> onSelect, bool keepPosition)
	{
		this.onSelect = onSelect;
		Layout(datas);
		SetDatas(datas, keepPosition ? (float?)null : 1f);
	}

	private void Layout(D[] newDatas)
	{
		int count = newDatas == null ? 0 : newDatas.Length;
		tops = new float[count];
		heights = new float[count];
		float y = listViewSetting.overflowTop;
		for (int i = 0; i < count; i++)
		{
			float h = newDatas[i].GetHeight();
			heights[i] = h > 0f ? h : prefabSize.y;
			tops[i] = y;
			y += heights[i] + listViewSetting.objectsPadding;
		}
		if (count > 0)
		{
			y -= listViewSetting.objectsPadding;
		}
		contentHeight = y + listViewSetting.overflowBottom;
	}

	private float contentHeight;

	protected override float GetContentHeight()
	{
		return contentHeight;
	}

	protected override void GetItemBounds(int index, out float centerX, out float top, out Vector2 size)
	{
		centerX = 0f;
		top = tops[index];
		size = new Vector2(prefabSize.x, heights[index]);
	}

	protected override void Bind(O obj, D data, int index)
	{
		if (onSelect != null)
		{
			if (!obj.isSelectWired)
			{
				UnityEngine.UI.Button button = obj.GetComponent<UnityEngine.UI.Button>();
				if (button == null)
				{
					button = obj.gameObject.AddComponent<UnityEngine.UI.Button>();
				}
				button.onClick.AddListener(obj.OnClickSelect);
				obj.isSelectWired = true;
			}
			Action<D, O> select = onSelect;
			obj.onSelected = () => select(data, obj);
		}
		else
		{
			obj.onSelected = null;
		}
		obj.SetData(data, index);
	}

	protected override string GetEmptyText()
	{
		return listViewSetting.emptyText;
	}

	protected override Action<float, float> GetOnPositionUpdate()
	{
		return listViewSetting.onPositionUpdate;
	}
}
