/*
 * Keeps the client's in-memory copies of game data tables, fills them at startup from the local
 * DB, the server connection and a bundled dialogue JSON asset, and applies the changes that each
 * server sync reports. Init loads every table and then runs the passes that rebuild derived data:
 * worlds and chapters, equipment fusion, shops and IAP packages. RuntimeDBListener is a
 * scene-persistent object that receives SYNC_DONE and forwards the result to
 * Game.runtimeData.db.OnSyncDone, which applies each changed table through TableUpdated and reruns
 * the world, shop and IAP passes. The passes share pending-ID lists on the stage, chapter, shop
 * item and IAP tables, and they clear those lists once used. The chapter pass must run before the
 * world pass because it queues the world IDs that the world pass reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RuntimeDB {
	static Dictionary<string, int> tableFetchTime;

	/// <summary>
	/// UpdateTheWorld fills these world slots from worldTable by world type. The first six are
	/// reset to null before each rebuild. tutorialWorld, rankingWorld and gameWorld are not reset,
	/// so they keep their last value when no world of their type is found.
	/// </summary>
	public UIWorldData normalWorld { get; private set; }

	public UIWorldData hardWorld { get; private set; }

	public UIWorldData specialWorld { get; private set; }

	public UIWorldData mazeWorld { get; private set; }

	public UIWorldData limitedWorld { get; private set; }

	public UIWorldData huntingWorld { get; private set; }

	public UIWorldData tutorialWorld { get; private set; }

	public UIWorldData rankingWorld { get; private set; }

	public UIWorldData gameWorld { get; private set; }

	public RuntimeAnnouncementTable announcementTable = new RuntimeAnnouncementTable();

	public RuntimeGiftTable giftTable = new RuntimeGiftTable();

	public RuntimeHeroData heroBagTable = new RuntimeHeroData();

	public RuntimeEquipmentData equipmentBagTable = new RuntimeEquipmentData();

	public RuntimeCardTable cardTable = new RuntimeCardTable();

	public RuntimeUserCardHistoryTable cardHistoryTable = new RuntimeUserCardHistoryTable();

	public RuntimeEquipmentTable equipmentTable = new RuntimeEquipmentTable();

	public RuntimeUserEquipmentHistoryTable equipmentHistoryTable = new RuntimeUserEquipmentHistoryTable();

	public RuntimeEquipmentFuseTable equipmentFuseTable = new RuntimeEquipmentFuseTable();

	public RuntimeEvolutionData evolutionTable = new RuntimeEvolutionData();

	public RuntimeWorldTable worldTable = new RuntimeWorldTable();

	public RuntimeChapterTable chapterTable = new RuntimeChapterTable();

	public RuntimeStageTable stageTable = new RuntimeStageTable();

	public RuntimeCoinTable coinTable = new RuntimeCoinTable();

	/// <summary>
	/// Uses the same table type as coinTable, but it is loaded from GetBaseList rather than
	/// GetAllBaseList and synced under the "userBase" key rather than "base".
	/// </summary>
	public RuntimeCoinTable userCoinTable = new RuntimeCoinTable();

	public RuntimeUserLoginRewardTable userLoginRewardTable = new RuntimeUserLoginRewardTable();

	/// <summary>
	/// UpdateTheWorld rebuilds this list whenever chapters or worlds change, with one entry for
	/// each available chapter of the normal story world.
	/// </summary>
	public List<UIMainStoryData> mainStorys = new List<UIMainStoryData>();

	public List<UIWorldData> __sideStorys = new List<UIWorldData>();
	/// <summary>
	/// UpdateTheWorld refills this list with every world of type SIDESTORY, in worldTable order.
	/// </summary>
	public List<UIWorldData> sideStorys = new List<UIWorldData>();

	public RuntimeShopTable shopTable = new RuntimeShopTable();

	public RuntimeShopItemTable shopItemTable = new RuntimeShopItemTable();

	public RuntimeExplorerTable explorerTable = new RuntimeExplorerTable();

	public RuntimeExplorerItemTable explorerItemTable = new RuntimeExplorerItemTable();

	public RuntimeRewardTable rewardTable = new RuntimeRewardTable();

	public RuntimeStageRankTable stageRankTable = new RuntimeStageRankTable();

	public RuntimeStageRankScoreTable stageRankScoreTable = new RuntimeStageRankScoreTable();

	public RuntimeStageRankRewardTable stageRankRewardTable = new RuntimeStageRankRewardTable();

	public RuntimeStageMissionTable stageMissionTable = new RuntimeStageMissionTable();

	public RuntimeUserStageRankTable userStageRankTable = new RuntimeUserStageRankTable();

	public RuntimeUserStageRankRewardTable userStageRankRewardTable = new RuntimeUserStageRankRewardTable();

	public RuntimeTutorialDataTable tutorialDataTable = new RuntimeTutorialDataTable();

	public RuntimeTutorialGroupDataTable tutorialGroupDataTable = new RuntimeTutorialGroupDataTable();

	public RuntimeUIDialogueTable uiDialogueTable = new RuntimeUIDialogueTable();

	public RumtimeFriendMessageTable friendMessageTable = new RumtimeFriendMessageTable();

	public RuntimeIapTable iapTable = new RuntimeIapTable();
	
	public RuntimeUIIAPThirdPartyTable iapThirdPartyTable = new RuntimeUIIAPThirdPartyTable ();

	/// <summary>
	/// The first row of stageRankTable, or null while that table is empty.
	/// </summary>
	public StageRankData rankingData {
		get {
			if (stageRankTable.isNotEmpty) {
				return stageRankTable.dataList[0];	
			} else {
				return null;
			}
		}
	}

	/// <summary>
	/// Loads every table once and then builds the derived data. Each group of loads runs as a
	/// callback passed to TimeLog.Check under its own label.
	/// </summary>
	public void Init() {
		// The listener is created before any data is loaded, so that sync results arriving from
		// here on are forwarded to OnSyncDone.
		RuntimeDBListener.InitIfNotExists();

		TimeLog.Add("BasicData");

		TimeLog.Check("GetAllCard", () => {
			cardTable.DataReplace(DB.GetInstance().GetAllCards());
		});

		TimeLog.Check("GetAllEquipments", () => {
			equipmentTable.DataReplace(DB.GetInstance().GetAllEquipments());
		});

		TimeLog.Check("History", () => {
			cardHistoryTable.DataReplace(DB.GetInstance().GetUserCardHistory());
			equipmentHistoryTable.DataReplace(DB.GetInstance().GetUserEquipmentHistory());
		});

		TimeLog.Check("GetHeroesList", () => {
			heroBagTable.DataReplace(ServerConnection.GetInstance().GetHeroesList());
		});

		TimeLog.Check("GetEquipmentList", () => {
			equipmentBagTable.DataReplace(ServerConnection.GetInstance().GetEquipmentList());
		});

		TimeLog.Check("GetAllEvolutions", () => {
			evolutionTable.DataReplace(DB.GetInstance().GetAllEvolutions());
		});

		TimeLog.Check("GetAllWorlds", () => {
			worldTable.DataReplace(ServerConnection.GetInstance().GetAllWorlds());
		});

		TimeLog.Check("GetAllChapters", () => {
			chapterTable.DataReplace(ServerConnection.GetInstance().GetAllChapters());
		});

		TimeLog.Check("GetAllStages", () => {
			stageTable.DataReplace(ServerConnection.GetInstance().GetAllStages());
		});

		TimeLog.Check("Shop", () => {
			shopTable.DataReplace(ServerConnection.GetInstance().GetAllShops());
			shopItemTable.DataReplace(ServerConnection.GetInstance().GetShopItems());
		});

		TimeLog.Check("Ranking", () => {
			stageRankTable.DataReplace(DB.GetInstance().GetStageRanks());
			stageRankScoreTable.DataReplace(DB.GetInstance().GetStageRankScores());
			stageRankRewardTable.DataReplace(DB.GetInstance().GetStageRankReward());
			userStageRankTable.DataReplace(DB.GetInstance().GetUserStageRank());
			userStageRankRewardTable.DataReplace(DB.GetInstance().GetUserStageRankReward());
		});

		TimeLog.Check("Tutorial", () => {
			tutorialDataTable.DataReplace(DB.GetInstance().GetTutorialData(true));
			tutorialGroupDataTable.DataReplace(DB.GetInstance().GetTutorialGroupData());
		});

		TimeLog.Check("Social", () => {
			friendMessageTable.DataReplace(ServerConnection.GetInstance().GetMessageList());
		});

		TimeLog.Check("Others", () => {
			userLoginRewardTable.DataReplace(ServerConnection.GetInstance().GetLoginRewardList());
			rewardTable.DataReplace(ServerConnection.GetInstance().GetAllRewards());
			explorerTable.DataReplace(ServerConnection.GetInstance().GetAllExplorers());
			explorerItemTable.DataReplace(ServerConnection.GetInstance().GetAllExplorerItems());
			announcementTable.DataReplace(ServerConnection.GetInstance().GetAnnouncement(false));
			giftTable.DataReplace(DB.GetInstance().getGifts());
			coinTable.DataReplace(ServerConnection.GetInstance().GetAllBaseList());
			userCoinTable.DataReplace(ServerConnection.GetInstance().GetBaseList());
			// The dialogue table comes from the text asset that GetUIDialogueJsonData reads, not
			// from the DB or the server.
			uiDialogueTable.DataReplace(GetUIDialogueJsonData());
			iapTable.DataReplace(ServerConnection.GetInstance().GetLocalIAPList());
			stageMissionTable.DataReplace(DB.GetInstance().GetAllStageMissions());
		});

		// Matches the TimeLog.Add("BasicData") call made before the loads.
		TimeLog.Check("BasicData");

		TimeLog.Add("UpdateData");
		// UpdateTheWorld only rebuilds the world slots when the stage or chapter tables hold
		// pending IDs. After this call those pending lists are empty.
		UpdateTheWorld();
		// Fuse data is built only here. OnSyncDone does not rerun this pass.
		UpdateFuseData();
		UpdateShopData();
		UpdateIAPData();
		TimeLog.Check("UpdateData");
	}

	/// <summary>
	/// Applies every changed table first, so that the derived passes below see the post-sync rows
	/// and the pending IDs the sync recorded. Equipment fusion data is not rebuilt here.
	/// </summary>
	public void OnSyncDone(SyncReturnData syncReturnData) {
		
		foreach (KeyValuePair<string, SyncActionData> element in syncReturnData.GetChangedDB()) {
			// Goes through the global Game.runtimeData.db instance, the same one that
			// RuntimeDBListener forwards to, instead of this.
			Game.runtimeData.db.TableUpdated(element.Key, element.Value);
		}

		UpdateTheWorld();

		UpdateShopData();

		UpdateIAPData();
	}

	/// <summary>
	/// Maps a sync table key to its runtime table. Each key casts the action to its own sync list
	/// type, so an action of the wrong type throws InvalidCastException. An unknown key is only
	/// logged and changes nothing.
	/// </summary>
	void TableUpdated(string table, SyncActionData syncActionData) {

		// For a "replace" action the full data list is loaded first. The insert, update and delete
		// lists are applied afterwards in every case, in that order, so a delete in the same
		// action removes rows that were just inserted or replaced.
		bool replace = syncActionData.action == "replace";
		// The raw action is recorded before it is applied, so the log holds its contents even if a
		// later cast fails.
		JsonViewer.Log.Record(table, syncActionData.ToJson());

		switch(table){
		case "gift":
			if(replace) giftTable.DataReplace(((GiftSyncList)syncActionData).data);
			giftTable.DataUpdate(((GiftSyncList)syncActionData).insertData);
			giftTable.DataUpdate(((GiftSyncList)syncActionData).updateData);
			giftTable.DataDelete(((GiftSyncList)syncActionData).deleteData);
			break;
		case "bag":
			if(replace) heroBagTable.DataReplace(((BagSyncList)syncActionData).data);
			heroBagTable.DataUpdate(((BagSyncList)syncActionData).insertData);
			heroBagTable.DataUpdate(((BagSyncList)syncActionData).updateData);
			heroBagTable.DataDelete(((BagSyncList)syncActionData).deleteData);
			break;
		case "equipBag":
			if(replace) equipmentBagTable.DataReplace(((EquipBagSyncList)syncActionData).data);
			equipmentBagTable.DataUpdate(((EquipBagSyncList)syncActionData).insertData);
			equipmentBagTable.DataUpdate(((EquipBagSyncList)syncActionData).updateData);
			equipmentBagTable.DataDelete(((EquipBagSyncList)syncActionData).deleteData);
			break;
		case "card":
			if(replace) cardTable.DataReplace(((CardSyncList)syncActionData).data);
			cardTable.DataUpdate(((CardSyncList)syncActionData).insertData);
			cardTable.DataUpdate(((CardSyncList)syncActionData).updateData);
			cardTable.DataDelete(((CardSyncList)syncActionData).deleteData);
			break;
		case "userCardHistory":
			if(replace) cardHistoryTable.DataReplace(((UserCardHistorySyncList)syncActionData).data);
			cardHistoryTable.DataUpdate(((UserCardHistorySyncList)syncActionData).insertData);
			cardHistoryTable.DataUpdate(((UserCardHistorySyncList)syncActionData).updateData);
			cardHistoryTable.DataDelete(((UserCardHistorySyncList)syncActionData).deleteData);
			break;
		case "equipment":
			if(replace) equipmentTable.DataReplace(((EquipBagSyncList)syncActionData).data);
			equipmentTable.DataUpdate(((EquipBagSyncList)syncActionData).insertData);
			equipmentTable.DataUpdate(((EquipBagSyncList)syncActionData).updateData);
			equipmentTable.DataDelete(((EquipBagSyncList)syncActionData).deleteData);
			break;
		case "userEquipmentHistory":
			if(replace) equipmentHistoryTable.DataReplace(((UserEquipmentHistorySyncList)syncActionData).data);
			equipmentHistoryTable.DataUpdate(((UserEquipmentHistorySyncList)syncActionData).insertData);
			equipmentHistoryTable.DataUpdate(((UserEquipmentHistorySyncList)syncActionData).updateData);
			equipmentHistoryTable.DataDelete(((UserEquipmentHistorySyncList)syncActionData).deleteData);
			break;
		case "world":
			if(replace) worldTable.DataReplace(((WorldSyncList)syncActionData).data);
			worldTable.DataUpdate(((WorldSyncList)syncActionData).insertData);
			worldTable.DataUpdate(((WorldSyncList)syncActionData).updateData);
			worldTable.DataDelete(((WorldSyncList)syncActionData).deleteData);
			break;
		case "chapter":
			if(replace) chapterTable.DataReplace(((ChapterSyncList)syncActionData).data);
			chapterTable.DataUpdate(((ChapterSyncList)syncActionData).insertData);
			chapterTable.DataUpdate(((ChapterSyncList)syncActionData).updateData);
			chapterTable.DataDelete(((ChapterSyncList)syncActionData).deleteData);
			break;
		case "stage":
			if(replace) stageTable.DataReplace(((StageSyncList)syncActionData).data);
			// Stage is the only table whose insertData goes through DataInsert rather than
			// DataUpdate.
			stageTable.DataInsert(((StageSyncList)syncActionData).insertData);
			stageTable.DataUpdate(((StageSyncList)syncActionData).updateData);
			stageTable.DataDelete(((StageSyncList)syncActionData).deleteData);
			break;
		case "base":
			if(replace) coinTable.DataReplace(((BaseSyncList)syncActionData).data);
			coinTable.DataUpdate(((BaseSyncList)syncActionData).insertData);
			coinTable.DataUpdate(((BaseSyncList)syncActionData).updateData);
			coinTable.DataDelete(((BaseSyncList)syncActionData).deleteData);
			break;
		case "userBase":
			if(replace) userCoinTable.DataReplace(((UserBaseSyncList)syncActionData).data);
			userCoinTable.DataUpdate(((UserBaseSyncList)syncActionData).insertData);
			userCoinTable.DataUpdate(((UserBaseSyncList)syncActionData).updateData);
			userCoinTable.DataDelete(((UserBaseSyncList)syncActionData).deleteData);
			break;
		case "shop":
			if(replace) shopTable.DataReplace(((ShopSyncList)syncActionData).data);
			shopTable.DataUpdate(((ShopSyncList)syncActionData).insertData);
			shopTable.DataUpdate(((ShopSyncList)syncActionData).updateData);
			shopTable.DataDelete(((ShopSyncList)syncActionData).deleteData);
			break;
		case "shopItem":
			if(replace) shopItemTable.DataReplace(((ShopItemSyncList)syncActionData).data);
			shopItemTable.DataUpdate(((ShopItemSyncList)syncActionData).insertData);
			shopItemTable.DataUpdate(((ShopItemSyncList)syncActionData).updateData);
			shopItemTable.DataDelete(((ShopItemSyncList)syncActionData).deleteData);
			break;
		case "userExplorer":
			if(replace) explorerTable.DataReplace(((UserExplorerSyncList)syncActionData).data);
			explorerTable.DataUpdate(((UserExplorerSyncList)syncActionData).insertData);
			explorerTable.DataUpdate(((UserExplorerSyncList)syncActionData).updateData);
			explorerTable.DataDelete(((UserExplorerSyncList)syncActionData).deleteData);
			break;
		case "userLoginReward":
			if(replace) userLoginRewardTable.DataReplace(((UserLoginRewardSyncList)syncActionData).data);
			userLoginRewardTable.DataUpdate(((UserLoginRewardSyncList)syncActionData).insertData);
			userLoginRewardTable.DataUpdate(((UserLoginRewardSyncList)syncActionData).updateData);
			userLoginRewardTable.DataDelete(((UserLoginRewardSyncList)syncActionData).deleteData);
			break;
		case "reward":
			if(replace) rewardTable.DataReplace(((RewardSyncList)syncActionData).data);
			rewardTable.DataUpdate(((RewardSyncList)syncActionData).insertData);
			rewardTable.DataUpdate(((RewardSyncList)syncActionData).updateData);
			rewardTable.DataDelete(((RewardSyncList)syncActionData).deleteData);
			break;
		case "stageRank":
			if(replace) stageRankTable.DataReplace(((StageRankSyncList)syncActionData).data);
			stageRankTable.DataUpdate(((StageRankSyncList)syncActionData).insertData);
			stageRankTable.DataUpdate(((StageRankSyncList)syncActionData).updateData);
			stageRankTable.DataDelete(((StageRankSyncList)syncActionData).deleteData);
			break;
		case "stageRankScore":
			if(replace) stageRankScoreTable.DataReplace(((StageRankScoreSyncList)syncActionData).data);
			stageRankScoreTable.DataUpdate(((StageRankScoreSyncList)syncActionData).insertData);
			stageRankScoreTable.DataUpdate(((StageRankScoreSyncList)syncActionData).updateData);
			stageRankScoreTable.DataDelete(((StageRankScoreSyncList)syncActionData).deleteData);
			break;
		case "stageRankReward":
			if(replace) stageRankRewardTable.DataReplace(((StageRankRewardSyncList)syncActionData).data);
			stageRankRewardTable.DataUpdate(((StageRankRewardSyncList)syncActionData).insertData);
			stageRankRewardTable.DataUpdate(((StageRankRewardSyncList)syncActionData).updateData);
			stageRankRewardTable.DataDelete(((StageRankRewardSyncList)syncActionData).deleteData);
			break;
		case "userStageRank":
			if(replace) userStageRankTable.DataReplace(((UserStageRankSyncList)syncActionData).data);
			userStageRankTable.DataUpdate(((UserStageRankSyncList)syncActionData).insertData);
			userStageRankTable.DataUpdate(((UserStageRankSyncList)syncActionData).updateData);
			userStageRankTable.DataDelete(((UserStageRankSyncList)syncActionData).deleteData);
			break;
		case "userStageRankReward":
			if(replace) userStageRankRewardTable.DataReplace(((UserStageRankRewardSyncList)syncActionData).data);
			userStageRankRewardTable.DataUpdate(((UserStageRankRewardSyncList)syncActionData).insertData);
			userStageRankRewardTable.DataUpdate(((UserStageRankRewardSyncList)syncActionData).updateData);
			userStageRankRewardTable.DataDelete(((UserStageRankRewardSyncList)syncActionData).deleteData);
			break;
		case "message":
			if(replace) friendMessageTable.DataReplace(((MessageSyncList)syncActionData).data);
			friendMessageTable.DataUpdate(((MessageSyncList)syncActionData).insertData);
			friendMessageTable.DataUpdate(((MessageSyncList)syncActionData).updateData);
			friendMessageTable.DataDelete(((MessageSyncList)syncActionData).deleteData);
			break;
		case "iap":
			if(replace) iapTable.DataReplace(((IapSyncList)syncActionData).data);
			iapTable.DataUpdate(((IapSyncList)syncActionData).insertData);
			iapTable.DataUpdate(((IapSyncList)syncActionData).updateData);
			iapTable.DataDelete(((IapSyncList)syncActionData).deleteData);
			break;
		case "stageMission":
			if(replace) stageMissionTable.DataReplace(((StageMissionSyncList)syncActionData).data);
			stageMissionTable.DataUpdate(((StageMissionSyncList)syncActionData).insertData);
			stageMissionTable.DataUpdate(((StageMissionSyncList)syncActionData).updateData);
			stageMissionTable.DataDelete(((StageMissionSyncList)syncActionData).deleteData);
			break;
		}
	}

	/// <summary>
	/// Update chapter table.
	/// </summary>
	/// <returns><c>true</c>, if chapter data was updated, <c>false</c> otherwise.</returns>
	bool UpdateAffectedChapterData() {
		// Turns stage-level changes into chapter refreshes. It first dedupes both pending lists,
		// for example updatedChapterIDs [3, 3, 5] becomes [3, 5], so each chapter is refreshed
		// once. It returns true if either list had entries.
		bool updated = false;
		stageTable.updatedChapterIDs = stageTable.updatedChapterIDs.Distinct().ToList();
		stageTable.removedStageIDs = stageTable.removedStageIDs.Distinct().ToList();

		if (stageTable.updatedChapterIDs.Count > 0) {
			// Each refreshed chapter queues its worldId in chapterTable.updatedWorldIDs, which
			// UpdateAffectedWorldData then reads.
			List<UIChapterData> updatedChapters = chapterTable.FindAllByKey(stageTable.updatedChapterIDs);
			foreach (UIChapterData chapter in updatedChapters) {
				chapter.UpdateStages();
				chapterTable.updatedWorldIDs.Add(chapter.worldId);
			}
			updated = true;
			// Assigns a new list instead of clearing the old one, so the same IDs are not
			// processed again on the next sync.
			stageTable.updatedChapterIDs = new List<int>();
		}

		if (stageTable.removedStageIDs.Count > 0) {
			// Matches against each chapter's stage list before UpdateStages runs. This finds the
			// chapters that still hold a removed stage, for example every chapter that contains
			// stage 12 when removedStageIDs is [12].
			List<UIChapterData> removedChapters = chapterTable.FindAll(
				chapter => chapter.GetAllStage().Exists(
					stage => stageTable.removedStageIDs.Contains(stage.stageId)
				)
			);

			foreach (UIChapterData chapter in removedChapters) {
				chapter.UpdateStages();
				chapterTable.updatedWorldIDs.Add(chapter.worldId);
			}

			updated = true;
			stageTable.removedStageIDs = new List<int>();
		}

		return updated;
	}

	/// <summary>
	/// Update world table.
	/// </summary>
	bool UpdateAffectedWorldData() {
		// Works like the chapter pass one level up. It dedupes the pending world and
		// removed-chapter IDs, calls UpdateChapters on each affected world and clears both lists.
		// It returns true if either list had entries.
		bool updated = false;
		chapterTable.updatedWorldIDs = chapterTable.updatedWorldIDs.Distinct().ToList();
		chapterTable.removedChapterIDs = chapterTable.removedChapterIDs.Distinct().ToList();
		if (chapterTable.updatedWorldIDs.Count > 0) {
			List<UIWorldData> worlds = worldTable.FindAllByKey(chapterTable.updatedWorldIDs);
			
			foreach (UIWorldData world in worlds) {
				world.UpdateChapters();
			}
			
			updated = true;
			chapterTable.updatedWorldIDs = new List<int>();
		}
		if (chapterTable.removedChapterIDs.Count > 0) {
			// Finds worlds whose current chapter list still contains a removed chapter ID, before
			// UpdateChapters rebuilds that list.
			List<UIWorldData> worlds = worldTable.FindAll(
				world => world.GetAllChapters().Exists(
					chapter => chapterTable.removedChapterIDs.Contains(chapter.chapterId)
				)
			);

			foreach (UIWorldData world in worlds) {
				world.UpdateChapters();
			}
			
			updated = true;
			chapterTable.removedChapterIDs = new List<int>();
		}

		return updated;
	}
	
	/// <summary>
	/// Rebuilds chapters, worlds, the world slots and the story lists, but only when one of the two
	/// passes reports a change.
	/// </summary>
	void UpdateTheWorld() {
		// Must run before the world pass because it adds to chapterTable.updatedWorldIDs.
		bool chapterUpdated = UpdateAffectedChapterData();
		bool worldUpdated = UpdateAffectedWorldData();

		// Both passes were already called and stored, so neither one is skipped by short-circuit
		// evaluation of this test.
		if (chapterUpdated || worldUpdated) {
			normalWorld = null;
			hardWorld = null;
			specialWorld = null;
			mazeWorld = null;
			limitedWorld = null;
			huntingWorld = null;

			mainStorys = new List<UIMainStoryData>();
			sideStorys = new List<UIWorldData>();
			
			foreach (UIWorldData world in worldTable.dataList) {
				
				// When several worlds share a type, the last one in worldTable.dataList wins,
				// except SIDESTORY, which collects all of them.
				switch ((World.WorldType)world.worldType) {
				case World.WorldType.STORY:
					normalWorld = world;
					break;
				case World.WorldType.HARDSTORY:
					hardWorld = world;
					break;
				case World.WorldType.SPECIAL:
					// SPECIAL worlds are told apart by worldNo. Number 1 fills specialWorld and
					// number 2 fills mazeWorld. Any other number is ignored.
					if (world.worldNo == 1) {
						specialWorld = world;
					}
					if (world.worldNo == 2) {
						mazeWorld = world;
					}
					break;
				case World.WorldType.PERIOD:
					limitedWorld = world;
					break;
				case World.WorldType.HUNTING:
					huntingWorld = world;
					break;
				case World.WorldType.TUTORIAL:
					tutorialWorld = world;
					break;
				case World.WorldType.MINI_GAME:
					gameWorld = world;
					break;
				case World.WorldType.SIDESTORY:
					sideStorys.Add(world);
					break;
				case World.WorldType.RANK:
					rankingWorld = world;
					break;
				}
			}

			// Main story entries are built only when both the normal and the hard story worlds
			// exist. Otherwise mainStorys stays empty.
			if (normalWorld != null && hardWorld!=null) {
				foreach (UIChapterData normalChapter in normalWorld.GetAvailableChapters()) {
					// Pairs each normal chapter with the available hard chapter whose chapterId
					// equals its hardModeId. Find returns the default value when none matches, so
					// the pair may have no hard chapter. For example, a normal chapter with
					// hardModeId 40 and no available hard chapter 40 gets a null hard side.
					UIChapterData hardChapter = hardWorld.GetAvailableChapters().Find(x => x.chapterId == normalChapter.hardModeId);
					mainStorys.Add(new UIMainStoryData(normalChapter, hardChapter));
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds equipment fusion entries from two DB lists. Each fuse row is joined with the item
	/// rows that share its equipmentFuseID.
	/// </summary>
	void UpdateFuseData() {
		List<UIEquipmentFuseData> newFuseTableData = new List<UIEquipmentFuseData>();
		List<EquipmentFuseData> fuseTableData = DB.GetInstance().GetAllEquipmentFuseData();
		List<EquipmentFuseItemsData> fuseItemsData = DB.GetInstance().GetAllEquipmentFuseItemData();

		foreach (EquipmentFuseData fuseData in fuseTableData) {
			List<EquipmentFuseItemsData> findItemsData = fuseItemsData.FindAll(x => x.equipmentFuseID == fuseData.equipmentFuseID);
			// A fuse row with no matching items is dropped. For example, fuse rows 1 and 2 with
			// items only for fuse 1 produce a single entry.
			if(findItemsData.Count > 0)
				newFuseTableData.Add(new UIEquipmentFuseData(fuseData, findItemsData));
		}

		// The new entries are passed to DataUpdate rather than DataReplace.
		equipmentFuseTable.DataUpdate(newFuseTableData);
	}

	/// <summary>
	/// Refreshes only the shops listed in shopItemTable.updatedShopIDs. It does nothing when that
	/// list is empty.
	/// </summary>
	public void UpdateShopData() {
		if (shopItemTable.updatedShopIDs.Count > 0) {
			List<UIShopData> updatedShops = shopTable.FindAllByKey(shopItemTable.updatedShopIDs);

			foreach (UIShopData shop in updatedShops) {
				// Gives each shop its items by filtering the whole item table on shopID, then sets
				// livClassroomGroupID from the shop type. Types not listed in the switch keep
				// their current value.
				shop.UpdateShopItems(shopItemTable.FindAll(x => x.shopID == shop.shopID));
				switch (shop.shopType) {
				case ShopData.ShopType.NORMAL:
					shop.livClassroomGroupID = 26;
					break;
				case ShopData.ShopType.CANDY:
					shop.livClassroomGroupID = 27;
					break;
				case ShopData.ShopType.GIFT:
					shop.livClassroomGroupID = 29;
					break;
				case ShopData.ShopType.SLOT:
					shop.livClassroomGroupID = 31;
					break;
				case ShopData.ShopType.GACHA:
					shop.livClassroomGroupID = 33;
					break;
				}
			}
			// Cleared after processing, so the same shops are not refreshed again until new item
			// changes arrive.
			shopItemTable.updatedShopIDs = new List<int>();
		}
	}

	/// <summary>
	/// Parses the dialogue text asset as a JSON array. A null or empty text gives an empty list
	/// instead of parsing.
	/// </summary>
	public List<UIDialogueJsonData> GetUIDialogueJsonData ()
	{
		string jsonString = MainUIConfig.GetInstance ().uiDialogueData.text;
		if (!string.IsNullOrEmpty (jsonString)) {
			return JsonHelper.GetJsonArray<UIDialogueJsonData> (jsonString);
		}
		else
			return new List<UIDialogueJsonData> ();
	}

	/// <summary>
	/// Rebuilds the reward list of each IAP package listed in iapTable.updatedIDs, using the DB's
	/// IAP reward rows and the reward table.
	/// </summary>
	public void UpdateIAPData () {
		// The DB reward list is read on every call, even when no IAP IDs are pending.
		List<IapRewardSyncData> iapReawrds = DB.GetInstance().GetIAPRewardList();
		if (iapTable.updatedIDs.Count > 0) {
			List<UIIAPData> updatedIAPs = iapTable.FindAllByKey(iapTable.updatedIDs);
			foreach (UIIAPData iapData in updatedIAPs) {
				List<UserAsset> iapRewards = new List<UserAsset>();
				// Selects the reward rows for this package by packageID. Each rewardID is then
				// looked up in rewardTable, and IDs with no reward there are skipped. For example,
				// reward IDs [7, 9] with only 7 present give one reward.
				List<IapRewardSyncData> iapReawrdsByPackageID = iapReawrds.FindAll(x => x.iapPackageID == iapData.packageID);
				foreach (var reward in iapReawrdsByPackageID) {
					UserAsset iapReward = rewardTable.FindByKey(reward.rewardID);
					if (iapReward != null) 
						iapRewards.Add(iapReward);
				}
				iapData.UpdateIAPRewards (iapRewards);
			}
		}
		// Cleared outside the check, so the pending list is reset on every call, whether or not it
		// had entries.
		iapTable.updatedIDs = new List<int> ();
	}
}

/// <summary>
/// One persistent scene object that connects the event system to the runtime DB. InitIfNotExists
/// creates it, and Awake registers it for SYNC_DONE.
/// </summary>
public class RuntimeDBListener : iMono {
	static RuntimeDBListener __instance;
	public RuntimeDBListener() {
	}

	/// <summary>
	/// Creates the object only while no instance is held in the static field, so repeated Init
	/// calls do not add more listeners.
	/// </summary>
	public static void InitIfNotExists() {
		if(__instance == null) {
			GameObject go = new GameObject("[RuntimeDBListener]");
			__instance = go.AddComponent<RuntimeDBListener>();
		}
	}

	void Awake() {
		// The handler is registered by its method name on this game object. Renaming OnSyncDone
		// would break this registration without any compile error.
		EventManager.GetInstance().addEventListener(SyncEvent.SYNC_DONE, gameObject, "OnSyncDone");
		// Keeps the listener alive across scene loads, so sync results are still forwarded after a
		// scene change.
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Removes the SYNC_DONE registration that Awake added.
	/// </summary>
	void Destroy() {
		EventManager.GetInstance().removeEventListener(SyncEvent.SYNC_DONE, gameObject);
	}

	void OnSyncDone(SyncEvent e) {
		// Ignores events that are null or that have no non-null "result" argument. Only then is
		// the argument cast to SyncReturnData and handed to the runtime DB.
		if(e==null || !e.arguments.ContainsKey("result") || e.arguments["result"] == null) return;
		SyncReturnData syncReturnData = (SyncReturnData)e.arguments["result"];
		if (syncReturnData != null) {
			Game.runtimeData.db.OnSyncDone(syncReturnData);
		}
	}
}
