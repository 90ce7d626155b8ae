/*
 * Serializable player settings kept as JSON in PlayerPrefs under ppKey: whether the opening
 * played, when announcements were last shown, and which classroom groups were read. Each date
 * setter and ReadLivClassroom writes the whole object through Save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UserSaveData : JsonBase
{
    public const string ppKey = "PP_USER_SAVE_DATA_KEY";

    public bool openingPlayed = false;

    [SerializeField]
    string announcementLastShowDateTimeString = string.Empty;
    [SerializeField]
    string webviewAnnouncementLastShowDateTimeString = string.Empty;

    public DateTime announcementLastShowDateTime
    {
        get
        {
            // An empty or unparsable string leaves the value at DateTime.MinValue.
            DateTime dateTime = DateTime.MinValue;
            DateTime.TryParse(announcementLastShowDateTimeString, out dateTime);
            return dateTime;
        }
        set
        {
            // ToLongDateString keeps only the date, so the time of day is lost and the getter
            // returns midnight of that day; both directions use the current culture.
            announcementLastShowDateTimeString = value.ToLongDateString();
            Save();
        }
    }

    public DateTime webviewAnnouncementLastShowDateTime
    {
        get
        {
            DateTime dateTime = DateTime.MinValue;
            DateTime.TryParse(webviewAnnouncementLastShowDateTimeString, out dateTime);
            return dateTime;
        }
        set
        {
            webviewAnnouncementLastShowDateTimeString = value.ToLongDateString();
            Save();
        }
    }

    [SerializeField]
    List<int> livRead = new List<int>();

    public bool IsReadLivClassroom(int livClassroomGroupID)
    {
        return livRead.Contains(livClassroomGroupID);
    }

    public void ReadLivClassroom(int livClassroomGroupID)
    {
        if (!livRead.Contains(livClassroomGroupID))
            livRead.Add(livClassroomGroupID);
        // Saves even when the id was already recorded.
        Save();
    }

    public void Save()
    {
        PlayerPrefs.SetString(ppKey, ToJson());
        PlayerPrefs.Save();
    }
}
