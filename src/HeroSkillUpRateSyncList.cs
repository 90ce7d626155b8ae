using System;

/// <summary>The sync changes of a table of HeroSkillUpRateSyncData rows.</summary>
[Serializable]
public class HeroSkillUpRateSyncList : SyncList<HeroSkillUpRateSyncData> { }
