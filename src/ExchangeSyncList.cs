using System;

/// <summary>The sync changes of a table of ExchangeData rows.</summary>
[Serializable]
public class ExchangeSyncList : SyncList<ExchangeData> { }
