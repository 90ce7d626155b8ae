/// <summary>
/// Stores third-party purchase packages unconverted, keyed by packageID.
/// </summary>
public class RuntimeUIIAPThirdPartyTable : RuntimeDBTable<UIIAPThirdPartyData> {

    public override int GetID(UIIAPThirdPartyData data)
    {
        return data.packageID;
    }
}
