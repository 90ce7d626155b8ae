/*
 * Holds chapters as UIChapterData keyed by chapterId. As a side effect it records, in two public
 * lists, the world ids of updated chapters and the ids of removed chapters.
 */
using System.Collections.Generic;

public class RuntimeChapterTable : RuntimeDBTable<UIChapterData> {

    /// <summary>
    /// Gets one id per converted chapter, duplicates included; nothing in this class clears it, and
    /// DataReplace adds to it rather than resetting it.
    /// </summary>
    public List<int> updatedWorldIDs   = new List<int>();
    /// <summary>
    /// Gets every raw chapterID passed to DataDelete, even ids that were never stored.
    /// </summary>
    public List<int> removedChapterIDs = new List<int>();

    public override int GetID(UIChapterData data)
    {
        return data.chapterId;
    }

    public void DataReplace(List<ChapterStaticInfo> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<ChapterStaticInfo> datas)
    {
        if (datas == null) return;

        List<UIChapterData> uiDatas = new List<UIChapterData>();
        foreach (ChapterStaticInfo data in datas)
        {
            if (data == null) continue;

            uiDatas.Add(new UIChapterData(data));
            updatedWorldIDs.Add(data.worldID);
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<ChapterStaticInfo> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (ChapterStaticInfo data in datas)
        {
            if (data == null) continue;

            dataIDs.Add(data.chapterID);
            removedChapterIDs.Add(data.chapterID);
        }
        DataDelete(dataIDs);
    }
}
