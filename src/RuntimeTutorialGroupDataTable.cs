/// <summary>
/// Stores tutorial groups unconverted, keyed by gid, one row per group.
/// </summary>
public class RuntimeTutorialGroupDataTable : RuntimeDBTable<TutorialGroupData> {

    public override int GetID(TutorialGroupData data)
    {
        return data.gid;
    }
}
