/// <summary>
/// Easing curves for tweens: each maps value (0 to 1, the time offset) to a point between start
/// and end.
/// </summary>
public static class Easing
{
	/// <summary>
	/// Slows toward the end, overshooting end a little before settling on it.
	/// </summary>
	public static float easeOutBack(float start, float end, float value)
	{
		const float s = 1.70158f;
		end -= start;
		value = value - 1;
		return end * (value * value * ((s + 1) * value + s) + 1) + start;
	}

	/// <summary>
	/// Starts slowly and speeds up (cubic).
	/// </summary>
	public static float easeInCubic(float start, float end, float value)
	{
		end -= start;
		return end * value * value * value + start;
	}

	/// <summary>
	/// Starts fast and slows down toward end (cubic).
	/// </summary>
	public static float easeOutCubic(float start, float end, float value)
	{
		value--;
		end -= start;
		return end * (value * value * value + 1) + start;
	}
}
