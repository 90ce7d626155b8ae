/// <summary>
/// Stores gifts unconverted, keyed by giftID, one row per id.
/// </summary>
public class RuntimeGiftTable : RuntimeDBTable<GiftData> {

    public override int GetID(GiftData data)
    {
        return data.giftID;
    }
}
