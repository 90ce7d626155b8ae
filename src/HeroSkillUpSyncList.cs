using System;

/// <summary>The sync changes of a table of HeroSkillUpSyncData rows.</summary>
[Serializable]
public class HeroSkillUpSyncList : SyncList<HeroSkillUpSyncData> { }
