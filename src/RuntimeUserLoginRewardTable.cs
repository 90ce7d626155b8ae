/// <summary>
/// Keyed by day, so a later row for the same day replaces the earlier one.
/// </summary>
public class RuntimeUserLoginRewardTable : RuntimeDBTable<LoginRewardData> {

    public override int GetID(LoginRewardData data)
    {
        return data.day;
    }
}
