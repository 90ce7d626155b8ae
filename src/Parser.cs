/*
 * Turns a loosely typed JSON value into the requested type, so callers can read a parsed tree
 * field by field without casting. JsonParse returns a value that is already a T unchanged. Any
 * other value goes to Convert, which picks a branch by target type. Any exception there, such as a
 * bad number string or an overflow, is swallowed and gives default(T).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

/// <summary>
/// Reads a value of a MiniJSON tree (long, double, string, bool, List, Dictionary or null) as
/// the type the caller wants. A missing (null) or unreadable value gives default(T).
/// </summary>
public static class Parser
{
	public static T JsonParse<T>(object value)
	{
		if (value == null)
			return default(T);
		if (value is T)
			return (T)value;
		try
		{
			return (T)Convert(value, typeof(T));
		}
		catch (Exception)
		{
			return default(T);
		}
	}

	static object Convert(object value, Type type)
	{
		CultureInfo inv = CultureInfo.InvariantCulture;
		string text = value as string;
		if (type == typeof(string))
			return value is IFormattable ? ((IFormattable)value).ToString(null, inv) : value.ToString();
		if (type == typeof(bool))
		{
			// For a string, only "1" and "true" in any case count as true, so "yes" or "0" give
			// false; a number is true when it is non-zero.
			if (text != null)
				return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
			return System.Convert.ToDouble(value, inv) != 0;
		}
		if (type.IsEnum)
			return Enum.ToObject(type, System.Convert.ToInt32(text != null ? double.Parse(text, inv) : System.Convert.ToDouble(value, inv)));
		// Whole-number targets go through double and Math.Round, which rounds halves to even: the
		// string "2.6" gives 3, while 2.5 gives 2. A value beyond the type's range throws, so
		// JsonParse returns 0.
		if (type == typeof(int) || type == typeof(long) || type == typeof(short))
		{
			double d = text != null ? double.Parse(text, inv) : System.Convert.ToDouble(value, inv);
			return System.Convert.ChangeType(Math.Round(d), type, inv);
		}
		if (type == typeof(float) || type == typeof(double))
			return System.Convert.ChangeType(text != null ? double.Parse(text, inv) : System.Convert.ToDouble(value, inv), type, inv);
		if (type == typeof(DateTime))
		{
			if (text != null)
				return text.GetConvertFromString();
			// A number is a Unix time in seconds.
			return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(System.Convert.ToDouble(value, inv)).ToLocalTime();
		}
		if (type == typeof(List<object>))
		{
			if (text != null)
				value = Json.Deserialize(text);
			IList list = value as IList;
			return list == null ? null : new List<object>(list.Cast());
		}
		if (type == typeof(Dictionary<string, object>))
		{
			if (text != null)
				value = Json.Deserialize(text);
			IDictionary dict = value as IDictionary;
			if (dict == null)
				return null;
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (DictionaryEntry entry in dict)
				result[entry.Key.ToString()] = entry.Value;
			return result;
		}
		return System.Convert.ChangeType(value, type, inv);
	}

	static IEnumerable<object> Cast(this IList list)
	{
		foreach (object o in list)
			yield return o;
	}
}
