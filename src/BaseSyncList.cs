using System;

/// <summary>The sync changes of a table of BaseData rows.</summary>
[Serializable]
public class BaseSyncList : SyncList<BaseData> { }
