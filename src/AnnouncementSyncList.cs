using System;

/// <summary>The sync changes of a table of AnnouncementData rows.</summary>
[Serializable]
public class AnnouncementSyncList : SyncList<AnnouncementData> { }
