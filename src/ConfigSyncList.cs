using System;

/// <summary>The sync changes of a table of ConfigSyncData rows.</summary>
[Serializable]
public class ConfigSyncList : SyncList<ConfigSyncData> { }
