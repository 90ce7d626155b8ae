/*
 * Stores announcements as given, keyed by announcementID, and filters dataList for entries with a
 * non-empty banner or a non-empty banner2; an entry that has both appears in both results.
 */
using System.Collections.Generic;

public class RuntimeAnnouncementTable : RuntimeDBTable<AnnouncementData> {

    public List<AnnouncementData> GetAvailableAnnouncement()
    {
        return dataList.FindAll(x => 
            !string.IsNullOrEmpty(x.banner));
    }

    public List<AnnouncementData> GetAvailableBanner()
    {
        return dataList.FindAll(x =>
            !string.IsNullOrEmpty(x.banner2));
    }

    public override int GetID(AnnouncementData data)
    {
        return data.announcementID;
    }
}
