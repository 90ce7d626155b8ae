using System;

/// <summary>The sync changes of a table of StageMonsterDisplayData rows.</summary>
[Serializable]
public class StageMonsterDisplaySyncList : SyncList<StageMonsterDisplayData> { }
