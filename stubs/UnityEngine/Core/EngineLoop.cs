// The engine stand-in's frame loop (stand-in API, no Unity counterpart): the host and tests call
// Step()/Run() to play the frames Unity would play.
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private static readonly List<Object> s_PendingDestroy = new List<Object>();
		private static readonly List<KeyValuePair<Object, double>> s_DelayedDestroy = new List<KeyValuePair<Object, double>>();
		private static bool s_InStep;

		internal static bool InStep
		{
			get { return s_InStep; }
		}

		public static int FrameCount
		{
			get { return Time.s_FrameCount; }
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			if (t <= 0f) s_PendingDestroy.Add(obj);
			else s_DelayedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
		}

		// One frame: Start, FixedUpdate steps, Update, coroutines, Invoke timers, LateUpdate, OnGUI,
		// end-of-frame coroutines, destruction, scene loads; then time advances.
		public static void Step()
		{
			s_InStep = true;
			try
			{
				Lifecycle.RunStarts();
				Time.s_InFixedStep = true;
				try
				{
					while (Time.s_FixedTime <= Time.s_Time + 1e-6)
					{
						Lifecycle.RunUpdate(Lifecycle.UpdateKind.FixedUpdate);
						CoroutineRunner.Resume(CoroutineRunner.Phase.Fixed);
						Time.s_FixedTime += Time.fixedDeltaTime;
					}
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
				Lifecycle.RunUpdate(Lifecycle.UpdateKind.Update);
				CoroutineRunner.Resume(CoroutineRunner.Phase.Update);
				InvokeRunner.Run();
				Lifecycle.RunUpdate(Lifecycle.UpdateKind.LateUpdate);
				Lifecycle.RunUpdate(Lifecycle.UpdateKind.OnGUI);
				CoroutineRunner.Resume(CoroutineRunner.Phase.EndOfFrame);
				ProcessDestroys();
				SceneManager.ProcessPendingLoads();
			}
			finally
			{
				s_InStep = false;
			}
			Time.s_FrameCount++;
			Time.s_Time += Time.FrameDelta * Time.timeScale;
			Time.s_UnscaledTime += Time.FrameDelta;
		}

		private static void ProcessDestroys()
		{
			for (int i = s_DelayedDestroy.Count - 1; i >= 0; i--)
				if (s_DelayedDestroy[i].Value <= Time.s_Time + 1e-5)
				{
					s_PendingDestroy.Add(s_DelayedDestroy[i].Key);
					s_DelayedDestroy.RemoveAt(i);
				}
			while (s_PendingDestroy.Count > 0)
			{
				Object[] batch = s_PendingDestroy.ToArray();
				s_PendingDestroy.Clear();
				foreach (Object o in batch)
					Lifecycle.DestroyNow(o);
			}
		}

		// frames >= 0: that many frames at once; frames < 0: forever, at about 60 frames a second.
		public static void Run(int frames)
		{
			if (frames >= 0)
			{
				for (int i = 0; i < frames; i++) Step();
				return;
			}
			Stopwatch clock = Stopwatch.StartNew();
			double next = 0;
			while (true)
			{
				Step();
				next += 1000.0 / 60.0;
				double wait = next - clock.Elapsed.TotalMilliseconds;
				if (wait > 0) Thread.Sleep((int)wait);
				else if (wait < -250) next = clock.Elapsed.TotalMilliseconds;
			}
		}
	}
}
