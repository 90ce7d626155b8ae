/*
 * Holds stage missions as UIStageMissionData keyed by missionID, converting StageMissionSyncData
 * on the way in, and offers a per-stage filter.
 */
using System.Collections.Generic;

public class RuntimeStageMissionTable : RuntimeDBTable<UIStageMissionData> {

    public override int GetID(UIStageMissionData data)
    {
        return data.missionID;
    }

    public void DataReplace(List<StageMissionSyncData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<StageMissionSyncData> datas)
    {
        if (datas == null) return;

        List<UIStageMissionData> uiDatas = new List<UIStageMissionData>();
        foreach (StageMissionSyncData data in datas)
        {
            if (data == null) continue;
            uiDatas.Add(new UIStageMissionData(data));
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<StageMissionSyncData> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (StageMissionSyncData data in datas)
        {
            if (data == null) continue;
            // Deletes by the raw stageMissionID, which must equal the missionID GetID reads from
            // converted rows, or nothing is removed.
            dataIDs.Add(data.stageMissionID);
        }
        DataDelete(dataIDs);
    }

    /// <summary>
    /// Scans every stored mission; an unknown stageID yields an empty list, not null.
    /// </summary>
    public List<UIStageMissionData> FindAllByStageID(int stageID)
    {
        return FindAll(x => x.stageID == stageID);
    }
}
