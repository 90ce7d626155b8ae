/*
 * Keeps friend messages keyed by message id. Each raw MessageData becomes a UIFriendMessageData on
 * the way in, and stored messages are split by isSentFromMe into incoming and outgoing views.
 * Replace empties the table before upserting. Update and delete skip null lists and entries, and
 * delete ignores ids that are not stored.
 */
using System.Collections.Generic;

public class RumtimeFriendMessageTable : RuntimeDBTable<UIFriendMessageData> {

    public override int GetID(UIFriendMessageData data)
    {
        return data.messageID;
    }

    public void DataReplace(List<MessageData> datas)
    {
        CleanAll();
        DataUpdate(datas);
    }

    public void DataUpdate(List<MessageData> datas)
    {
        if (datas == null) return;

        List<UIFriendMessageData> uiDatas = new List<UIFriendMessageData>();
        foreach (MessageData data in datas)
        {
            if (data == null) continue;
            uiDatas.Add(new UIFriendMessageData(data));
        }
        DataUpdate(uiDatas);
    }

    /// <summary>
    /// Deletes by the raw messageID, which must equal the key GetID reads from the converted entry,
    /// or nothing is removed.
    /// </summary>
    public void DataDelete(List<MessageData> datas)
    {
        if (datas == null) return;

        List<int> dataIDs = new List<int>();
        foreach (MessageData data in datas)
        {
            if (data == null) continue;
            dataIDs.Add(data.messageID);
        }
        DataDelete(dataIDs);
    }


    public List<UIFriendMessageData> GetIncomingMessages()
    {
        return FindAll(x => x.isSentFromMe == false);
    }

    public List<UIFriendMessageData> GetOutgoingMessages()
    {
        return FindAll(x => x.isSentFromMe == true);
    }

    /// <summary>
    /// Builds a filtered list and then counts it, so each call scans every stored message.
    /// </summary>
    public int GetIncomingMessageCount()
    {
        return Count(x => x.isSentFromMe == false);
    }

    public int GetOutgoingMessageCount()
    {
        return Count(x => x.isSentFromMe == true);
    }
}
