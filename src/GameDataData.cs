using System;
using System.Collections.Generic;

/// <summary>
/// GameData in a form JsonUtility can write (lists and public fields only), together with the
/// GlobalData fields needed to resume the same chapter, stage and team.
/// </summary>
[Serializable]
public class GameDataData
{
	public StageInfo mStageInfo;
	public List<WaveServerData> mWaves;
	public List<PropsServerData> mProps;
	public List<FunctionalAreaServerData> mFunctionalAreas;
	public List<BattleHeroServerData> mHeroes;
	public List<StageCameraServerData> mCameras;
	public List<StageObjectiveServerData> mObjectives;
	public List<StageLimitServerData> mStageLimits;
	public int mFriendUserID;
	public int mFriendTeamID;
	public bool mHasFriend;
	public List<StageGameRewardData> mRewards;
	public GlobalDataSerializeData mGlobalData;
}
