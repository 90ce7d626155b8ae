// Stand-in for UnityEngine.UI.ScrollRect: content position, normalized position, velocity with
// inertia and drag handling worked out from the RectTransforms; nothing drawn.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private bool m_Horizontal = true;
		[SerializeField] private bool m_Vertical = true;
		[SerializeField] private MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] private bool m_Inertia = true;
		[SerializeField] private float m_DecelerationRate = 0.135f;
		[SerializeField] private float m_ScrollSensitivity = 1.0f;
		// Not serialized here so that no placeholder viewport/scrollbars are made: when absent the
		// ScrollRect's own rect is the view, as in Unity.
		private RectTransform m_Viewport;
		private Scrollbar m_HorizontalScrollbar;
		private Scrollbar m_VerticalScrollbar;
		[SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

		private Vector2 m_Velocity;
		private bool m_Dragging;
		private Vector2 m_PointerStartPosition;
		private Vector2 m_ContentStartPosition;
		private Vector2 m_PrevPosition;

		/// <summary>
		/// The scrolled content. A ScrollRect from a prefab always has one; a blank ScrollRect made
		/// here gets an empty child "Content" the first time it is asked for.
		/// </summary>
		public RectTransform content
		{
			get
			{
				// Unity's ScrollRect returns the field as it is, null included; only this stub
				// creates a child when content is read.
				if (m_Content == null)
				{
					GameObject go = new GameObject("Content", typeof(RectTransform));
					go.transform.SetParent(transform, false);
					m_Content = (RectTransform)go.transform;
				}
				return m_Content;
			}
			set { m_Content = value; }
		}
		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
		public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
		public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
		public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		// A scroll bar drives the position it shows, as in Unity.
		public Scrollbar horizontalScrollbar
		{
			get { return m_HorizontalScrollbar; }
			set
			{
				if (m_HorizontalScrollbar != null)
					m_HorizontalScrollbar.onValueChanged.RemoveListener(SetHorizontalNormalizedPosition);
				m_HorizontalScrollbar = value;
				if (m_HorizontalScrollbar != null)
					m_HorizontalScrollbar.onValueChanged.AddListener(SetHorizontalNormalizedPosition);
			}
		}

		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set
			{
				if (m_VerticalScrollbar != null)
					m_VerticalScrollbar.onValueChanged.RemoveListener(SetVerticalNormalizedPosition);
				m_VerticalScrollbar = value;
				if (m_VerticalScrollbar != null)
					m_VerticalScrollbar.onValueChanged.AddListener(SetVerticalNormalizedPosition);
			}
		}

		private void SetHorizontalNormalizedPosition(float value) { SetNormalized(value, 0); }
		private void SetVerticalNormalizedPosition(float value) { SetNormalized(value, 1); }
		public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

		protected RectTransform viewRect
		{
			get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
		}

		// Content bounds and view bounds on one axis, in the view's local space, for the content at
		// local position p. Content smaller than the view counts as view-sized around its pivot (Unity).
		private void GetBounds(int axis, Vector3 p, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
		{
			Rect v = viewRect.rect;
			Rect c = m_Content.rect;
			if (axis == 0)
			{
				contentMin = p.x + c.xMin; contentSize = c.width;
				viewMin = v.xMin; viewSize = v.width;
			}
			else
			{
				contentMin = p.y + c.yMin; contentSize = c.height;
				viewMin = v.yMin; viewSize = v.height;
			}
			if (contentSize < viewSize)
			{
				contentMin -= (viewSize - contentSize) * (axis == 0 ? m_Content.pivot.x : m_Content.pivot.y);
				contentSize = viewSize;
			}
		}

		private void GetBounds(int axis, out float contentMin, out float contentSize, out float viewMin, out float viewSize)
		{
			GetBounds(axis, m_Content.localPosition, out contentMin, out contentSize, out viewMin, out viewSize);
		}

		private float GetNormalized(int axis)
		{
			if (m_Content == null)
				return 0f;
			float cMin, cSize, vMin, vSize;
			GetBounds(axis, out cMin, out cSize, out vMin, out vSize);
			if (cSize <= vSize || Mathf.Approximately(cSize, vSize))
				return vMin > cMin ? 1f : 0f;
			return (vMin - cMin) / (cSize - vSize);
		}

		private void SetNormalized(float value, int axis)
		{
			if (m_Content == null)
				return;
			float cMin, cSize, vMin, vSize;
			GetBounds(axis, out cMin, out cSize, out vMin, out vSize);
			float hidden = cSize - vSize;
			float newMin = vMin - value * hidden;
			Vector3 p = m_Content.localPosition;
			float newPos = (axis == 0 ? p.x : p.y) + newMin - cMin;
			if (Mathf.Abs((axis == 0 ? p.x : p.y) - newPos) > 0.01f)
			{
				if (axis == 0) p.x = newPos; else p.y = newPos;
				m_Content.localPosition = p;
				m_Velocity[axis] = 0f;
				ValueChanged();
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return GetNormalized(0); }
			set { SetNormalized(value, 0); }
		}

		public float verticalNormalizedPosition
		{
			get { return GetNormalized(1); }
			set { SetNormalized(value, 1); }
		}

		public Vector2 normalizedPosition
		{
			get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
			set
			{
				SetNormalized(value.x, 0);
				SetNormalized(value.y, 1);
			}
		}

		private void ValueChanged()
		{
			UpdateScrollbars();
			m_OnValueChanged.Invoke(normalizedPosition);
		}

		// Scroll bars show the position and the visible share of the content.
		private void UpdateScrollbars()
		{
			if (m_Content == null)
				return;
			float cMin, cSize, vMin, vSize;
			if (m_HorizontalScrollbar != null)
			{
				GetBounds(0, out cMin, out cSize, out vMin, out vSize);
				m_HorizontalScrollbar.size = cSize > 0f ? Mathf.Clamp01(vSize / cSize) : 1f;
				m_HorizontalScrollbar.SetValueWithoutNotify(horizontalNormalizedPosition);
			}
			if (m_VerticalScrollbar != null)
			{
				GetBounds(1, out cMin, out cSize, out vMin, out vSize);
				m_VerticalScrollbar.size = cSize > 0f ? Mathf.Clamp01(vSize / cSize) : 1f;
				m_VerticalScrollbar.SetValueWithoutNotify(verticalNormalizedPosition);
			}
		}

		public void StopMovement()
		{
			m_Velocity = Vector2.zero;
		}

		// Moves the content to a local position, keeping it inside the view unless Unrestricted.
		protected virtual void SetContentAnchoredPosition(Vector2 position)
		{
			Vector3 p = m_Content.localPosition;
			if (m_Horizontal) p.x = position.x;
			if (m_Vertical) p.y = position.y;
			// Unity lets Elastic content go past the edges while dragging and springs it back in
			// LateUpdate; here Elastic is pushed back inside at once, just like Clamped, and only
			// Unrestricted skips the shift.
			if (m_MovementType != MovementType.Unrestricted)
			{
				for (int axis = 0; axis < 2; axis++)
				{
					float cMin, cSize, vMin, vSize;
					GetBounds(axis, p, out cMin, out cSize, out vMin, out vSize);
					float minOffset = vMin - cMin;
					float maxOffset = (vMin + vSize) - (cMin + cSize);
					float shift = 0f;
					if (minOffset < -0.001f)
						shift = minOffset;
					else if (maxOffset > 0.001f)
						shift = maxOffset;
					if (axis == 0) p.x += shift; else p.y += shift;
				}
			}
			if (p != m_Content.localPosition)
			{
				m_Content.localPosition = p;
				ValueChanged();
			}
		}

		protected virtual void LateUpdate()
		{
			if (m_Content == null)
				return;
			float dt = Time.unscaledDeltaTime;
			Vector2 pos = m_Content.localPosition;
			if (!m_Dragging && m_Velocity != Vector2.zero && dt > 0f)
			{
				if (m_Inertia)
				{
					m_Velocity *= Mathf.Pow(m_DecelerationRate, dt);
					if (Mathf.Abs(m_Velocity.x) < 1f) m_Velocity.x = 0f;
					if (Mathf.Abs(m_Velocity.y) < 1f) m_Velocity.y = 0f;
					SetContentAnchoredPosition(pos + m_Velocity * dt);
				}
				else
				{
					m_Velocity = Vector2.zero;
				}
			}
			if (m_Dragging && m_Inertia && dt > 0f)
			{
				Vector2 newVelocity = ((Vector2)m_Content.localPosition - m_PrevPosition) / dt;
				m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, dt * 10f);
			}
			m_PrevPosition = m_Content.localPosition;
			UpdateScrollbars();
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
				return;
			m_Velocity = Vector2.zero;
			m_PointerStartPosition = eventData.position;
			m_ContentStartPosition = m_Content.localPosition;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
				return;
			// The pointer delta here is in raw screen pixels; Unity first converts both pointer
			// positions into the view's local space, so on a scaled canvas the content moves by a
			// different amount there.
			SetContentAnchoredPosition(m_ContentStartPosition + (eventData.position - m_PointerStartPosition));
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			m_Dragging = false;
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive() || m_Content == null)
				return;
			Vector2 delta = data.scrollDelta;
			delta.y *= -1;
			if (m_Vertical && !m_Horizontal && Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
				delta.y = delta.x;
			if (m_Horizontal && !m_Vertical && Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
				delta.x = delta.y;
			SetContentAnchoredPosition((Vector2)m_Content.localPosition + delta * m_ScrollSensitivity);
		}
	}
}
