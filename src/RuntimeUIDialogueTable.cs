/*
 * Keeps UI dialogues as UIDialogData keyed by id, converting each UIDialogueJsonData on update and
 * deleting by its dialogueID. Null lists and entries are skipped, and unknown ids on delete are
 * ignored.
 */
using System.Collections.Generic;

public class RuntimeUIDialogueTable : RuntimeDBTable<UIDialogData> {

    public override int GetID(UIDialogData data)
    {
        return data.id;
    }

    public void DataReplace(List<UIDialogueJsonData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<UIDialogueJsonData> datas)
    {
        if (datas == null) return;

        List<UIDialogData> uiDatas = new List<UIDialogData>();
        foreach (UIDialogueJsonData data in datas)
        {
            if (data == null) continue;
            uiDatas.Add(new UIDialogData(data));
        }
        DataUpdate(uiDatas);
    }

    public void DataDelete(List<UIDialogueJsonData> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (UIDialogueJsonData data in datas)
        {
            if (data == null) continue;
            // Removes only rows whose converted id equals this raw dialogueID.
            dataIDs.Add(data.dialogueID);
        }
        DataDelete(dataIDs);
    }
}
