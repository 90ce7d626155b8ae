using System;

/// <summary>The sync changes of a table of TutorialData rows.</summary>
[Serializable]
public class TutorialSyncList : SyncList<TutorialData> { }
