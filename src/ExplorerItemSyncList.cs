using System;

/// <summary>The sync changes of a table of ChapterExplorerItemStaticInfo rows.</summary>
[Serializable]
public class ExplorerItemSyncList : SyncList<ChapterExplorerItemStaticInfo> { }
