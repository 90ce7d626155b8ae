/// <summary>
/// Every row gets key -1, so the table holds at most one row: the last one stored.
/// </summary>
public class RuntimeUserStageRankTable : RuntimeDBTable<UserStageRankSyncData> {

    public override int GetID(UserStageRankSyncData data)
    {
        return -1;
    }
}
