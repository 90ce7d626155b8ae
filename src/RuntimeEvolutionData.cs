/// <summary>
/// Stores card evolution sync entries unconverted, keyed by cardID.
/// </summary>
public class RuntimeEvolutionData : RuntimeDBTable<CardEvolutionSyncData> {

    public override int GetID(CardEvolutionSyncData data)
    {
        return data.cardID;
    }
}
