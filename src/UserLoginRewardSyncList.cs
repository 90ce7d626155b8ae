using System;

/// <summary>The sync changes of a table of LoginRewardData rows.</summary>
[Serializable]
public class UserLoginRewardSyncList : SyncList<LoginRewardData> { }
