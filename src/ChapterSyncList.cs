using System;

/// <summary>The sync changes of a table of ChapterStaticInfo rows.</summary>
[Serializable]
public class ChapterSyncList : SyncList<ChapterStaticInfo> { }
