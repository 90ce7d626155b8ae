// Stand-in for UnityEngine.Time: game time driven by EngineLoop (1/60 s per frame, scaled by
// timeScale); realtimeSinceStartup from a Stopwatch.
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameDelta = 1f / 60f;
		private static readonly Stopwatch s_Clock = Stopwatch.StartNew();

		internal static double s_Time;
		internal static double s_UnscaledTime;
		internal static double s_FixedTime;
		internal static int s_FrameCount;
		internal static bool s_InFixedStep;
		private static float s_TimeScale = 1f;
		private static float s_FixedDeltaTime = 0.02f;

		// Seconds the current frame took (fixedDeltaTime inside FixedUpdate).
		public static float deltaTime
		{
			get { return s_InFixedStep ? s_FixedDeltaTime : FrameDelta * s_TimeScale; }
		}

		public static float unscaledDeltaTime
		{
			get { return FrameDelta; }
		}

		public static float fixedDeltaTime
		{
			get { return s_FixedDeltaTime; }
			set { if (value > 0f) s_FixedDeltaTime = value; }
		}

		public static float time
		{
			get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		public static int frameCount
		{
			get { return s_FrameCount; }
		}

		public static float realtimeSinceStartup
		{
			get { return (float)s_Clock.Elapsed.TotalSeconds; }
		}
	}
}
