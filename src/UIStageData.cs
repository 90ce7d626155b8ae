/*
 * Wraps one stage's server record for the UI and derives display and gating state from it: time
 * windows, availability, story parts, rewards and level gates. Chapter and world data are not
 * stored; they are looked up through UIChapterData.Get on every access. Restrictions, drops,
 * objectives, ranking objectives and missions are built together by InitExtra on the first read of
 * any getter guarded by isInitedExtra. ClearCache makes the next such read rebuild all of them
 * from ServerConnection and the runtime tables. The UIStageRestrictionData entries built here
 * carry the per-hero and per-team checks used by the two match methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class UIStageData
{
		/// <summary>
		/// Keeps the server record and copies its feature list without NONE entries, so
		/// haveFeatures counts only real features. A null features array leaves the list empty.
		/// ticketCurrency is built from timesCurrency, and isTimesLimitedStage inspects its type.
		/// </summary>
		public UIStageData( StageStaticInfo stageServerData )
		{
				this.stageServerData = stageServerData;
				// filter None feature
				if (stageServerData.features != null) {
						foreach (UIDefine.StageFeatureType featureType in stageServerData.features) {
								if (featureType == UIDefine.StageFeatureType.NONE)
										continue;
								this.features.Add (featureType);
						}
				}

                ticketCurrency = new UserAsset(stageServerData.timesCurrency, 1);
        }

		/// <summary>
		/// Looks the stage up by id in the runtime database's stageTable and returns whatever
		/// FindByKey gives for that id.
		/// </summary>
		public static UIStageData Get( int stageId ){
				return Game.runtimeData.db.stageTable.FindByKey ( stageId );
		}

		/// <summary>
		/// Null when the chapter cannot be found; otherwise the chapter's world.
		/// </summary>
		public UIWorldData worldData {
				get {
						if (chapterData == null)
								return null;
						return chapterData.worldData;
				}
		}

        public int chapterId {
            get {
                return stageServerData.chapterId;
            }
        }
        
		/// <summary>
		/// Resolved through UIChapterData.Get on every read, so a caller that uses it several times
		/// repeats the lookup each time.
		/// </summary>
		public UIChapterData chapterData	{
                get {
                    return UIChapterData.Get(chapterId);
                }
		}

		public StageStaticInfo stageServerData			{ get; private set; }

		public bool shouldSelectFriend {
				get {
						return !stageServerData.noFriend;
				}
		}

		public bool shouldSelectTeam {
				get {
						return !stageServerData.assignTeam;
				}
		}

		public bool isStoryMode {
				get { 
						return worldData.isStoryMode;
				}
		}

		/// <summary>
		/// Falls back to HOME when either the chapter or its world is missing; otherwise the
		/// chapter supplies the background.
		/// </summary>
		public BackgroundID GetBackgroundId(){
				if (chapterData == null)
						return BackgroundID.HOME;
				if (chapterData.worldData == null)
						return BackgroundID.HOME;
				return chapterData.backgroundId;
		}

        /// <summary>
        /// Zero-based position of this stage within its chapter, or -1 when the chapter is missing.
        /// </summary>
        public int stageIndex
        {
                get
                {
                    if (chapterData == null)
                        return -1;
                    return chapterData.FindStageIndex(this);
                }
        }

		public int stageId			{ get { return stageServerData.id; } }
		/// <summary>
		/// A rating of 0 marks the stage as unrated, and storyCount uses the same test to cap story
		/// parts.
		/// </summary>
		public bool isNew			{ get { return ( stageServerData.rating == 0 ); } }
		public string stageName			{ get { return stageServerData.translatedName; } }
		public string description              	{ get { return stageServerData.translatedDescription; } }
		/// <summary>
		/// One-based label built from the two zero-based indexes: chapterIndex 2 and stageIndex 4
		/// give "3-5".
		/// </summary>
		public string stageIdName {
				get { 
						return  string.Format( "{0}-{1}", chapterData.chapterIndex + 1, stageIndex + 1);
				}
		}
		public int rating { get { return stageServerData.rating; } }

        public int timesLimited
        {
            get
            {
                return stageServerData.times;
            }
            
        }

        public DateTime timesLimitedRefreshTime
        {
            get
            {
                return stageServerData.timesRefreshDateTime;
            }

        }

		/// <summary>
		/// Counts as limited only when times is zero or more and the ticket currency has a type
		/// other than NONE, so a negative times value turns the limit off.
		/// </summary>
		public bool isTimesLimitedStage {
				get { 
						return 
								timesLimited >= 0 &&
								ticketCurrency.type != UserAsset.Type.NONE;
				}
		}

		/// <summary>
		/// True only at exactly zero; a negative times value is not treated as exceeded.
		/// </summary>
		public bool isTimesLimitedExcced {
				get { 
						return timesLimited == 0;
				}
		}

		public bool haveStarRating {
				get { return true; }
		}

		/// <summary>
		/// Reading dropAssetCollection runs InitExtra if needed. Detailed display is used when
		/// there are drops and either more than 7 of them (8 assets gives true) or the chapter asks
		/// for it.
		/// </summary>
		public bool isDetailLootDisplay {
				get { 
						return 
								dropAssetCollection.haveAssets && 
								(dropAssetCollection.userAssets.Count > 7 || chapterData.isDetailLootDisplay);
				}
		}

		public int rewardCoins		{ get { return stageServerData.rewardCoins; } }
		public int rewardExp		{ get { return stageServerData.rewardExp; } }
		public bool haveRewardCoins {
				get { 
						return rewardCoins > 0;
				}
		}
		public bool haveRewardExp {
				get { 
						return rewardExp > 0;
				}
		}

		public bool haveCleanFeature { get { return stageServerData.canClean; } }
		/// <summary>
		/// Needs both the static clean feature and the server's current permission.
		/// </summary>
		public bool isCleanAvailable{ get { return haveCleanFeature && stageServerData.canCleanNow; } }

		public UIValue.AP requiredAp	{ get { return new UIValue.AP( stageServerData.requiredAp ); } }

		/// <summary>
		/// Falls back to NO when there is no server record.
		/// </summary>
		public Stage.StageType stageType {
            get
            {
                if (stageServerData == null)
                    return Stage.StageType.NO;
                return stageServerData.type;
            }
		}

        /// <summary>
        /// Without a time limit this is the current time. PERIOD uses the server start as is, and
        /// DAILY uses today at 00:00:00. DAILYPERIOD keeps today's date but takes the hour, minute
        /// and second from startDateTime: a time part of 09:30:00 gives today at 09:30:00, whatever
        /// day the server value falls on. Any other type keeps the current time.
        /// </summary>
        public DateTime startDate
        {
            get
            {
                DateTime startDate = TimerController.getInstance().getCurrentTime();
				if (!haveTimeLimit)
						return startDate;
                if (stageType == Stage.StageType.PERIOD)
                {
						startDate = stageServerData.startDateTime;
                }
                else if (stageType == Stage.StageType.DAILY)
                {
						startDate = new DateTime (startDate.Year, startDate.Month, startDate.Day, 0, 0, 0);
                }
                else if (stageType == Stage.StageType.DAILYPERIOD)
                {
                        startDate = new DateTime(startDate.Year, startDate.Month, startDate.Day, stageServerData.startDateTime.Hour, stageServerData.startDateTime.Minute, stageServerData.startDateTime.Second);
                }
                return startDate;
            }
        }

        /// <summary>
        /// Mirrors startDate. PERIOD uses the server end, and DAILY ends today at 23:59:59.
        /// DAILYPERIOD ends today at endDateTime's time of day. Any other type, and any stage
        /// without a limit, returns the current time.
        /// </summary>
        public DateTime endDate
        {
            get
            {
                DateTime endDate = TimerController.getInstance().getCurrentTime();
				if (!haveTimeLimit)
						return endDate;
				
                if (stageType == Stage.StageType.PERIOD)
                {
						endDate = stageServerData.endDateTime;
                }
                else if (stageType == Stage.StageType.DAILY)
                {
						endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, 23, 59, 59);
                }
                else if (stageType == Stage.StageType.DAILYPERIOD)
                {
                        endDate = new DateTime(endDate.Year, endDate.Month, endDate.Day, stageServerData.endDateTime.Hour, stageServerData.endDateTime.Minute, stageServerData.endDateTime.Second);
                }
                return endDate;
            }
        }

		/// <summary>
		/// A stage in a SPECIAL world never has a time limit, whatever its type; elsewhere only
		/// DAILY, PERIOD and DAILYPERIOD do.
		/// </summary>
		public bool haveTimeLimit {
				get {
						if (chapterData.worldType == World.WorldType.SPECIAL)
								return false;
						switch (stageType) {
								case Stage.StageType.DAILY:
								case Stage.StageType.PERIOD:
								case Stage.StageType.DAILYPERIOD:
										return true;
						}
						return false;
				}
		}

		/// <summary>
		/// Checks in order that the record is present, that its status is OPEN, and then the time
		/// window. A stage without a time limit is available as soon as it is open.
		/// </summary>
		public bool isAvailable {
				get {
						if (stageServerData == null)
								return false;
						if (stageServerData.status != Stage.StageStatus.OPEN)
								return false;
				if (!haveTimeLimit)
					return true;
				int currentWeekDay = TimerController.getInstance().getCurrentWeekDay();
                if (stageType == Stage.StageType.PERIOD)
                {
					// PERIOD only needs the current time to lie between the start and the end.
					return startDate.IsPast() && !endDate.IsPast();
                }
                else if (stageType == Stage.StageType.DAILY || stageType == Stage.StageType.DAILYPERIOD)
                {
                        // The daily kinds also need the current weekday number to appear in the
                        // weekDay string: with weekDay "135", a current weekday of 3 matches. A
                        // null or empty string never matches.
                        return startDate.IsPast() && !endDate.IsPast() && !String.IsNullOrEmpty(stageServerData.weekDay) && stageServerData.weekDay.Contains(currentWeekDay.ToString());
                }
                return true;
        }
		}

		/// <summary>
		/// Never returns null, so callers can pass the value on without a check.
		/// </summary>
		public string storyAssetName {
				get {
						return stageServerData.story == null ? string.Empty : stageServerData.story;
				}
		}

		/// <summary>
		/// Story parts reported by the server, clamped to at most 1 while the stage is unrated and
		/// at most 2 after that. A reported 3 gives 1 at rating 0 and 2 otherwise. With no story
		/// name it returns 0 without asking the server.
		/// </summary>
		public int storyCount {
				get { 
						if (string.IsNullOrEmpty (stageServerData.story))
								return 0;
						return Mathf.Clamp (ServerConnection.GetInstance ().GetStoryChapters (stageServerData.story), 0, rating == 0 ? 1 : 2);
				}
		}

		public bool haveStory {
				get { 
						return storyCount > 0;
				}
		}

		/// <summary>
		/// Runs InitExtra on first use, so the restrictions list is filled before it is counted.
		/// </summary>
		public bool haveRestriction {
				get {
						if (!isInitedExtra)
								InitExtra ();
						return restrictions.Count > 0;
				}
		}

		public UserAsset ticketCurrency;
		
		/// <summary>
		/// Goes through haveRestriction first, which builds restrictions if needed, and then looks
		/// for either user-level type.
		/// </summary>
		public bool haveUserLevelRequirement {
				get {
						return 
							haveRestriction &&
							restrictions.Exists( x => x.type == Stage.StageRestrictionType.MIN_USER_LEVEL || x.type == Stage.StageRestrictionType.MAX_USER_LEVEL );
				}
		}

		/// <summary>
		/// Reads the first value of the MIN_USER_LEVEL entry in restrictions as currently built.
		/// When there is no such entry it returns int.MinValue, so any level meets the minimum.
		/// </summary>
		public int minUserLevelRequired {
				get {
						UIStageRestrictionData minUserLevelRestriction = restrictions.Find (x => x.type == Stage.StageRestrictionType.MIN_USER_LEVEL);
						if (minUserLevelRestriction == null)
								return int.MinValue;
						return minUserLevelRestriction.values [0];
				}
		}

		/// <summary>
		/// Same as minUserLevelRequired, but for the upper bound; it returns int.MaxValue when
		/// there is no such entry.
		/// </summary>
		public int maxUserLevelRequired {
				get {
						UIStageRestrictionData maxUserLevelRestriction = restrictions.Find (x => x.type == Stage.StageRestrictionType.MAX_USER_LEVEL);
						if (maxUserLevelRestriction == null)
								return int.MaxValue;
						return maxUserLevelRestriction.values [0];
				}
		}

		/// <summary>
		/// Passes outright when there is no user-level restriction; otherwise it compares the
		/// profile's current level, cast to int, with the bound.
		/// </summary>
		public bool isReachedMinUserLevelRequirement {
				get {
						if (!haveUserLevelRequirement)
								return true;
						return (int)GlobalData.GetInstance ().playerProfile.currentLevel >= minUserLevelRequired;
				}
		}
		public bool isReachedMaxUserLevelRequirement {
				get {
						if (!haveUserLevelRequirement)
								return true;
						return (int)GlobalData.GetInstance ().playerProfile.currentLevel <= maxUserLevelRequired;
				}
		}

		public bool isReachedUserLevelRequirement {
				get {
					return isReachedMinUserLevelRequirement && isReachedMaxUserLevelRequirement;
				}
		}
		
		public bool haveFeatures {
				get {
						return features.Count > 0;
				}
		}

		/// <summary>
		/// Builds scene parameters for story part index of this stage's script; the scene returns
		/// to the main screen and does not advance on its own.
		/// </summary>
		public StorySceneParam GetStoryParam (int index) {
				StorySceneParam param = new StorySceneParam ();
				param.nextScene = ScreenId.MAIN_SCREEN;
				param.autoNextScript = false;
				param.scriptId = index;
				param.scriptName = stageServerData.story;
				return param;
		}

		/// <summary>
		/// The flag is set before building, so a lazy getter reached during the Set calls will not
		/// re-enter InitExtra. Each Set method replaces its collection with a new one.
		/// </summary>
		public void InitExtra () {
				isInitedExtra = true;
				SetDroplist ();
				SetRestrictionList ();
				SetObjectiveList ();
				SetRankingObjectList ();
				SetMissionList ();
		}

		/// <summary>
		/// Only lowers the flag. The old lists stay until the next lazy read calls InitExtra and
		/// replaces them, and members that read restrictions directly, such as
		/// minUserLevelRequired, see the old list until then.
		/// </summary>
		public void ClearCache () {
				isInitedExtra = false;
		}

		private bool isInitedExtra;

		private List<string> _restrictionDescriptionList = new List<string> ();

		public List<string> restrictionDescriptionList {
				get { 
						if (!isInitedExtra)
								InitExtra ();
						return _restrictionDescriptionList;
				}
		}

		/// <summary>
		/// Public and read directly by several members; SetRestrictionList puts a new list here on
		/// every build.
		/// </summary>
		public List<UIStageRestrictionData> restrictions = new List<UIStageRestrictionData> ();
		public List<UIDefine.StageFeatureType> features = new List<UIDefine.StageFeatureType> ();

		/// <summary>
		/// First merges server rows by type, skipping null rows. The first row of a type creates a
		/// UIStageRestrictionData and later rows of that type append their value, so ELEMENT rows
		/// with values 1 and 3 become one entry with values [1, 3]. It then writes description
		/// lines in a fixed order: one line joining all group types with the translated separator,
		/// one cost line, one level line, and separate lines for the minimum and maximum user
		/// level.
		/// </summary>
		private void SetRestrictionList () {
				_restrictionDescriptionList = new List<string> ();

				List<String> groupList = new List<string> ();

				UIStageRestrictionData minTotalCost = null;
				UIStageRestrictionData maxTotalCost = null;
				UIStageRestrictionData minTotalLevel = null;
				UIStageRestrictionData maxTotalLevel = null;
				UIStageRestrictionData minUserLevel = null;
                UIStageRestrictionData maxUserLevel = null;

				restrictions = new List<UIStageRestrictionData> ();
				foreach (StageRestrictSyncData restrictServerData in ServerConnection.GetInstance().GetStageRestrictions( stageId)) {
						if ( restrictServerData == null )
								continue;

						UIStageRestrictionData restrictUI = restrictions.Find (x => x.type == restrictServerData.type);
						if (restrictUI == null) {
								restrictUI = new UIStageRestrictionData (restrictServerData);
								restrictions.Add (restrictUI);
						} else {
								restrictUI.values.Add (restrictServerData.value);
						}
				}
				foreach (UIStageRestrictionData restrictUI in restrictions) {
						if (restrictUI.isTypeGroup) {
								groupList.Add (restrictUI.GetDescription ());
						} else if (restrictUI.type == Stage.StageRestrictionType.MIN_TOTAL_COST) {
								minTotalCost = restrictUI;
						} else if (restrictUI.type == Stage.StageRestrictionType.MAX_TOTAL_COST) {
								maxTotalCost = restrictUI;
						} else if (restrictUI.type == Stage.StageRestrictionType.MIN_TOTAL_LEVEL) {
								minTotalLevel = restrictUI;
						} else if (restrictUI.type == Stage.StageRestrictionType.MAX_TOTAL_LEVEL) {
								maxTotalLevel = restrictUI;
						} else if (restrictUI.type == Stage.StageRestrictionType.MIN_USER_LEVEL) {
								minUserLevel = restrictUI;
						} else if (restrictUI.type == Stage.StageRestrictionType.MAX_USER_LEVEL) {
								maxUserLevel = restrictUI;
						}
				}

				if (groupList.Count > 0) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_GROUP", string.Join(Translate.T("STAGE_RESTRICTION_GROUP_SEPERATOR"), groupList.ToArray())));
				}
				// When both bounds exist they share one MINMAX line instead of two.
				if (minTotalCost != null && maxTotalCost != null) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_COST_MINMAX", minTotalCost.GetDescription(), maxTotalCost.GetDescription()));
				} else if (minTotalCost != null) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_COST_MIN", minTotalCost.GetDescription()));
				} else if (maxTotalCost != null) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_COST_MAX", maxTotalCost.GetDescription()));
				}

				if (minTotalLevel != null && maxTotalLevel != null) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_LEVEL_MINMAX", minTotalLevel.GetDescription(), maxTotalLevel.GetDescription()));
				} else if (minTotalLevel != null) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_LEVEL_MIN", minTotalLevel.GetDescription()));
				} else if (maxTotalLevel != null) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_LEVEL_MAX", maxTotalLevel.GetDescription()));
				}

				if (minUserLevel != null) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_MIN_USER_LEVEL", minUserLevel.GetDescription()));
				}
				if (maxUserLevel != null) {
						_restrictionDescriptionList.Add (Translate.T("STAGE_RESTRICTION_MAX_USER_LEVEL", maxUserLevel.GetDescription()));
				}
		}

		private UserAssetCollection _dropAssetCollection = new UserAssetCollection(false);

		public UserAssetCollection dropAssetCollection {
				get {
						if (!isInitedExtra)
								InitExtra ();
						return _dropAssetCollection;
				}
		}

		/// <summary>
		/// Resolves each drop row to its reward record and skips rows whose reward is missing.
		/// </summary>
		private void SetDroplist () {
				_dropAssetCollection = new UserAssetCollection(false);
				List<StageDropSyncData> stageDropServerDatas = ServerConnection.GetInstance().GetDropItemlistByStage(stageId);
				if( stageDropServerDatas != null){
						foreach (StageDropSyncData stageDropServerData in stageDropServerDatas) {
								RewardSyncData rewardServerData = ServerConnection.GetInstance().GetRewardSyncData(stageDropServerData.rewardID);
								if (rewardServerData == null)
										continue;
								_dropAssetCollection.AddAsset (UserAsset.Parse (rewardServerData), true);
						}
				}
		}
		
		private List<StageObjectiveSyncData> _objectives = new List<StageObjectiveSyncData> ();

		public List<StageObjectiveSyncData> objectives {
				get {
						if (!isInitedExtra)
								InitExtra ();
						return _objectives;
				}
		}

		public bool haveObjectives {
				get {
						return objectives.Count > 0;
				}
		}

		/// <summary>
		/// Objectives are shown only as a full set of the first main objective plus the first two
		/// non-main ones. With no main objective, or with a main objective and only one sub
		/// objective, the list stays empty.
		/// </summary>
		private void SetObjectiveList () {
				List<StageObjectiveSyncData> rawObjectives = ServerConnection.GetInstance().GetStageObjectives( stageId);

				StageObjectiveSyncData mainObjective = rawObjectives.Find (x => x.isMain);
				List<StageObjectiveSyncData> subObjectives = rawObjectives.FindAll (x => !x.isMain);

				_objectives = new List<StageObjectiveSyncData> ();
				if (mainObjective != null && subObjectives.Count >= 2) {
						_objectives.Add (mainObjective);
						_objectives.Add (subObjectives [0]);
						_objectives.Add (subObjectives [1]);
				}
		}
		
		private List<StageRankScoreData> _rankingObjectives = new List<StageRankScoreData> ();

		public List<StageRankScoreData> rankingObjectives {
				get {
						if (!isInitedExtra)
								InitExtra ();
						return _rankingObjectives;
				}
		}

		public bool haveRankingObjectives {
				get {
						return rankingObjectives.Count > 0;
				}
		}

		/// <summary>
		/// Filled only for stages in a RANK world, while runtime data has ranking and the score
		/// table is not empty. It keeps the entries whose stageRankID matches the current ranking
		/// data.
		/// </summary>
		private void SetRankingObjectList () {
				_rankingObjectives = new List<StageRankScoreData> ();
				if (chapterData.worldType == World.WorldType.RANK) {
						if (Game.runtimeData.haveRanking && Game.runtimeData.db.stageRankScoreTable.isNotEmpty) {
								StageRankData rankingData = Game.runtimeData.db.rankingData;
								foreach (StageRankScoreData x in Game.runtimeData.db.stageRankScoreTable.FindAll( x => x.stageRankID == rankingData.stageRankID)) {
										_rankingObjectives.Add (x);
								}
						}
				}
		}

		/// <summary>
		/// Every restriction must accept the hero, so a stage without restrictions accepts any
		/// hero.
		/// </summary>
		public bool IsHeroMatchRestriction (UIHeroData heroData) {
				if (haveRestriction) {
						foreach (UIStageRestrictionData restrictUI in restrictions) {
								if (!restrictUI.IsHeroValid (heroData))
										return false;
						}
				}
				return true;
		}

		/// <summary>
		/// Same rule as IsHeroMatchRestriction, applied through each restriction's team check.
		/// </summary>
		public bool IsTeamMatchRestruction (UITeamData teamData) {
				if (haveRestriction) {
						foreach (UIStageRestrictionData restrictUI in restrictions) {
								if (!restrictUI.IsMyTeamValid (teamData))
										return false;
						}
				}
				return true;
		}

		private List<UIStageMissionData> _missions = new List<UIStageMissionData>();

		public List<UIStageMissionData> missions {
			get {
				if (!isInitedExtra)
					InitExtra();
				return _missions;
			}
		}

		public bool haveMission {
			get {
				return missions.Count > 0;
			}
		}

		/// <summary>
		/// Copies this stage's rows from the runtime stageMissionTable into a new list.
		/// </summary>
		private void SetMissionList () {
			_missions = new List<UIStageMissionData> ();
			foreach( UIStageMissionData data in Game.runtimeData.db.stageMissionTable.FindAllByStageID(stageId)){
				_missions.Add( data);
			}
		}
}
