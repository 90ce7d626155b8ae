using System;

/// <summary>The sync changes of a table of CardEvolutionSyncData rows.</summary>
[Serializable]
public class EvolutionSyncList : SyncList<CardEvolutionSyncData> { }
