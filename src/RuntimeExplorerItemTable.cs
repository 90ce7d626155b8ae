/// <summary>
/// Stores explorer item entries unconverted, keyed by explorerItemID.
/// </summary>
public class RuntimeExplorerItemTable : RuntimeDBTable<ChapterExplorerItemStaticInfo> {

    public override int GetID(ChapterExplorerItemStaticInfo data)
    {
        return data.explorerItemID;
    }
}
