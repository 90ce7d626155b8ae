using System;

/// <summary>The sync changes of a table of HeroExpSyncData rows.</summary>
[Serializable]
public class HeroExpSyncList : SyncList<HeroExpSyncData> { }
