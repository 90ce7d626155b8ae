using System;

/// <summary>
/// A row of the card table as the server syncs it: a hero card at a level, not owned (bagID 0).
/// It has the fields of a bag hero.
/// </summary>
[Serializable]
public class CardSyncData : BagHeroes
{
}
