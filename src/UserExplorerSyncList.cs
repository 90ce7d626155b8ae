using System;

/// <summary>The sync changes of a table of ChapterExplorerStaticInfo rows.</summary>
[Serializable]
public class UserExplorerSyncList : SyncList<ChapterExplorerStaticInfo> { }
