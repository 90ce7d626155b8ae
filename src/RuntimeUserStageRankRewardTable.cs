/// <summary>
/// Stores user stage rank reward sync rows unconverted, keyed by stageRankRewardID.
/// </summary>
public class RuntimeUserStageRankRewardTable : RuntimeDBTable<UserStageRankRewardSyncData> {

    public override int GetID(UserStageRankRewardSyncData data)
    {
        return data.stageRankRewardID;
    }
}
