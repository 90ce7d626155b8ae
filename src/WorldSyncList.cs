using System;

/// <summary>The sync changes of a table of WorldStaticInfo rows.</summary>
[Serializable]
public class WorldSyncList : SyncList<WorldStaticInfo> { }
