// Database存放Coin的情報
public class RuntimeCoinTable : RuntimeDBTable<BaseData> {

    /// <summary>
    /// Coins are stored unconverted, keyed by baseID, one row per id.
    /// </summary>
    public override int GetID(BaseData data)
    {
        return data.baseID;
    }
}
