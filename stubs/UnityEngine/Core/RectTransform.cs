// Stand-in for UnityEngine.RectTransform: the Transform of UI objects, with anchors, pivot and size;
// its rect follows the parent's rect as in Unity's layout (no drawing).
namespace UnityEngine
{
	/// <summary>
	/// Computes rect on every read from the parent's rect, the anchors, the pivot and sizeDelta,
	/// and keeps the position only as localPosition. A parent that is not a RectTransform counts as
	/// an empty rect at the origin. Setting the anchors or the pivot keeps anchoredPosition.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		private Vector2 m_SizeDelta = new Vector2(100f, 100f);

		internal override void TakeOver(Transform old)
		{
			base.TakeOver(old);
			RectTransform r = old as RectTransform;
			if (r != null) CopyRectFrom(r);
		}

		internal void CopyRectFrom(RectTransform r)
		{
			m_AnchorMin = r.m_AnchorMin;
			m_AnchorMax = r.m_AnchorMax;
			m_Pivot = r.m_Pivot;
			m_SizeDelta = r.m_SizeDelta;
		}

		public Vector2 anchorMin
		{
			get { return m_AnchorMin; }
			set { Vector2 a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; }
		}

		public Vector2 anchorMax
		{
			get { return m_AnchorMax; }
			set { Vector2 a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { Vector2 a = anchoredPosition; m_Pivot = value; anchoredPosition = a; }
		}

		public Vector2 sizeDelta
		{
			get { return m_SizeDelta; }
			set { m_SizeDelta = value; }
		}

		private Rect ParentRect
		{
			get
			{
				RectTransform p = parent as RectTransform;
				return p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
			}
		}

		// Point of the parent rect (in parent local space) that anchoredPosition is measured from.
		private Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 anchor = new Vector2(m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x,
					m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
				return pr.position + Vector2.Scale(anchor, pr.size);
			}
		}

		public Vector2 anchoredPosition
		{
			get { Vector3 lp = localPosition; return new Vector2(lp.x, lp.y) - AnchorReference; }
			set { Vector2 p = AnchorReference + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}

		public Rect rect
		{
			get
			{
				Vector2 size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-Vector2.Scale(m_Pivot, size), size);
			}
		}

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				Vector2 a = anchoredPosition;
				m_SizeDelta -= offset;
				anchoredPosition = a + Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				Vector2 a = anchoredPosition;
				m_SizeDelta += offset;
				anchoredPosition = a + Vector2.Scale(offset, m_Pivot);
			}
		}
	}
}
