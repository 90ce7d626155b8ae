using System;

/// <summary>The sync changes of a table of UserAccountData rows.</summary>
[Serializable]
public class UserAccountSyncList : SyncList<UserAccountData> { }
