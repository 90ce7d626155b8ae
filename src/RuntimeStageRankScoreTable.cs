/// <summary>
/// Stores stage rank score rows unconverted, keyed by stageRankScoreID.
/// </summary>
public class RuntimeStageRankScoreTable : RuntimeDBTable<StageRankScoreData> {

    public override int GetID(StageRankScoreData data)
    {
        return data.stageRankScoreID;
    }
}
