/// <summary>
/// Stores stage rank reward rows unconverted, keyed by stageRankRewardID.
/// </summary>
public class RuntimeStageRankRewardTable : RuntimeDBTable<StageRankRewardData> {

    public override int GetID(StageRankRewardData data)
    {
        return data.stageRankRewardID;
    }
}
