using System;

/// <summary>The sync changes of a table of IAPBonusDataContent rows.</summary>
[Serializable]
public class IapBonusSyncList : SyncList<IAPBonusDataContent> { }
