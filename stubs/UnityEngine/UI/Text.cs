// Stand-in for UnityEngine.UI.Text: keeps its string, font and style; nothing drawn.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private Font m_Font;
		[SerializeField] private int m_FontSize = 14;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? string.Empty;
				if (m_Text == v)
					return;
				m_Text = v;
				// Only the vertices are marked dirty here; Unity's Text also marks its layout
				// dirty when the string changes.
				SetVerticesDirty();
			}
		}

		public Font font
		{
			get { return m_Font; }
			set { m_Font = value; SetVerticesDirty(); }
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set { m_FontSize = value; SetVerticesDirty(); }
		}
	}
}
