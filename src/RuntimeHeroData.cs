/*
 * Caches heroes as UIHeroData keyed by bagID. Before conversion, each raw BagHeroes gets team and
 * evolution data from the DB singleton. Parse fills those fields in place on the caller's object
 * and skips the lookups once isExtraDataSetup is set.
 */
using System.Collections.Generic;

public class RuntimeHeroData : RuntimeDBTable<UIHeroData> {

    public override int GetID(UIHeroData data)
    {
        return data.bagID;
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
            uiDatas.Add(new UIHeroData(Parse(data)));
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<BagHeroes> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (BagHeroes data in datas)
        {
            if (data == null) continue;
            // Deletion uses the raw bagID, the same field GetID keys on.
            dataIDs.Add(data.bagID);
        }
        DataDelete(dataIDs);
    }

    /// <summary>
    /// A bagID of 0 or less returns null, and DataUpdate passes that null directly to the
    /// UIHeroData constructor.
    /// </summary>
    private BagHeroes Parse(BagHeroes rawData)
    {
        if (rawData.bagID > 0)
        {
            if (rawData.isExtraDataSetup)
            {
                // Parsed
                return rawData;
            }

            // Not yet parsed
            rawData.team     = DB.GetInstance().getTeamByBagId(rawData.bagID);
            rawData.haveEvo  = DB.GetInstance().hasEvolution(rawData.bagID);

            return rawData;
        }

        return null;
    }
}
