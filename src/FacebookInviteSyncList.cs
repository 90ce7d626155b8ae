using System;

/// <summary>The sync changes of a table of FacebookInviteData rows.</summary>
[Serializable]
public class FacebookInviteSyncList : SyncList<FacebookInviteData> { }
