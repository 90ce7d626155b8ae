/*
 * Stores shop items as UIShopItemData keyed by shopItemID and records, without repeats, the shop
 * ids whose items were added, changed or removed.
 */
using System.Collections.Generic;
using System.Linq;

public class RuntimeShopItemTable : RuntimeDBTable<UIShopItemData> {

    public List<int> updatedShopIDs = new List<int>();

    public override int GetID(UIShopItemData data)
    {
        return data.shopItemID;
    }

    public void DataReplace(List<ShopItemData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<ShopItemData> datas)
    {
        if (datas == null) return;

        List<UIShopItemData> uiDatas = new List<UIShopItemData>();
        foreach (ShopItemData data in datas)
        {
            if (data == null) continue;

            uiDatas.Add(new UIShopItemData(data));

            // The Contains check keeps updatedShopIDs distinct; it scans the list, so its cost
            // grows with the list's length.
            if (!updatedShopIDs.Contains(data.shopID)) updatedShopIDs.Add(data.shopID);
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<ShopItemData> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (ShopItemData data in datas)
        {
            if (data == null) continue;

            // The shop id comes from the stored row, so this must run before the DataDelete below
            // removes that row; items not in the table add no shop id.
            if (dataDict.ContainsKey(data.shopItemID) &&
                !updatedShopIDs.Contains(dataDict[data.shopItemID].shopID)) 
                updatedShopIDs.Add(dataDict[data.shopItemID].shopID);

            dataIDs.Add(data.shopItemID);
        }
        DataDelete(dataIDs);
    }
}
