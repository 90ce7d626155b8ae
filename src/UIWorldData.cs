/*
 * Wraps a server WorldStaticInfo for UI use, exposing its fields, a background chosen by world
 * type and a banner name that is built only for side-story worlds. Chapters are cached in
 * chapterDatas, which starts empty and is filled only when UpdateChapters queries the chapter
 * table for this world's id. Every chapter count and check reads that cache, so UpdateChapters
 * must run before they are used. Unlock state depends on an optional chapter that must be cleared
 * first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIWorldData 
{
	public WorldStaticInfo worldServerData { get; private set; }
	
	public int worldId { get { return worldServerData.worldID; } }
	public int worldNo { get { return worldServerData.worldNo; } }
	/// <summary>
	/// Pads the id to six digits, so world 42 gives SIDESTORY_ICON_000042; every other world type
	/// gets an empty name.
	/// </summary>
	public string bannerSpriteName {
		get {
			if (worldType == World.WorldType.SIDESTORY) {
				return String.Format("SIDESTORY_ICON_{0:D6}", worldId);
			}
			return String.Empty;
		}
	}

	public World.WorldType worldType
	{
		get
		{
			return worldServerData.type;
		}
	}

	public int livClassroomGroupID
	{
		get
		{
			return worldServerData.parameters.livClassroomGroupID;
		}
	}

	public string blockMessage
	{
		get
		{
			return worldServerData.parameters.blockMessage;

		}
	}

	public string flagMessage
	{
		get
		{
			return worldServerData.parameters.flagMessage;
		}
	}

	public bool isStoryMode { 
		get { 
			return worldType == World.WorldType.STORY || 
				worldType == World.WorldType.HARDSTORY;
		}
	}

	public bool haveNewChapter
	{
		get
		{
			if (chapterDatas == null || chapterDatas.Count == 0) {
				return false;
			}
			return chapterDatas.Exists(x => x.isNew);
		}
	}

	private List<UIChapterData> chapterDatas = new List<UIChapterData>();

	public UIWorldData(WorldStaticInfo worldServerData)
	{
		this.worldServerData = worldServerData;
	}

	public static UIWorldData Get(int worldId)
	{
		return Game.runtimeData.db.worldTable.FindByKey(worldId);
	}

	public string title { get { return Translate.T(worldServerData.translatedName); } }

	public BackgroundID backgroundId
	{
		get
		{
			// Hard-story and side-story worlds get the night background, story worlds the day one,
			// and all other types the home background.
			switch (worldType) 
			{
			case World.WorldType.HARDSTORY:
			case World.WorldType.SIDESTORY:
				return BackgroundID.NIGHT_WORLD;

			case World.WorldType.STORY:
				return BackgroundID.DAY_WORLD;

			default:
				return BackgroundID.HOME;
			}
		}
	}

	public bool haveChapters
	{
		get
		{
			return GetAllChaptersCount() > 0;
		}
	}

	public bool haveAvailableChapters
	{
		get
		{
			return GetAvailableChaptersCount() > 0;
		}
	}

	public int FindChapterIndex(UIChapterData chapterData)
	{
		// Matches by chapterId rather than by reference; gives -1 when no cached chapter matches.
		return chapterDatas.FindIndex(x => x.chapterId == chapterData.chapterId);
	}

	public void UpdateChapters()
	{
		// Replaces the cache with every chapter whose worldId equals this world's id.
		chapterDatas = Game.runtimeData.db.chapterTable.FindAll(x => x.worldId == worldId);
	}

	public List<UIChapterData> GetAllChapters()
	{
		// This branch returns a new empty list on each call, so anything added to it is not kept.
		if (chapterDatas == null) {
			return new List<UIChapterData>();
		}
		return chapterDatas;
	}

	public int GetAllChaptersCount()
	{
		return GetAllChapters().Count;
	}

	public List<UIChapterData> GetAvailableChapters()
	{
		var list = GetAllChapters().FindAll(x => x.isAvailable);
		return list;
	}

	public int GetAvailableChaptersCount()
	{
		return GetAvailableChapters().Count;
	}

	/// <summary>
	/// Returns null when the loader finds no bundle for bannerSpriteName.
	/// </summary>
	public Sprite GetWorldSprite()
	{
		var bundle = DLC.Loader.GetTextureRawBundle(bannerSpriteName);
		if (bundle != null) {
			return bundle.GetSprite();
		}
		return null;
	}

	public Texture GetWorldTexture()
	{
		var bundle = DLC.Loader.GetTextureRawBundle(bannerSpriteName);
		if (bundle != null) {
			return bundle.GetTexture();
		}
		return null;
	}

	public int unlockByChapterID
	{
		get
		{
			return worldServerData.parameters.unlockByChapter;
		}
	}

	/// <summary>
	/// A negative chapter id means the world has no chapter gate; zero and above name the chapter
	/// that must be cleared.
	/// </summary>
	public bool shouldUnlockByChapter
	{
		get
		{
			return unlockByChapterID >= 0;
		}
	}

	/// <summary>
	/// A world without a chapter gate counts as unlocked; a gated world needs its chapter to exist
	/// and be cleared.
	/// </summary>
	public bool isUnlockedByChapter
	{
		get
		{
			if (!shouldUnlockByChapter) {
				return true;
			}
			var chapter = UIChapterData.Get(worldServerData.parameters.unlockByChapter);
			return chapter != null && chapter.isClear;
		}
	}
}
