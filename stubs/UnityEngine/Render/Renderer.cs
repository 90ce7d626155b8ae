// Stand-in for UnityEngine.Renderer, SpriteRenderer, LineRenderer, MeshRenderer, MeshFilter and
// ParticleSystem: settings kept, nothing drawn or simulated.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		private Material m_Material;
		// Id of the renderer that owns m_Material; a copy made by Instantiate shares the original's
		// material until its first .material access makes its own, as Unity's instance material.
		private int m_MaterialOwner;
		private bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public int sortingOrder;
		public string sortingLayerName = "Default";

		/// <summary>The renderer's own material (a default one is made on first use).</summary>
		public Material material
		{
			get
			{
				if (m_Material == null)
					m_Material = new Material((Shader)null);
				else if (m_MaterialOwner != GetInstanceID())
					m_Material = new Material(m_Material);
				m_MaterialOwner = GetInstanceID();
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_MaterialOwner = GetInstanceID();
			}
		}

		/// <summary>World bounds: a unit square at the object's position, scaled (nothing drawn).</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, transform.lossyScale); }
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] private Sprite m_Sprite;
		public Color color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		/// <summary>World bounds of the sprite at its pivot, scaled.</summary>
		public override Bounds bounds
		{
			get
			{
				if (m_Sprite == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds local = m_Sprite.bounds;
				Vector3 s = transform.lossyScale;
				Vector3 c = local.center;
				Vector3 size = local.size;
				return new Bounds(transform.position + new Vector3(c.x * s.x, c.y * s.y, c.z * s.z),
					new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)));
			}
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class LineRenderer : Renderer
	{
		private readonly List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, Vector3.zero };

		public int positionCount
		{
			get { return m_Positions.Count; }
			set
			{
				while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
				if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
			}
		}

		public void SetPosition(int index, Vector3 position)
		{
			m_Positions[index] = position;
		}
	}

	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;

		/// <summary>The filter's own mesh (an empty one is made on first use).</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null)
					m_Mesh = new Mesh();
				return m_Mesh;
			}
			set { m_Mesh = value; }
		}
	}

	public sealed class Mesh : Object
	{
		public Vector2[] uv = new Vector2[0];
		public Vector2[] uv2 = new Vector2[0];
	}

	public sealed class ParticleSystem : Component
	{
		public bool loop = true;
		public bool playOnAwake = true;
		public float duration = 5f;
		private bool m_Playing;
		private bool m_Paused;

		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing; } }

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			m_Playing = true;
			m_Paused = false;
			if (withChildren)
				foreach (ParticleSystem p in ChildSystems()) { p.m_Playing = true; p.m_Paused = false; }
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			m_Playing = false;
			m_Paused = false;
			if (withChildren)
				foreach (ParticleSystem p in ChildSystems()) { p.m_Playing = false; p.m_Paused = false; }
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			if (m_Playing) m_Paused = true;
			if (withChildren)
				foreach (ParticleSystem p in ChildSystems()) if (p.m_Playing) p.m_Paused = true;
		}

		private IEnumerable<ParticleSystem> ChildSystems()
		{
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (p != this)
					yield return p;
		}
	}
}
