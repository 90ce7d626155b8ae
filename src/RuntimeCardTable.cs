/*
 * Caches the player's hero cards as UIHeroData keyed by cardID, converting each BagHeroes as it
 * arrives. Null lists and null entries are skipped, and entries sharing a cardID collapse to the
 * last one stored.
 */
using System.Collections.Generic;

// Database存放Card的情報
public class RuntimeCardTable : RuntimeDBTable<UIHeroData> {

    public override int GetID(UIHeroData data)
    {
        return data.cardID;
    }

    public void DataReplace(List<BagHeroes> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<BagHeroes> datas)
    {
        if (datas == null) return;

        List<UIHeroData> uiDatas = new List<UIHeroData>();
        foreach (BagHeroes data in datas)
        {
            if (data == null) continue;
            uiDatas.Add(new UIHeroData(data));
        }
        DataUpdate(uiDatas);
    }

    /// <summary>
    /// Removal uses the raw cardID, so a card that is not in the table is ignored.
    /// </summary>
    public void DataDelete(List<BagHeroes> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (BagHeroes data in datas)
        {
            if (data == null) continue;
            dataIDs.Add(data.cardID);
        }
        DataDelete(dataIDs);
    }
}
