/*
 * Builds the view model for the battle result screens from one server match result. The
 * constructor does the work in this order: it reads the current stage, marks the objectives met by
 * the rating, and turns dropped heroes, equipment and selected rating rewards into Loot entries.
 * It then gathers auto rewards into a collection, pads the loot grid to full rows of six, and
 * builds ExpData last. The read-only properties route the UI through Flow and expose server
 * values, so they rely on resultData and stageInfo being set by the constructor. ExpData and its
 * nested HeroData and UserData turn from/to levels and exp into Progress values for the exp bars.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBattleResult_Data {

	/// <summary>
	/// Looked up from the global current stage in the constructor; chapterInfo and the name, id and
	/// flow properties all read through it.
	/// </summary>
	private UIStageData						stageInfo;
	/// <summary>
	/// One entry per stage objective, in stage order; the done flags come from the rating.
	/// </summary>
	public	List<Objective>					objectives						= new List<Objective>();		// 達成したObjective
	/// <summary>
	/// Replaced by a titled collection in the constructor only when auto rewards are passed;
	/// otherwise it stays empty and haveAutoRewards is false.
	/// </summary>
	public	UserAssetCollection				autoRewardCollection			= new UserAssetCollection(false);
	/// <summary>
	/// Display list in this order: heroes, equipment, extras, then EMPTY padding; unlike the three
	/// typed lists below, it also holds the padding.
	/// </summary>
	public	List<Loot>									loots							= new List<Loot>();				// ドロップ結果
	/// <summary>
	/// The three typed lists hold only real drops and feed the have-loot checks and lootsCount.
	/// </summary>
	private List<BagHeroes>						lootHeroes						= new List<BagHeroes>();
	private List<EquipBagSyncData>				lootEquips						= new List<EquipBagSyncData>();
	private List<RewardServerData>				lootExtras						= new List<RewardServerData>();
	public	ExpData								expData;
	public	FriendData							friendData;										// クエスト終了サーバから受け取るもの、フレンド申請
	public	int									palGained;										// パル獲得数；
	public	MatchResultReturnServerData			resultData		{ get; private set; }

	private UIChapterData					chapterInfo { get { return stageInfo.chapterData; } }

	public 	string							stageName		{ get { return stageInfo.stageName; } }
	public 	string							chapterName		{ get { return chapterInfo.chapterName; } }
	public 	long							money			{ get { return resultData.serverReturnResultData.money; } }
	public 	int								exp				{ get { return resultData.serverReturnResultData.exp; } }
	public 	string							stageStory		{ get { return (resultData.serverReturnResultData.stage != null) ? resultData.serverReturnResultData.stage.story : null; } }
	public 	int								stageId			{ get { return stageInfo.stageId; } }
	/// <summary>
	/// True only for a non-empty story outside the tutorial world; a null chapter counts as not
	/// tutorial.
	/// </summary>
	public 	bool							haveStageStory	{ get { return !string.IsNullOrEmpty(stageStory) && (chapterInfo == null || chapterInfo.worldType != World.WorldType.TUTORIAL); } }

	/// <summary>
	/// RANK worlds go to the ranking popup and MINI_GAME worlds skip to the follow-up popups;
	/// everything else, including a missing chapter, is NORMAL.
	/// </summary>
	public 	Flow								flow {
		get {
			if (chapterInfo != null) {
				if (chapterInfo.worldType == World.WorldType.RANK) return Flow.RANKING;
				if (chapterInfo.worldType == World.WorldType.MINI_GAME) return Flow.NO_RESULT;	// バトルの結果画面をスキップ
			}
			return Flow.NORMAL;
		}
	}

	public	enum Flow {
		NORMAL,
		RANKING,
		NO_RESULT
	}

	public	bool								isHuntingMode	{ get { return chapterInfo != null && chapterInfo.worldType == World.WorldType.HUNTING; } }

	public 	bool								haveObjectives	{ get { return objectives != null && objectives.Count > 0; } }
	public 	bool								haveAutoRewards	{ get { return autoRewardCollection.haveAssets; } }
	public 	bool								haveLoots		{ get { return haveLootHeroes || haveLootEquips || haveLootExtras; } }

	public 	bool								haveLootHeroes	{ get { return 0 < lootHeroes.Count; } }
	public 	bool								haveLootEquips	{ get { return 0 < lootEquips.Count; } }
	public 	bool								haveLootExtras	{ get { return 0 < lootExtras.Count; } }

	public 	int									lootsCount		{ get { return (lootHeroes.Count + lootEquips.Count + lootExtras.Count); } }
	private	int rowItemsCount = 6;
	/// <summary>
	/// Number of EMPTY slots needed to fill the last row of six. With 7 loots: (6 - 7 % 6) % 6 = 5,
	/// giving 12 slots. With 6 loots the outer modulo turns 6 into 0, and with no loot a full empty
	/// row of 6 is returned.
	/// </summary>
	public 	int									emptyLootsCount	{ get {
			if(haveLoots == false)
				return rowItemsCount;
			else
				return (rowItemsCount - (lootsCount % rowItemsCount)) % rowItemsCount;
	}}

	public ServerReturnResultData.RankPoint rankingResult { get { return resultData.rankPoint; } }	// ランキングの結果
	public ServerReturnResultData.HuntingPoint huntingPoint { get { return resultData.serverReturnResultData.huntingPoint; } }	// ハンティングの報酬、途中結果
	public List<int> completedMissionIDs { get { return resultData.serverReturnResultData.mission; } }
	public bool haveRankingResult { get { return rankingResult != null; } }
	/// <summary>
	/// Falls back to 0 when the server sent no ranking result.
	/// </summary>
	public int rankingResultTotalPoint { get { return rankingResult == null ? 0 : rankingResult.total; } }

	public class Objective {
		public bool isDone = false;
		public string description = string.Empty;

		public Objective(string description, bool isDone) {
			this.description	= description;
			this.isDone			= isDone;
		}
	}

	/// <summary>
	/// One grid cell; which of heroData, equipmentData or reward is set matches type, and EMPTY
	/// leaves all three null.
	/// </summary>
	public class Loot {
		public	enum Type {
			EMPTY,
			HERO,
			EQUIP,
			EXTRA,
		}

		public	UIHeroData			heroData			{ get; private set; }
		public	UIEquipmentData		equipmentData		{ get; private set; }
		public	RewardServerData	reward				{ get; private set; }
		public	Type				type;

		public	int					rating;

		public Loot() {
			type = Type.EMPTY;
		}

		public Loot(BagHeroes bagHero) {
			type		= Type.HERO;
			heroData	= new UIHeroData(bagHero);
		}

		public Loot(EquipBagSyncData equipServerData) {
			type				= Type.EQUIP;
			equipmentData		= new UIEquipmentData(equipServerData, null);
		}

		/// <summary>
		/// The rating is held within 1 to 3, so a rating of 0 shows as 1 and a rating of 5 shows as
		/// 3.
		/// </summary>
		public Loot(RewardServerData reward, int rating) {
			type			= Type.EXTRA;
			this.reward		= reward;
			this.rating		= Mathf.Clamp(rating, 1, 3);
		}
	}

	/// <summary>
	/// Per-battle exp numbers for the team popup: four hero slots, the player's level change, and
	/// the per-frame step for counting up stage exp.
	/// </summary>
	public class ExpData {
		public	int					stageExpGet;
		public	int					stageExpGainPerFrame;

		public	UserData			userData;
		public	List<HeroData>		heroDatas		= new List<HeroData>();

		public	ExpData(MatchResultReturnServerData resultData) {
			// Always yields exactly four slots; missing server heroes become empty HeroData whose
			// isEmptySlot is true.
			for (int i = 0; i < 4; ++i) {
				if (resultData.hero != null && resultData.hero.Count > i) {
					HeroData	hero = new HeroData(resultData.hero[i]);
					heroDatas.Add(hero);
				}
				else {
					heroDatas.Add(new HeroData());			// ダミー処理
				}
			}
			userData = new UserData(resultData.user);

			// The count-up is spread over 0.8 seconds of fixed steps. With fixedDeltaTime 0.02
			// that is 40 steps, so 100 exp gives ceil(2.5) = 3 per frame, and any gain under 40 is
			// raised to 1 per frame.
			float	expFillTime	 = 0.8f;
			float	expCountTime = expFillTime / Time.fixedDeltaTime;

			// Clamped at 0, so a toExp below fromExp reads as no gain and stageExpGainPerFrame
			// stays 0.
			stageExpGet = Mathf.Max(0, resultData.user.toExp - resultData.user.fromExp);
			if(stageExpGet > 0)
				stageExpGainPerFrame = Mathf.CeilToInt(Mathf.Max(1, stageExpGet / expCountTime));
		}

		public class HeroData {
			public	int					levelFrom;
			public	int					levelTo;
			public	int					expFrom;
			public	int					expTo;

			public	HeroData() {
			}

			/// <summary>
			/// heroData starts at the pre-battle level and is advanced by GetExpProgress as the bar
			/// crosses levels.
			/// </summary>
			public HeroData(ServerHeroResultData heroServerData) {
				heroData	= UIHeroData.Create(heroServerData.cardID, heroServerData.fromLevel);
				levelFrom	= heroServerData.fromLevel;
				levelTo		= heroServerData.toLevel;
				expFrom		= heroServerData.fromExp;
				expTo		= heroServerData.toExp;
			}

			public	bool				isLevelUp		{ get { return (levelFrom < levelTo); } }
			public	UIHeroData			heroData		{ get; private set; }
			public	bool				isEmptySlot		{ get { return heroData == null; } }

			public	int					expGain			{ get { return expTo - expFrom; } }

			public	class	Progress {
				public	float	progress;
				public	int		expRequiredToNext;
				public	bool	isMax;
				public	bool	isLevelUp;
				public	int		expOverflow;
			}

			/// <summary>
			/// Measures currentExp against the bounds of the level heroData currently holds; the
			/// level argument is not read. Empty slots get an all-default Progress, and max level
			/// sets only isMax.
			/// </summary>
			public	Progress GetExpProgress(int level, int currentExp) {
				if(heroData == null)
					return new Progress();


				if(heroData.isMaxLevel) {
					return new Progress { isMax = true };
				}

				bool	isLevelUp	= currentExp >= heroData.currentMaxExp;

				// Clamping keeps the fraction between 0 and 1: exp past the level cap fills the
				// bar, and exp below the level base shows it empty.
				currentExp	= Mathf.Clamp(currentExp, heroData.currentBaseExp, heroData.currentMaxExp);
				float cur	= currentExp - heroData.currentBaseExp;
				float max	= heroData.currentMaxExp - heroData.currentBaseExp;

				// On reaching the cap, heroData moves to the next level, so the next call measures
				// against that level. The fraction still uses the bounds read before the swap,
				// while expRequiredToNext and expOverflow read the new level's cap.
				if(isLevelUp && !heroData.isMaxLevel)
					heroData	= UIHeroData.Create(heroData.cardID, heroData.level + 1);

				Progress	progress = new Progress {
					progress			= cur / max,
					expRequiredToNext	= heroData.currentMaxExp - currentExp,
					isLevelUp			= isLevelUp,
					expOverflow			= currentExp - heroData.currentMaxExp,
				};
				return progress;
			}
		}

		public class UserData {
			public	int					levelFrom;
			public	int					levelTo;
			public	int					expFrom;
			public	int					expTo;

			public UserData(ServerUserMatchResultData userData) {
				levelFrom	= userData.fromLevel;
				levelTo		= userData.toLevel;
				expFrom		= userData.fromExp;
				expTo		= userData.toExp;
			}

			public	bool				isLevelUp		{ get { return (levelFrom < levelTo); } }

			public	int					expGain			{ get { return expTo - expFrom; } }

			public	class	Progress {
				public	float	progress;
				public	int		expRequiredToNext;
				public	bool	isLevelUp;
				public	int		expOverflow;
				public	bool	isMaxLevel;
			}

			/// <summary>
			/// Thresholds are totals from UserLevelupPreview for level and level + 1. Example: with
			/// bounds 100 and 200, currentExp 150 gives progress 0.5 and 50 to next, while
			/// currentExp 250 sets isLevelUp and clamps to a full bar.
			/// </summary>
			public	Progress GetExpProgress(int level, int currentExp) {
				int	exp_from = ServerConnection.GetInstance().UserLevelupPreview(level);
				int	exp_to   = ServerConnection.GetInstance().UserLevelupPreview(level + 1);

				bool	isLevelUp			= currentExp >= exp_to;

				currentExp				= Mathf.Clamp(currentExp, exp_from, exp_to);
				float cur				= currentExp - exp_from;
				float max				= exp_to - exp_from;

				// isMaxLevel is set when the next threshold does not exceed the current one;
				// progress may then be NaN or infinite, which the user panel shows as a full bar.
				return new Progress {
					progress			= cur / max,
					expRequiredToNext	= exp_to - currentExp,
					isLevelUp			= isLevelUp,
					expOverflow			= currentExp - exp_to,
					isMaxLevel			= exp_to <= exp_from
				};
			}

			/// <summary>
			/// State before the battle, used to draw the starting bar.
			/// </summary>
			public	Progress GetInitProgress() {
				return GetExpProgress(levelFrom, expFrom);
			}
		}

	}

	/// <summary>
	/// autoRewards may be null, as the hunting path passes it; resultData is kept and read by most
	/// properties afterwards.
	/// </summary>
	public UIBattleResult_Data(MatchResultReturnServerData resultData, AutoRewardData[] autoRewards) {
		this.resultData	= resultData;

		// The stage comes from global state rather than from the server result, so that state must
		// still point at the played stage.
		stageInfo		= UIStageData.Get((int)GlobalData.GetInstance().currentStage);
		friendData		= resultData.friend;
		palGained		= resultData.serverReturnResultData.palGain;

		if(stageInfo.haveObjectives) {
			// Objective i is done when the rating exceeds i: rating 2 with three objectives marks
			// the first two done.
			for(int i = 0; i < stageInfo.objectives.Count; ++i) {
				//達成目標に存在するのなら獲得できた
				objectives.Add(new Objective(stageInfo.objectives[i].translatedDescription, resultData.serverReturnResultData.rating > i));
			}
		}

		// Each dropped card is resolved to a bag hero and recorded in both the typed list and the
		// display list.
		foreach(ServerCardResultData hero in resultData.cards) {
			BagHeroes
			lootHero		= ServerConnection.GetInstance().GetHeroCard(hero.cardID, hero.level);
			lootHeroes.Add(lootHero);
			loots.Add(new Loot(lootHero));
		}

		foreach(ServerEquipmentResultData equip in resultData.equipments) {
			EquipBagSyncData
			lootEquip	= ServerConnection.GetInstance().GetEquipByID(equip.equipmentID, equip.level);
			lootEquips.Add(lootEquip);
			loots.Add(	new Loot(lootEquip));
		}

		// Rating rewards come from the stage loader, so this must run before the canvas's FlowEnd
		// destroys that loader.
		List<AutoRewardPopupData>	ratingRewards = StageDataLoader.GetInstance().GetRatingReward();
		// レーティング報酬
		if (ratingRewards != null) {
			foreach(AutoRewardPopupData data in ratingRewards) {
				foreach(RewardServerData reward in data.rewardList) {
					// Only these reward types become extra loot; others stay out of the grid.
					if(reward.reward == Stage.RewardType.CANDY || 
						reward.reward == Stage.RewardType.COINS || 
						reward.reward == Stage.RewardType.DIAMOND || 
						reward.reward == Stage.RewardType.ENERGY || 
						reward.reward == Stage.RewardType.EXPLORERKEY || 
						reward.reward == Stage.RewardType.MYSTERYBAG || 
						reward.reward == Stage.RewardType.REBIRTH || 
						reward.reward == Stage.RewardType.HERO || 
						reward.reward == Stage.RewardType.EQUIPMENT) {
						loots.Add(new Loot(reward, data.rating));
						lootExtras.Add(reward);
					}
				}
			}
		}

		// A fresh collection replaces the default only when rewards exist.
		if(autoRewards != null && autoRewards.Length > 0) {
			autoRewardCollection	= new UserAssetCollection(false);

			autoRewardCollection.SetTitle(StringDefine.REWARD_TITLE_STAGE_REWARD);
			autoRewardCollection.SetDescription(StringDefine.REWARD_DESCRIPTION_STAGE_REWARD);

			foreach(AutoRewardData reward in autoRewards) {
				foreach(int id in reward.rewardIDs) {
					UIRewardData reward_data = Game.runtimeData.db.rewardTable.FindByKey(id);

					// Each found reward is tagged with the name of the auto reward that granted
					// it; lookups that find nothing are still passed to AddAsset.
					if(reward_data != null)
						reward_data.SetExtraDescription(reward.translatedName);

					autoRewardCollection.AddAsset(reward_data, false);
				}
			}
		}

		// Padding goes last so it follows every real drop; lootsCount ignores these entries, so
		// the loop bound holds steady.
		for(int i = 0; i < emptyLootsCount; ++i) {
			loots.Add(new Loot());					// ダミー処理
		}

		// The team canvas reads stageExpGet from this to decide whether to show its popup.
		expData		= new ExpData(resultData);
	}
}
