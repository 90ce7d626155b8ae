/*
 * Keeps chapter explorers as UIExplorerData keyed by chapter id. After each raw update or delete
 * it recomputes nearestExplorer, the exploring entry with the earliest endDate. Only the
 * ChapterExplorerStaticInfo overloads refresh it; the inherited overloads taking UIExplorerData or
 * ids leave it unchanged.
 */
using System.Collections.Generic;

public class RuntimeExplorerTable : RuntimeDBTable<UIExplorerData> {

    public UIExplorerData nearestExplorer = null;

    public override int GetID(UIExplorerData data)
    {
        return data.chapterId;
    }

    public void DataReplace(List<ChapterExplorerStaticInfo> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<ChapterExplorerStaticInfo> datas)
    {
        // A null list returns before the recompute, so nearestExplorer keeps its previous value.
        if (datas == null) return;

        List<UIExplorerData> uiDatas = new List<UIExplorerData>();
        foreach (ChapterExplorerStaticInfo data in datas)
        {
            if (data == null) continue;
            uiDatas.Add(new UIExplorerData(data));
        }
        DataUpdate(uiDatas);
        CheckNearnestExplorer();
    }


    public void DataDelete(List<ChapterExplorerStaticInfo> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (ChapterExplorerStaticInfo data in datas)
        {
            if (data == null) continue;
            dataIDs.Add(data.chapterID);
        }
        DataDelete(dataIDs);
        CheckNearnestExplorer();
    }

    /// <summary>
    /// Scans dataList once. With exploring entries ending at 10:00 and 09:30, the 09:30 entry wins;
    /// on a tie the entry met first is kept; the result is null when nothing is exploring.
    /// </summary>
    private void CheckNearnestExplorer()
    {
        nearestExplorer = null;
        foreach (UIExplorerData uiData in dataList)
        {
            if (uiData.isExplorering)
            {
                if (nearestExplorer == null)
                {
                    // First one that is exploring
                    nearestExplorer = uiData;
                }
                else if (uiData.endDate < nearestExplorer.endDate)
                {
                    // End earlier than the current nearnest
                    nearestExplorer = uiData;
                }
            }
        }
    }
}
