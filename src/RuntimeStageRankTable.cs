/// <summary>
/// Stores stage rank rows unconverted, keyed by stageRankID.
/// </summary>
public class RuntimeStageRankTable : RuntimeDBTable<StageRankData> {

    public override int GetID(StageRankData data)
    {
        return data.stageRankID;
    }
}
