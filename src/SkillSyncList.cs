using System;

/// <summary>The sync changes of a table of SkillSyncData rows.</summary>
[Serializable]
public class SkillSyncList : SyncList<SkillSyncData> { }
