/// <summary>
/// Stores fuse entries unconverted, keyed by fuseID, one row per id.
/// </summary>
public class RuntimeEquipmentFuseTable : RuntimeDBTable<UIEquipmentFuseData> {

    public override int GetID(UIEquipmentFuseData data)
    {
        return data.fuseID;
    }
}
