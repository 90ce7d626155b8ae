/*
 * Presents one chapter's static server info to the UI, deriving status, progress, banner name,
 * world type and entry group from it. The constructor loads no stages. UpdateStages pulls this
 * chapter's stages from the runtime stage table and clears their caches. Until it runs, the stage
 * list is empty, so stage-based properties find no available stage and fall back to defaults.
 * World values are looked up through UIWorldData.Get on each access.
 */
using System.Collections.Generic;

using UnityEngine;

public class UIChapterData
{
	/// <summary>
	/// Returns the entry held in the runtime chapter table rather than constructing a new object.
	/// </summary>
	public static UIChapterData Get(int chapterId) {
		return Game.runtimeData.db.chapterTable.FindByKey(chapterId);
	}

	public int worldId {
		get { return chapterServerData.worldId; }
	}

	public UIWorldData worldData {
		get { return UIWorldData.Get(worldId); }
	}

	public ChapterStaticInfo chapterServerData { get; private set; }

	public UIStageData huntingStage { get; private set; }

	public int currentRating {
		get { return chapterServerData.rating; }
	}

	public int totalRating {
		// Three rating points per stage, e.g. 5 stages give 15.
		get { return chapterServerData.stages * 3; }
	}

    public bool isClear {
        get { return chapterServerData.clear; }
    }

    public bool isComplete {
        get { return chapterServerData.complete; }
    }

	public enum Status {
		NONE,
		NEW,
		CLEAR,
		COMPLETE
	}

    public bool isDetailLootDisplay {
        get { return parameters.isDetailLootDisplay; }
    }

    public ChapterStaticInfo.Parameters parameters {
        get { return chapterServerData.parameters; }
    }

	public Status status {
		get {
			// Checked in order, so a rating of 0 reports NEW even when the complete or clear flags
			// are set, and COMPLETE wins over CLEAR.
			if (currentRating == 0) return Status.NEW;
            if (isComplete) return Status.COMPLETE;
			if (isClear) return Status.CLEAR;
			return Status.NONE;
		}
	}

	public float progress {
		get {
			// Share of the rating earned, e.g. 9 of 15 gives 0.6.
			return (float) currentRating / (float) totalRating;
		}
	}

	public string chapterName {
		get {
        	// chapterName and chapterId tolerate missing server data, returning empty text and -1.
        	if (chapterServerData == null)
        		return string.Empty;
			return chapterServerData.translatedName;
		}
	}

	public int chapterId {
		get {
        	if (chapterServerData == null)
        		return -1;
			return chapterServerData.id;
		}
	}
    
	public bool isStoryMode {
		get {
			return worldData.isStoryMode;
		}
	}

	public int hardModeId {
		get {
			return chapterServerData.hardId;
		}
	}
    
	public bool isHardMode {
		get {
			return worldType == World.WorldType.HARDSTORY;
		}
	}

	public int chapterIndex {
		get {
        	// -1 when the world cannot be resolved; otherwise the world finds this chapter's
        	// index.
        	if (worldData == null)
        		return -1;
			return worldData.FindChapterIndex(this);
		}
	}

	public bool haveStory {
		get { return GetAvailableStage().Exists(y => y.haveStory); }
	}

	public int FindStageIndex(UIStageData stageData) {
		// Matches by stageId, so another object for the same stage still finds its position; -1
		// when absent.
		return stageDatas.FindIndex(x => x.stageId == stageData.stageId);
	}

    public World.WorldType worldType {
        get {
             // Tries the world data first, then the server's world info, then NO when neither
             // exists.
             if (worldData != null) return worldData.worldType;
            WorldStaticInfo worldStaticInfo = ServerConnection.GetInstance().GetWorld(chapterServerData.worldId);
            if (worldStaticInfo != null) return worldStaticInfo.type;
            return World.WorldType.NO;
        }
    }

    public string bannerSpriteName {
		get {
            // Tutorial and mini-game chapters have no banner. An override wins; otherwise the name
            // is zero-padded to six digits, e.g. side-story world 12 gives SIDESTORY_BANNER_000012
            // and chapter number 7 gives CHAPTER_BANNER_000007.
            if (worldType == World.WorldType.TUTORIAL ||
                worldType == World.WorldType.MINI_GAME) return string.Empty;
            if (string.IsNullOrEmpty(parameters.overrideBanner)) {
                if (worldType == World.WorldType.SIDESTORY) {
                    return string.Format("SIDESTORY_BANNER_{0:D6}", worldId);
                }
                return string.Format("CHAPTER_BANNER_{0:D6}", chapterServerData.chapterNo);
            } else {
                return parameters.overrideBanner;
            }
		}
	}
    
	public bool isAvailable {
		get { return stageDatas.Exists(x => x.isAvailable); }
	}
    
	public bool isNew {
		get { return GetAvailableStage().Exists(x => x.isNew); }
	}

    public UIStageData availableStage {
    	get {
    		// Returns the first available stage in stage-table order, or null.
    		if (this.isAvailable)
    			return stageDatas.Find(x => x.isAvailable);
    		return null;
    	}
    }

    public System.DateTime startDate {
    	get {
    		// With stages present this reads the first available stage; with no stages, or none
    		// available, the current time is used.
    		return stageDatas != null && stageDatas.Count > 0 && availableStage != null ? availableStage.startDate : TimerController.getInstance().getCurrentTime();
    	}
    }

    public System.DateTime endDate {
    	get {
    		// Same fallback as startDate: with no available stage, the end is the current time.
    		return stageDatas != null && stageDatas.Count > 0 && availableStage != null ? availableStage.endDate : TimerController.getInstance().getCurrentTime();
    	}
    }

    public bool haveTimeLimit {
    	get {
    		return stageDatas != null && stageDatas.Count > 0 && availableStage != null ? availableStage.haveTimeLimit : false;
    	}
    }

    public BackgroundID backgroundId {
        get {
        	// Story worlds choose the background from hard-mode status; other worlds use their own
        	// background id.
        	if (worldData.isStoryMode) return isHardMode ? BackgroundID.HARD : BackgroundID.NORMAL;
            return worldData.backgroundId;
        }
    }

    public bool haveMonsterDisplayDatas {
        get { return monsterDisplayDatas != null && monsterDisplayDatas.Count > 0; }
    }

	/// <summary>
	/// Empty until UpdateStages runs, which replaces the list rather than adding to it.
	/// </summary>
	private List<UIStageData> stageDatas = new List<UIStageData>();
    public List<UIStageMonsterDisplayData> monsterDisplayDatas = new List<UIStageMonsterDisplayData>();

	public float uiCachedPosition = 1f;

    public UIChapterData(ChapterStaticInfo chapterServerData) {
        this.chapterServerData = chapterServerData;
    }

    public ChapterStaticInfo GetChapterStaticInfo() {
        return chapterServerData;
    }
    
    public void UpdateStages() {
        // Takes every table stage whose chapterId matches this chapter, then clears each stage's
        // cache so its properties are recomputed.
        this.stageDatas = Game.runtimeData.db.stageTable.FindAll(x => x.chapterId == chapterId);
        foreach (var stageData in this.stageDatas) {
            stageData.ClearCache();
        }
    }

    public List<UIStageData> GetAvailableStage() {
		List<UIStageData> availableStages = stageDatas.FindAll(x => x.isAvailable);
		return availableStages == null ? new List<UIStageData>() : availableStages;
	}

    public List<UIStageData> GetAllStage() {
		// Returns the internal list itself, so a caller that changes it changes this chapter's
		// stages.
		List<UIStageData> allStage = stageDatas;
		return allStage == null ? new List<UIStageData>() : allStage;
	}
    
    public Texture GetBannerTexture() {
        // Null when the DLC loader has no bundle for the banner name.
        var bundle = DLC.Loader.GetTextureRawBundle(bannerSpriteName);
        if (bundle != null) return bundle.GetTexture();
        return null;
    }

    public EntryGroup GetEntryGroup() {
        // Ranked and hunting worlds count as battle content and story-like worlds as adventure;
        // any other type, including NO, maps to NONE.
        switch (worldType) {
        case World.WorldType.RANK:
        case World.WorldType.HUNTING:
            return EntryGroup.BATTLE;
        case World.WorldType.STORY:
        case World.WorldType.SPECIAL:
        case World.WorldType.PERIOD:
        case World.WorldType.TUTORIAL:
        case World.WorldType.HARDSTORY:
        case World.WorldType.SIDESTORY:
            return EntryGroup.ADVENTURE;
        default:
            return EntryGroup.NONE;
        }
    }

    public enum EntryGroup {
        NONE,
        ADVENTURE,
        BATTLE
    }
}
