// Stand-in for UnityEngine.Bounds (axis-aligned box given by center and extents).
using System;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the box as a centre and a half-size; size, min and max are derived from those two
	/// fields, and Contains and Encapsulate are built on min and max.
	/// </summary>
	[Serializable]
	public struct Bounds
	{
		[SerializeField] Vector3 m_Center;
		[SerializeField] Vector3 m_Extent;

		public Bounds(Vector3 center, Vector3 size)
		{
			m_Center = center;
			m_Extent = size * 0.5f;
		}

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 extents { get { return m_Extent; } set { m_Extent = value; } }
		public Vector3 size { get { return m_Extent * 2f; } set { m_Extent = value * 0.5f; } }
		public Vector3 min { get { return m_Center - m_Extent; } }
		public Vector3 max { get { return m_Center + m_Extent; } }

		public void SetMinMax(Vector3 min, Vector3 max)
		{
			m_Extent = (max - min) * 0.5f;
			m_Center = min + m_Extent;
		}

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public void Encapsulate(Vector3 point)
		{
			SetMinMax(Vector3.Min(min, point), Vector3.Max(max, point));
		}

		public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extent); }
	}
}
