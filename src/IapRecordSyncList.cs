using System;

/// <summary>The sync changes of a table of IapRecordData rows.</summary>
[Serializable]
public class IapRecordSyncList : SyncList<IapRecordData> { }
