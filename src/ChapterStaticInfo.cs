using System;
using System.Collections.Generic;

/// <summary>A row of the chapter table with the player's progress in it, and its stages.</summary>
[Serializable]
public class ChapterStaticInfo
{
	/// <summary>Per-chapter settings.</summary>
	[Serializable]
	public class Parameters
	{
		// Whether the stage info lists each possible loot.
		public bool isDetailLootDisplay;
		// Banner sprite shown instead of the one named after the chapter (empty: none).
		public string overrideBanner = string.Empty;
	}

	public int chapterID;
	public int worldID;
	public int chapterNo;
	public string name = string.Empty;
	// The hard-mode twin of this chapter (0: none).
	public int hardId;
	// Stars earned in the chapter, and its number of stages (three stars each).
	public int rating;
	public int stages;
	public bool clear;
	public bool complete;
	public Parameters parameters = new Parameters();
	public List<StageStaticInfo> stage = new List<StageStaticInfo>();

	public int id { get { return chapterID; } }
	public int worldId { get { return worldID; } }

	public string translatedName { get { return StringDefine.Translate(name); } }
}
