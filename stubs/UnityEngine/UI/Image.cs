// Stand-in for UnityEngine.UI.Image and RawImage: sprite/texture, fill and colour state kept;
// nothing drawn.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type = Type.Simple;
		[SerializeField] private FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] private float m_FillAmount = 1f;
		[SerializeField] private bool m_PreserveAspect;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
					return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; SetVerticesDirty(); }
		}

		public FillMethod fillMethod
		{
			get { return m_FillMethod; }
			set { m_FillMethod = value; SetVerticesDirty(); }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set
			{
				m_FillAmount = Mathf.Clamp01(value);
				SetVerticesDirty();
			}
		}

		public bool preserveAspect
		{
			get { return m_PreserveAspect; }
			set { m_PreserveAspect = value; SetVerticesDirty(); }
		}

		public Texture mainTexture
		{
			// With no sprite this gives null; Unity's Image falls back to the material's texture
			// or a white texture.
			get { return m_Sprite != null ? m_Sprite.texture : null; }
		}
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
					return;
				m_Texture = value;
				SetAllDirty();
			}
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set { m_UVRect = value; SetVerticesDirty(); }
		}

		public Texture mainTexture
		{
			get { return m_Texture; }
		}
	}
}
