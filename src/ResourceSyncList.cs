using System;

/// <summary>The sync changes of a table of ResourceContentData rows.</summary>
[Serializable]
public class ResourceSyncList : SyncList<ResourceContentData> { }
