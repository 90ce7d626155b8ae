// Stand-in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer and RectTransformUtility: settings kept, nothing drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		// Not serialized so that no placeholder camera is made for every canvas.
		[System.NonSerialized] public Camera worldCamera;
		public int sortingOrder;
		public string sortingLayerName = "Default";
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private bool m_BlocksRaycasts = true;
		[SerializeField] private bool m_IgnoreParentGroups;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
		public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
	}

	/// <summary>The renderer of a UI Graphic: keeps the alpha that CrossFadeAlpha sets (multiplies color.a).</summary>
	public sealed class CanvasRenderer : Component
	{
		private float m_Alpha = 1f;

		public float GetAlpha() { return m_Alpha; }
		public void SetAlpha(float alpha) { m_Alpha = alpha; }
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// Screen point to a point in rect's local space. With no camera (overlay canvas) a screen
		/// pixel is a canvas unit; with a camera the point goes through its orthographic mapping.
		/// Always hits the rect's plane (no rotation out of the screen plane here).
		/// </summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 world;
			if (cam == null)
				world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			else
			{
				world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
				world.z = rect.position.z;
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}
