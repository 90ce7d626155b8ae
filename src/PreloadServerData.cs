/*
 * Builds the preload lists from a parsed JSON object. Each entry is accepted either as an object
 * holding its value under a content key or as the bare value itself. A null object gives empty
 * lists.
 */
using System;
using System.Collections.Generic;

/// <summary>What a story needs loaded before it plays: its characters (ids) and prefabs (names).</summary>
[Serializable]
public class PreloadServerData
{
	[Serializable]
	public class Character
	{
		public int characterscontent;
	}

	[Serializable]
	public class Prefab
	{
		public string prefabscontent;
	}

	public List<Character> characters = new List<Character>();
	public List<Prefab> prefabs = new List<Prefab>();

	public static PreloadServerData Parse(Dictionary<string, object> obj)
	{
		PreloadServerData data = new PreloadServerData();
		if (obj == null)
			return data;
		foreach (object c in StoryDialogueDataServerData.List(obj, "characters"))
		{
			Dictionary<string, object> d = c as Dictionary<string, object>;
			Character character = new Character();
			// An unreadable entry is still added, as id 0 here or a null prefab name below, so
			// each list keeps one item per source entry.
			character.characterscontent = Parser.JsonParse<int>(d != null ? StoryDialogueDataServerData.Get(d, "characterscontent") : c);
			data.characters.Add(character);
		}
		foreach (object p in StoryDialogueDataServerData.List(obj, "prefabs"))
		{
			Dictionary<string, object> d = p as Dictionary<string, object>;
			Prefab prefab = new Prefab();
			prefab.prefabscontent = Parser.JsonParse<string>(d != null ? StoryDialogueDataServerData.Get(d, "prefabscontent") : p);
			data.prefabs.Add(prefab);
		}
		return data;
	}
}
