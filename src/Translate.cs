using System;

/// <summary>
/// Text lookup used by the UI: the string-table text of a key, with {0}, {1} ... filled from args.
/// </summary>
public static class Translate
{
	public static string T(string key, params object[] args)
	{
		string text = StringDefine.Translate(key);
		if (args == null || args.Length == 0)
			return text;
		try
		{
			return string.Format(text, args);
		}
		catch (FormatException)
		{
			return text;
		}
	}
}
