using System;

/// <summary>The sync changes of a table of TitleData rows.</summary>
[Serializable]
public class TitleSyncList : SyncList<TitleData> { }
