/*
 * Holds a whole parsed stage and converts it to and from GameDataData for saving a battle.
 * WriteData passes on the same lists rather than copies and flattens the camera dictionary into a
 * list. It also turns the obscured friend values into a plain int and bool, and makes every enemy
 * and prop store its param as JSON first. LoadData reverses this: it rebuilds the camera map by
 * stageCameraID and lets enemies and props rebuild their params. Both the constructor and LoadData
 * point stageInfo.objectives at this object's objectives list, so the two always show the same
 * objectives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The stage as StageDataLoader parsed it from the server: stage info, waves of enemies, props,
/// functional areas, the team (and the friend's hero), cameras, objectives, limits and rewards.
/// WriteData/LoadData turn it into GameDataData and back, so a battle can be saved and resumed.
/// </summary>
[Serializable]
public class GameData
{
	public StageInfo stageInfo;
	public List<WaveServerData> waves = new List<WaveServerData>();
	public List<PropsServerData> propsSpawnpoint = new List<PropsServerData>();
	public List<FunctionalAreaServerData> functionalAreaSpawnpoint = new List<FunctionalAreaServerData>();
	public List<BattleHeroServerData> heroesList = new List<BattleHeroServerData>();
	public Dictionary<int, StageCameraServerData> cameraList = new Dictionary<int, StageCameraServerData>();
	public List<StageObjectiveServerData> objectives = new List<StageObjectiveServerData>();
	public List<StageLimitServerData> stageLimits = new List<StageLimitServerData>();
	/// <summary>
	/// Kept as anti-cheat obscured values in memory and saved as plain values in GameDataData.
	/// </summary>
	public ObscuredInt friendUserID = 0;
	public ObscuredInt friendTeamID = 0;
	public ObscuredBool hasFriend = false;
	public List<StageGameRewardData> rewards = new List<StageGameRewardData>();

	public GameData()
	{
	}

	public GameData(StageInfo stageInfo, List<WaveServerData> waves, List<PropsServerData> props,
	                List<FunctionalAreaServerData> functionalAreas, List<BattleHeroServerData> heroes,
	                Dictionary<int, StageCameraServerData> cameras, List<StageObjectiveServerData> objectives,
	                List<StageLimitServerData> stageLimits, ObscuredInt friendUserID, ObscuredInt friendTeamID,
	                ObscuredBool hasFriend, List<StageGameRewardData> rewards = null)
	{
		this.stageInfo = stageInfo;
		this.waves = waves ?? new List<WaveServerData>();
		this.propsSpawnpoint = props ?? new List<PropsServerData>();
		this.functionalAreaSpawnpoint = functionalAreas ?? new List<FunctionalAreaServerData>();
		this.heroesList = heroes ?? new List<BattleHeroServerData>();
		this.cameraList = cameras ?? new Dictionary<int, StageCameraServerData>();
		this.objectives = objectives ?? new List<StageObjectiveServerData>();
		this.stageLimits = stageLimits ?? new List<StageLimitServerData>();
		this.friendUserID = friendUserID;
		this.friendTeamID = friendTeamID;
		this.hasFriend = hasFriend;
		this.rewards = rewards ?? new List<StageGameRewardData>();
		if (this.stageInfo != null) {
			this.stageInfo.objectives = this.objectives;
		}
	}

	/// <summary>
	/// Returns the camera set for the given id, or null when the stage has none with that id.
	/// </summary>
	public StageCameraServerData GetCamera(int stageCameraID)
	{
		StageCameraServerData data;
		// A null cameraList is treated as having no cameras instead of throwing.
		if (cameraList != null && cameraList.TryGetValue(stageCameraID, out data))
			return data;
		return null;
	}

	public GameDataData WriteData()
	{
		GameDataData data = new GameDataData();
		data.mStageInfo = stageInfo;
		// The lists are shared, not copied, so changes made to GameData after WriteData also show
		// in the returned data.
		data.mWaves = waves;
		data.mProps = propsSpawnpoint;
		data.mFunctionalAreas = functionalAreaSpawnpoint;
		data.mHeroes = heroesList;
		data.mCameras = new List<StageCameraServerData>(cameraList.Values);
		data.mObjectives = objectives;
		data.mStageLimits = stageLimits;
		data.mFriendUserID = (int)friendUserID;
		data.mFriendTeamID = (int)friendTeamID;
		data.mHasFriend = (bool)hasFriend;
		data.mRewards = rewards;
		// Enemy params must be copied into paramJson here, because the dictionary itself is not
		// serialized.
		for (int i = 0; i < waves.Count; i++) {
			foreach (EnermyServerData e in waves[i].enermyList) {
				e.WriteData();
			}
		}
		foreach (PropsServerData p in propsSpawnpoint) {
			p.WriteData();
		}
		return data;
	}

	public void LoadData(GameDataData data)
	{
		stageInfo = data.mStageInfo;
		// Null lists in the saved data become empty ones, so code after loading can iterate them
		// without checks.
		waves = data.mWaves ?? new List<WaveServerData>();
		propsSpawnpoint = data.mProps ?? new List<PropsServerData>();
		functionalAreaSpawnpoint = data.mFunctionalAreas ?? new List<FunctionalAreaServerData>();
		heroesList = data.mHeroes ?? new List<BattleHeroServerData>();
		cameraList = new Dictionary<int, StageCameraServerData>();
		if (data.mCameras != null) {
			foreach (StageCameraServerData c in data.mCameras) {
				// A later camera with the same stageCameraID overwrites an earlier one.
				cameraList[c.stageCameraID] = c;
			}
		}
		objectives = data.mObjectives ?? new List<StageObjectiveServerData>();
		stageLimits = data.mStageLimits ?? new List<StageLimitServerData>();
		friendUserID = data.mFriendUserID;
		friendTeamID = data.mFriendTeamID;
		hasFriend = data.mHasFriend;
		rewards = data.mRewards ?? new List<StageGameRewardData>();
		// Each enemy rebuilds its param from paramJson, which WriteData filled before the save.
		foreach (WaveServerData w in waves) {
			foreach (EnermyServerData e in w.enermyList) {
				e.LoadData();
			}
		}
		foreach (PropsServerData p in propsSpawnpoint) {
			p.LoadData();
		}
		if (stageInfo != null) {
			stageInfo.objectives = objectives;
			// A missing theParams is replaced with an empty StageParamServerData, so later reads
			// need no null check.
			if (stageInfo.theParams == null) {
				stageInfo.theParams = new StageParamServerData();
			}
		}
	}
}
