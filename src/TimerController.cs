using System;
using System.Collections;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The game clock: the server's time, kept as the offset between the server time last received
/// and this device's clock. Also runs delayed callbacks.
/// </summary>
public class TimerController : MonoBehaviour
{
	public delegate void TimerTimesUpCallback();

	/// <summary>How a remaining time is written.</summary>
	public enum TimeStringType
	{
		MMSS,
		HHMMSS,
		DDHHMM
	}

	static TimerController instance;

	TimeSpan serverOffset = TimeSpan.Zero;

	public static TimerController getInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("TimerController");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<TimerController>();
		}
		return instance;
	}

	/// <summary>The server's current time.</summary>
	public DateTime getCurrentTime()
	{
		return DateTime.Now + serverOffset;
	}

	/// <summary>The server's weekday, Sunday = 0.</summary>
	public int getCurrentWeekDay()
	{
		return (int)getCurrentTime().DayOfWeek;
	}

	/// <summary>Sets the clock from a server time: a date text, or a Unix time in seconds.</summary>
	public void updateCurrentTime(object serverTime)
	{
		if (serverTime == null)
			return;
		DateTime time;
		if (serverTime is string)
			time = ((string)serverTime).GetConvertFromString();
		else
			time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Convert.ToDouble(serverTime, CultureInfo.InvariantCulture)).ToLocalTime();
		if (time == DateTime.MinValue)
			return;
		serverOffset = time - DateTime.Now;
	}

	/// <summary>Calls callback after seconds (game time).</summary>
	public IEnumerator setCallbackInSecond(float seconds, TimerTimesUpCallback callback)
	{
		yield return new WaitForSeconds(seconds);
		if (callback != null)
			callback();
	}

	/// <summary>The time left as text of the given form (negative spans read as zero).</summary>
	public static string FormatTime(TimeSpan left, TimeStringType type)
	{
		if (left < TimeSpan.Zero)
			left = TimeSpan.Zero;
		switch (type)
		{
		case TimeStringType.HHMMSS:
			return string.Format("{0:D2}:{1:D2}:{2:D2}", (int)left.TotalHours, left.Minutes, left.Seconds);
		case TimeStringType.DDHHMM:
			return string.Format("{0}d {1:D2}:{2:D2}", left.Days, left.Hours, left.Minutes);
		default:
			return string.Format("{0:D2}:{1:D2}", (int)left.TotalMinutes, left.Seconds);
		}
	}
}
