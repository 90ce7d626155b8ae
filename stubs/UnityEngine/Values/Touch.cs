// Stand-in for UnityEngine.Touch and UnityEngine.TouchPhase: one finger on the screen.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		// Screen position in pixels (bottom-left origin).
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}
}
