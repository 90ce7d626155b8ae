using System;
using System.Collections.Generic;

/// <summary>An item an explorer can bring back.</summary>
[Serializable]
public class ChapterExplorerItemStaticInfo
{
	public int explorerItemID;
	public int chapterID;
	public Stage.RewardType type;
	public int value;
	public int level;
	public float rate;
}
