/*
 * Keeps rewards as UIRewardData keyed by rewardID, converting each RewardSyncData on update.
 * Replace empties the table first. Null lists and entries are skipped, and delete removes by the
 * raw rewardID, ignoring ids that are not stored.
 */
using System.Collections.Generic;


public class RuntimeRewardTable : RuntimeDBTable<UIRewardData> {

    public override int GetID(UIRewardData data)
    {
        return data.rewardID;
    }

    public void DataReplace(List<RewardSyncData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<RewardSyncData> datas)
    {
        if (datas == null) return;

        List<UIRewardData> uiDatas = new List<UIRewardData>();
        foreach (RewardSyncData data in datas)
        {
            if (data == null) continue;
            // A later entry with the same rewardID replaces an earlier one once the base upsert
            // runs.
            uiDatas.Add(new UIRewardData(data));
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<RewardSyncData> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (RewardSyncData data in datas)
        {
            if (data == null) continue;
            dataIDs.Add(data.rewardID);
        }
        DataDelete(dataIDs);
    }
}
