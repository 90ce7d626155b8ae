using System;

/// <summary>The sync changes of a table of int rows.</summary>
[Serializable]
public class UserCardHistorySyncList : SyncList<int> { }
