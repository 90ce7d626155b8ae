using System;

/// <summary>The sync changes of a table of GachaCategory rows.</summary>
[Serializable]
public class GachaCategorySyncList : SyncList<GachaCategory> { }
