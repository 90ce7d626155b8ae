using System;

/// <summary>The sync changes of a table of MissionHelpData rows.</summary>
[Serializable]
public class MissionHelpSyncList : SyncList<MissionHelpData> { }
