using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Small helpers on numbers and server date strings.</summary>
public static class ExtensionMethods
{
	/// <summary>The number with invariant thousands grouping, e.g. 12345 as "12,345".</summary>
	public static string ToNumberString(this int value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string ToNumberString(this long value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	public static string ToNumberString(this float value)
	{
		return Math.Round(value).ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>A fraction as a percentage with that many decimals, e.g. 0.256f as "26%" (0 decimals).</summary>
	public static string ToPercentageString(this float value, int decimals = 0)
	{
		return (value * 100f).ToString("F" + Mathf.Max(0, decimals), CultureInfo.InvariantCulture) + "%";
	}

	static readonly string[] dateFormats = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.fff'Z'", "yyyy-MM-dd'T'HH:mm:ssK", "yyyy-MM-dd" };

	/// <summary>
	/// A date as the server writes it ("yyyy-MM-dd HH:mm:ss", or ISO 8601). An empty or unreadable
	/// text gives DateTime.MinValue.
	/// </summary>
	public static DateTime GetConvertFromString(this string text)
	{
		if (string.IsNullOrEmpty(text))
			return DateTime.MinValue;
		DateTime result;
		if (DateTime.TryParseExact(text, dateFormats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
			return result;
		if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out result))
			return result;
		return DateTime.MinValue;
	}

	/// <summary>Whether the time has come, by the game clock (server time).</summary>
	public static bool IsPast(this DateTime time)
	{
		return time <= TimerController.getInstance().getCurrentTime();
	}

	/// <summary>The length of the text in UTF-8 bytes.</summary>
	public static int GetUTF8Length(this string text)
	{
		return text == null ? 0 : Encoding.UTF8.GetByteCount(text);
	}

	/// <summary>Sets the alpha of a UI graphic's colour, keeping its RGB.</summary>
	public static void SetAlpha(this Graphic graphic, float alpha)
	{
		Color color = graphic.color;
		color.a = alpha;
		graphic.color = color;
	}
}
