/*
 * Keeps shops as UIShopData keyed by shopID, converting raw ShopData on update and deleting by the
 * raw shopID; null lists and entries are skipped.
 */
using System.Collections.Generic;

public class RuntimeShopTable : RuntimeDBTable<UIShopData> {

    public override int GetID(UIShopData data)
    {
        return data.shopID;
    }

    public void DataReplace(List<ShopData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<ShopData> datas)
    {
        if (datas == null) return;

        List<UIShopData> uiDatas = new List<UIShopData>();
        foreach (ShopData data in datas)
        {
            if (data == null) continue;
            uiDatas.Add(new UIShopData(data));
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<ShopData> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (ShopData data in datas)
        {
            if (data == null) continue;
            dataIDs.Add(data.shopID);
        }
        DataDelete(dataIDs);
    }

    /// <summary>
    /// Returns the first shop of that type in dataList order, or null when none matches. If several
    /// shops share a type, which one comes first depends on dictionary enumeration.
    /// </summary>
    public UIShopData FindShopByType(ShopData.ShopType shopType)
    {
        return Find(x => x.shopType == shopType);
    }
}
