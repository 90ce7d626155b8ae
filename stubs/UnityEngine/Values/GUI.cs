// Stand-in for UnityEngine.GUI (immediate-mode GUI drawn from OnGUI). Nothing is drawn; a button
// reports a click when the pointer (Input.mousePosition, bottom-left origin) is inside it in the
// frame in which the left mouse button went up (Input.SetMouseButton(0, false)).
namespace UnityEngine
{
	public static class GUI
	{
		// Shows the text; with no keyboard here the text comes back unchanged.
		public static string TextArea(Rect position, string text)
		{
			return text;
		}

		public static bool Button(Rect position, Texture image)
		{
			if (!Input.GetMouseButtonUp(0)) return false;
			Vector3 mouse = Input.mousePosition;
			// GUI rects have their origin at the top left of the screen.
			Vector2 guiPoint = new Vector2(mouse.x, Screen.height - mouse.y);
			return position.Contains(guiPoint);
		}
	}
}
