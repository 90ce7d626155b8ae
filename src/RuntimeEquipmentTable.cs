/*
 * Two tables over the same UIEquipmentData built from EquipBagSyncData: RuntimeEquipmentTable keys
 * rows by equipmentID and RuntimeEquipmentData keys them by bagID. Both convert raw entries with
 * null as the second constructor argument, skip null lists and entries, and delete by the matching
 * raw id.
 */
using System.Collections.Generic;

// Database存放Equipment的情報
public class RuntimeEquipmentTable : RuntimeDBTable<UIEquipmentData> {

    public override int GetID(UIEquipmentData data)
    {
        return data.equipmentID;
    }

    public void DataReplace(List<EquipBagSyncData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<EquipBagSyncData> datas)
    {
        if (datas == null) return;

        List<UIEquipmentData> uiDatas = new List<UIEquipmentData>();
        foreach (EquipBagSyncData data in datas)
        {
            if (data == null) continue;
            uiDatas.Add(new UIEquipmentData(data, null));
        }
        DataUpdate(uiDatas);
    }

    /// <summary>
    /// Deletes by the raw equipmentID, which must equal the key GetID reads from the converted row.
    /// </summary>
    public void DataDelete(List<EquipBagSyncData> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (EquipBagSyncData data in datas)
        {
            if (data == null) continue;
            dataIDs.Add(data.equipmentID);
        }
        DataDelete(dataIDs);
    }
}


/// <summary>
/// Holds the same rows as RuntimeEquipmentTable but keyed by bagID, so entries that share an
/// equipmentID stay separate here as long as their bag ids differ.
/// </summary>
public class RuntimeEquipmentData : RuntimeDBTable<UIEquipmentData> {

    public override int GetID(UIEquipmentData data)
    {
        return data.bagID;
    }

    public void DataReplace(List<EquipBagSyncData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<EquipBagSyncData> datas)
    {
        if (datas == null) return;

        List<UIEquipmentData> uiDatas = new List<UIEquipmentData>();
        foreach (EquipBagSyncData data in datas)
        {
            if (data == null) continue;
            uiDatas.Add(new UIEquipmentData(data, null));
        }
        DataUpdate(uiDatas);
    }

    /// <summary>
    /// The raw equipBagID used here must match the bagID that GetID reads after conversion.
    /// </summary>
    public void DataDelete(List<EquipBagSyncData> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (EquipBagSyncData data in datas)
        {
            if (data == null) continue;
            dataIDs.Add(data.equipBagID);
        }
        DataDelete(dataIDs);
    }
}
