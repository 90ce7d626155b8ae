/*
 * Holds stages as UIStageData keyed by stageId and tracks three public id lists: chapters touched
 * by updates, stages removed, and stages brought in through DataInsert. DataInsert is DataUpdate
 * plus recording the new ids, and GetNewStages looks those ids up in the current table. Nothing in
 * this class clears the lists.
 */
using System.Collections.Generic;

public class RuntimeStageTable : RuntimeDBTable<UIStageData> {

    public List<int> updatedChapterIDs = new List<int>();
    public List<int> removedStageIDs   = new List<int>();
    public List<int> newStageIDs       = new List<int>();

    public override int GetID(UIStageData data)
    {
        return data.stageId;
    }

    public void DataReplace(List<StageStaticInfo> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataInsert(List<StageStaticInfo> datas)
    {
        if (datas == null) return;

        // Null entries are skipped here, as in DataUpdate.
        foreach (var data in datas)
            if (data != null) newStageIDs.Add(data.stageID);
        
        DataUpdate(datas);
    }

    public void DataUpdate(List<StageStaticInfo> datas)
    {
        if (datas == null) return;

        List<UIStageData> uiDatas = new List<UIStageData>();
        foreach (StageStaticInfo data in datas)
        {
            if (data == null) continue;

            uiDatas.Add(new UIStageData(data));
            // Adds one chapter id per stage, so a chapter with three updated stages is appended
            // three times.
            updatedChapterIDs.Add(data.chapterID);
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<StageStaticInfo> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (StageStaticInfo data in datas)
        {
            if (data == null) continue;

            dataIDs.Add(data.stageID);
            removedStageIDs.Add(data.stageID);
        }
        DataDelete(dataIDs);
    }

    /// <summary>
    /// Goes through FindAllByKey, so a repeated new id appears once and ids deleted since then drop
    /// out.
    /// </summary>
    public List<UIStageData> GetNewStages()
    {
        return FindAllByKey(newStageIDs);
    }
}
