using System;

/// <summary>The sync changes of a table of TutorialGroupData rows.</summary>
[Serializable]
public class TutorialGroupSyncList : SyncList<TutorialGroupData> { }
