// Stand-in for UnityEngine.Input. There is no keyboard, mouse or touch screen here: the host or a
// test feeds input through the stand-in hooks PressKey, SetMouseButton, mousePosition and
// SetTouches, and the game reads it the Unity way ("Down"/"Up" answers last for the frame in
// which the change was fed, by Time.frameCount).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static readonly Dictionary<KeyCode, int> sKeyDownFrame = new Dictionary<KeyCode, int>();
		static readonly bool[] sMouseHeld = new bool[3];
		static readonly int[] sMouseDownFrame = { -1, -1, -1 };
		static readonly int[] sMouseUpFrame = { -1, -1, -1 };
		static Touch[] sTouches = new Touch[0];
		static int sTouchFrame = -1;

		// Screen position of the pointer, in pixels (bottom-left origin).
		public static Vector3 mousePosition { get; set; }

		// Stand-in hook: the key goes down in the current frame.
		public static void PressKey(KeyCode key)
		{
			sKeyDownFrame[key] = Time.frameCount;
		}

		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			return sKeyDownFrame.TryGetValue(key, out frame) && frame == Time.frameCount;
		}

		// Stand-in hook: mouse button 0 (left), 1 (right) or 2 (middle) goes down or up now.
		public static void SetMouseButton(int button, bool down)
		{
			if (sMouseHeld[button] == down) return;
			sMouseHeld[button] = down;
			if (down) sMouseDownFrame[button] = Time.frameCount;
			else sMouseUpFrame[button] = Time.frameCount;
		}

		public static bool GetMouseButton(int button) { return sMouseHeld[button]; }
		public static bool GetMouseButtonDown(int button) { return sMouseDownFrame[button] == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return sMouseUpFrame[button] == Time.frameCount; }

		// Stand-in hook: the touches on the screen during the current frame.
		public static void SetTouches(params Touch[] touches)
		{
			sTouches = touches ?? new Touch[0];
			sTouchFrame = Time.frameCount;
		}

		public static int touchCount { get { return sTouchFrame == Time.frameCount ? sTouches.Length : 0; } }

		public static Touch GetTouch(int index)
		{
			if (index < 0 || index >= touchCount) throw new System.ArgumentException("Index out of bounds.");
			return sTouches[index];
		}
	}
}
