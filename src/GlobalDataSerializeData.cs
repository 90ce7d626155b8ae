using System;

/// <summary>The GlobalData fields saved with a stage, so that resuming it restores the same place.</summary>
[Serializable]
public class GlobalDataSerializeData
{
	public int mCurrentChapter;
	public int mCurrentHardChapter;
	public bool mCurrentIsHard;
	public int mCurrentTeamId;
	public int mCurrentStage;
	public int mCurrentWorld;
	public int mPartnerUserId;
	public int mPartnerTeamId;
	public int mReadingStoryChapter;
	public string mStageTitle = string.Empty;
}
