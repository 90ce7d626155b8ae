using System;

/// <summary>The sync changes of a table of IAPDataContent rows.</summary>
[Serializable]
public class IapSyncList : SyncList<IAPDataContent> { }
