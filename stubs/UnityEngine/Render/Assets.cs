// Stand-in for the UnityEngine asset types Sprite, Texture, Texture2D, Material, Shader and Font:
// they keep their settings; no pixels are loaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_Width = 2;
		protected int m_Height = 2;

		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D() { }

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		/// <summary>
		/// Reads the image size from PNG or JPEG data (the pixels are not decoded: nothing is drawn).
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24)
				return false;
			// PNG: signature, then the IHDR chunk with big-endian width and height.
			if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				m_Width = BigEndian(data, 16);
				m_Height = BigEndian(data, 20);
				return true;
			}
			// JPEG: walk the segments to the first start-of-frame marker.
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF) return false;
					byte marker = data[i + 1];
					int len = (data[i + 2] << 8) | data[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						m_Height = (data[i + 5] << 8) | data[i + 6];
						m_Width = (data[i + 7] << 8) | data[i + 8];
						return true;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		private static int BigEndian(byte[] d, int o)
		{
			return (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
		}
	}

	public sealed class Sprite : Object
	{
		private Texture2D m_Texture;
		private Rect m_Rect = new Rect(0, 0, 2, 2);
		private Vector2 m_Pivot = new Vector2(1, 1);
		private float m_PixelsPerUnit = 100f;

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }
		/// <summary>Pivot in pixels from the rect's bottom-left corner.</summary>
		public Vector2 pivot { get { return m_Pivot; } }
		public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

		/// <summary>Local bounds in world units, relative to the pivot.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
				Vector3 center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit,
					(m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
				return new Bounds(center, size);
			}
		}

		/// <param name="pivot">Normalised pivot (0..1) inside the rect.</param>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.m_PixelsPerUnit = pixelsPerUnit;
			if (texture != null)
				s.name = texture.name;
			return s;
		}
	}

	public sealed class Shader : Object
	{
		/// <summary>Finds a shader by name. No shaders are compiled here, so any name gives a shader of that name.</summary>
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
		private readonly Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();

		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;

		/// <summary>Blank material (for placeholders).</summary>
		public Material() : this((Shader)null) { }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			name = source.name;
			foreach (KeyValuePair<string, float> p in source.m_Floats) m_Floats[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
			foreach (KeyValuePair<string, Vector2> p in source.m_Scales) m_Scales[p.Key] = p.Value;
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }

		public void SetTextureOffset(string name, Vector2 value) { m_Offsets[name] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return m_Offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
		public void SetTextureScale(string name, Vector2 value) { m_Scales[name] = value; }
		public Vector2 GetTextureScale(string name) { Vector2 v; return m_Scales.TryGetValue(name, out v) ? v : Vector2.one; }
	}

	public sealed class Font : Object
	{
	}
}
