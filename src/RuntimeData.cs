/*
 * Holds the game's session-wide runtime state behind a lazily created singleton. It covers the
 * database object, save data read from PlayerPrefs, UI flags, and availability checks that combine
 * the database with server and global data. Reading _instance creates the object and runs Init
 * once, which initializes db. Reset only drops the static reference, so the next access builds a
 * fresh object. Several config numbers are read once and cached using -1 as an unread marker, and
 * the Facebook invite list is built on first need.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class RuntimeData
{
    private static RuntimeData __instance = null;

    public event System.Action OnGiftBoxUpdated;

    public RuntimeDB db = new RuntimeDB();
    public HeroManager _heroManager;
    public EquipmentManager _equipmentManager;

    private UserSaveData __userSave;

    /// <summary>
    /// Only clears the static reference; the next _instance access builds and initializes a new
    /// object, while anything still holding the old one keeps using it.
    /// </summary>
    public static void Reset() {
        __instance = null;
    }

	public static RuntimeData _instance {
		get {
            if (__instance == null) {
                __instance = new RuntimeData();
                // Init also assigns __instance, so calling Init on another object makes that
                // object the singleton.
                __instance.Init();
            }
            return __instance;
		}
	}

    public UserSaveData userSave {
		get {
		    // Loaded once per instance: a missing or empty PlayerPrefs entry yields a default
		    // save, otherwise the stored JSON is deserialized; later PlayerPrefs changes are not
		    // re-read here.
		    if (__userSave == null) {
    			string raw = PlayerPrefs.GetString("PP_USER_SAVE_DATA_KEY", string.Empty);
    			if (string.IsNullOrEmpty(raw)) {
    				__userSave = new UserSaveData();
    			} else {
    				__userSave = JsonUtility.FromJson<UserSaveData>(raw);
    		    }
		    }
    		return __userSave;
		}
	}

    public StoryMode currentStoryMode = StoryMode.NORMAL;

    public bool haveRanking {
        // True only inside the ranking window, when the start has passed and the end has not.
        get { return db.rankingData != null && !db.rankingData.endDateTime.IsPast() && db.rankingData.startDateTime.IsPast(); }
    }
    
    public bool haveSpecialWorld {
        get { return db.specialWorld != null && db.specialWorld.haveAvailableChapters; }
    }

    public bool haveTimeLimitedWorld {
        get { return db.limitedWorld != null && db.limitedWorld.haveAvailableChapters; }
    }

    public bool haveHunterMode {
        get { return db.huntingWorld != null && db.huntingWorld.haveAvailableChapters; }
    }

    public bool haveSideStoryWorlds {
        get { return db.sideStorys != null && db.sideStorys.Exists(sideStory => sideStory.haveAvailableChapters); }
    }

    public bool isShowDailyGift {
        get { return true; }
    }

    public bool isShowMission {
        get { return ServerConnection.GetInstance().GetMissionList().Count > 0; }
    }
    
    public bool isShowMorePartner;

    public EquipmentBagMode equipmentBagMode;
    public HeroBagMode heroBagMode;

    public DateTime dailyGiftTime {
        get { return GlobalData.GetInstance().dailyGiftDate; }
    }

    public UIShopData timeLimitedPackageShop {
        get { return Game.runtimeData.db.shopTable.FindShopByType(ShopData.ShopType.GIFT); }
    }

    public bool haveTimeLimitedPackageShop {
        // Requires a GIFT shop with at least one item, an unexpired package date and the first
        // item in stock; each reference to timeLimitedPackageShop repeats the table lookup.
        get { return timeLimitedPackageShop != null &&
            timeLimitedPackageShop.shopItemDatas != null &&
            timeLimitedPackageShop.shopItemDatas.Count > 0 &&
            !timeLimitedPackageTime.IsPast() &&
                timeLimitedPackageShop.shopItemDatas[0].isInStock;
        }
    }

    public DateTime timeLimitedPackageTime {
        get { return GlobalData.GetInstance().giftDate; }
    }

    public BackgroundID GetStoryModeBackgroundId() {
        return (currentStoryMode == StoryMode.NORMAL ? BackgroundID.NORMAL : BackgroundID.HARD);
    }

    public void Init() {
        __instance = this;
        // The isInited guard limits db.Init and the partner filter reset to one run per instance,
        // even if Init is called again.
        if (!isInited) {
            isInited = true;
            TimeLog.Add("RuntimeData Init");
            db.Init();
            TimeLog.Check("RuntimeData Init");
            
            SortAndFilter.SetSavedFiltering(SortAndFilter.Type.PARTNER, HeroFilter.NO);
        }
    }

    private bool isInited = false;

    public List<UIFacebookInviteData> facebookInviteDatas;
    public void ReloadFacebookReferralData() {
        // Rebuilds the list from scratch, wrapping each server invite record; an empty server
        // result leaves an empty, non-null list.
        facebookInviteDatas = new List<UIFacebookInviteData>();
        foreach (FacebookInviteData inviteData in ServerConnection.GetInstance().GetFacebookInviteData()) {
            var data = new UIFacebookInviteData(inviteData);
            facebookInviteDatas.Add(data);
        }
    }

    public bool isFacebookReferralEnabled {
        get {
            if (!ServerConnection.GetInstance().redeemActive) return false;
            if (Game.GetConfigValue<int>("fbInviteQuota", 0) <= 0) return false;
            // The list is loaded only after both gates pass; once loaded it is kept until
            // ReloadFacebookReferralData runs again.
            if (facebookInviteDatas == null) ReloadFacebookReferralData();
            return facebookInviteDatas.Count > 0;
        }
    }

    public bool isSawAnnouncement;
    public bool isSawWebviewAnnouncement;

    public bool IsFoxShopAvailable() {
        DateTime date = GlobalData.GetInstance().specialShop;

        // Available while the specialShop date from global data has not passed.
        return true
            && !date.IsPast()
        ;
    }

    private float __breakAttritebuteIncrement = -1;
    public float breakAttritebuteIncrement {
        get {
            // The config percentage becomes a fraction, e.g. 5 gives 0.05; a negative config value
            // leaves the field below zero, so it is read again on every access.
            if (__breakAttritebuteIncrement < 0) {
                __breakAttritebuteIncrement = Game.GetConfigValue<float>("breakPercentage") / 100f;
            }
            return __breakAttritebuteIncrement;
        }
    }

    private int __breakBoostIncrement = -1;
    public int breakBoostIncrement {
        get {
            // Same lazy read as above but without scaling, so the value stays a whole number.
            if (__breakBoostIncrement < 0) {
                __breakBoostIncrement = Game.GetConfigValue<int>("breakBoostUp");
            }
            return __breakBoostIncrement;
        }
    }

    private int __favouriteEquipmentIncrement = -1;
    public int favouriteEquipmentIncrement {
        get {
            // Treated as a percentage: UIEquipmentData multiplies base stats by this value times
            // 0.01 for the exclusive-hero bonus.
            if (__favouriteEquipmentIncrement < 0) {
                __favouriteEquipmentIncrement = Game.GetConfigValue<int>("favouriteEquipmentBuff");
            }
            return __favouriteEquipmentIncrement;
        }
    }

    public bool haveFacebookPagePath {
        // Both path checks query config on every access; a null or empty value counts as no path.
        get { return !string.IsNullOrEmpty(facebookPagePath); }
    }

    public string facebookPagePath {
        get { return Game.GetConfigValue<string>("facebookPagePath"); }
    }

    public bool haveAnnouncementPath {
        get { return !string.IsNullOrEmpty(announcementPath); }
    }

    public string announcementPath {
        get { return Game.GetConfigValue<string>("announcementPath"); }
    }

    /// <summary>
    /// Keyed by main UI page; a new instance created after Reset starts with empty dictionaries.
    /// </summary>
    public Dictionary<MainUIController.MainUIPage, float> storedMainUICanvasScrollPosition = new Dictionary<MainUIController.MainUIPage, float>();
    public Dictionary<int, UserAssetCollection> cachedMysteryBagItemDict = new Dictionary<int, UserAssetCollection>();
}
