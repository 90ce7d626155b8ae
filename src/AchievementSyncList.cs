using System;

/// <summary>The sync changes of a table of AchievementPopupData rows.</summary>
[Serializable]
public class AchievementSyncList : SyncList<AchievementPopupData> { }
