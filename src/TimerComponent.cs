using System;
using UnityEngine;

/// <summary>
/// Counts down to a time of the game clock: each frame it writes the time left through onTick,
/// and when the time comes it stops and calls onTimesUp.
/// </summary>
public class TimerComponent : MonoBehaviour
{
	public bool enable;

	Action<string> onTick;
	TimerController.TimerTimesUpCallback onTimesUp;
	TimerController.TimeStringType format;
	DateTime endTime;
	string lastText;

	public void addTimer(Action<string> onTick, DateTime endTime, TimerController.TimeStringType format, TimerController.TimerTimesUpCallback onTimesUp)
	{
		this.onTick = onTick;
		this.endTime = endTime;
		this.format = format;
		this.onTimesUp = onTimesUp;
		lastText = null;
		enable = true;
	}

	void Update()
	{
		if (!enable)
			return;
		TimeSpan left = endTime - TimerController.getInstance().getCurrentTime();
		string text = TimerController.FormatTime(left, format);
		if (text != lastText)
		{
			lastText = text;
			if (onTick != null)
				onTick(text);
		}
		if (left <= TimeSpan.Zero)
		{
			enable = false;
			if (onTimesUp != null)
				onTimesUp();
		}
	}
}
