/*
 * Keeps worlds as UIWorldData keyed by worldId, converting WorldStaticInfo on update and logging
 * each raw worldID passed to DataDelete in removedWorldIDs.
 */
using System.Collections.Generic;


public class RuntimeWorldTable : RuntimeDBTable<UIWorldData> {

    /// <summary>
    /// Gets ids even when they are not in the table; nothing in this class clears it, and
    /// DataReplace does not reset it either.
    /// </summary>
    public List<int> removedWorldIDs = new List<int>();

    public override int GetID(UIWorldData data)
    {
        return data.worldId;
    }

    public void DataReplace(List<WorldStaticInfo> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<WorldStaticInfo> datas)
    {
        if (datas == null) return;

        List<UIWorldData> uiDatas = new List<UIWorldData>();
        foreach (WorldStaticInfo data in datas)
        {
            if (data == null) continue;
            // For a repeated worldID, only the last converted row is kept.
            uiDatas.Add(new UIWorldData(data));
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<WorldStaticInfo> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (WorldStaticInfo data in datas)
        {
            if (data == null) continue;
            dataIDs.Add(data.worldID);
            removedWorldIDs.Add(data.worldID);
        }
        DataDelete(dataIDs);
    }
}
