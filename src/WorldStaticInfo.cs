using System;
using System.Collections.Generic;

/// <summary>A row of the world table, with its chapters as the DB hands them out.</summary>
[Serializable]
public class WorldStaticInfo
{
	/// <summary>Per-world settings.</summary>
	[Serializable]
	public class Parameters
	{
		// The classroom lesson group shown for this world (0: none).
		public int livClassroomGroupID;
		// Message shown while the world is locked.
		public string blockMessage = string.Empty;
		// Message shown on the world's flag.
		public string flagMessage = string.Empty;
		// The chapter whose clearing unlocks this world (0: always open).
		public int unlockByChapter;
	}

	public int worldID;
	public int worldNo;
	public World.WorldType type;
	public string name = string.Empty;
	public Parameters parameters = new Parameters();
	public List<ChapterStaticInfo> chapters = new List<ChapterStaticInfo>();

	public int id { get { return worldID; } }

	public string translatedName { get { return StringDefine.Translate(name); } }
}
