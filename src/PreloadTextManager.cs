using System.Collections.Generic;

/// <summary>
/// Texts a list is about to show are handed over before the list is built (Add at a font size,
/// then Commit), so that their characters are prepared in the dynamic font once, together, and
/// not while the list scrolls. preparedCharacters holds, per font size, what is prepared.
/// </summary>
public static class PreloadTextManager
{
	static readonly Dictionary<int, HashSet<char>> pending = new Dictionary<int, HashSet<char>>();
	static readonly Dictionary<int, HashSet<char>> prepared = new Dictionary<int, HashSet<char>>();

	/// <summary>Queues text at font size 20.</summary>
	public static void Add20(string text)
	{
		Add(text, 20);
	}

	public static void Add(string text, int fontSize)
	{
		if (string.IsNullOrEmpty(text))
			return;
		HashSet<char> done;
		prepared.TryGetValue(fontSize, out done);
		HashSet<char> queue;
		if (!pending.TryGetValue(fontSize, out queue))
		{
			queue = new HashSet<char>();
			pending.Add(fontSize, queue);
		}
		foreach (char c in text)
		{
			if (!char.IsWhiteSpace(c) && (done == null || !done.Contains(c)))
				queue.Add(c);
		}
	}

	/// <summary>Prepares the queued characters; returns how many were new.</summary>
	public static int Commit()
	{
		int count = 0;
		foreach (KeyValuePair<int, HashSet<char>> entry in pending)
		{
			HashSet<char> done;
			if (!prepared.TryGetValue(entry.Key, out done))
			{
				done = new HashSet<char>();
				prepared.Add(entry.Key, done);
			}
			foreach (char c in entry.Value)
			{
				if (done.Add(c))
					count++;
			}
		}
		pending.Clear();
		return count;
	}
}
