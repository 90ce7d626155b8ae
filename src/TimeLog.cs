using System;
using System.Collections.Generic;
using System.Diagnostics;

/// <summary>Measures how long named steps take and logs it (Add starts a step, Check ends it).</summary>
public static class TimeLog
{
	static Dictionary<string, Stopwatch> running = new Dictionary<string, Stopwatch>();

	public static void Add(string key)
	{
		running[key] = Stopwatch.StartNew();
	}

	public static void Check(string key)
	{
		Stopwatch watch;
		if (!running.TryGetValue(key, out watch))
			return;
		watch.Stop();
		running.Remove(key);
		UnityEngine.Debug.Log("[TimeLog] " + key + ": " + watch.ElapsedMilliseconds + " ms");
	}

	/// <summary>Runs action and logs how long it took.</summary>
	public static void Check(string key, Action action)
	{
		Add(key);
		action();
		Check(key);
	}
}
