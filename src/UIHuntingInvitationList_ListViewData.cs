/*
 * List row data wrapping one friend invitation; every row reports a fixed height of 130.
 */
using UnityEngine;

public class UIHuntingInvitationList_ListViewData : ListViewData
{
    public UIHuntingFriendInvitationData invitationData { get; private set; }

    public UIHuntingInvitationList_ListViewData(UIHuntingFriendInvitationData invitationData)
    {
        this.invitationData = invitationData;
    }

    public override float GetHeight()
    {
        return 130;
    }


}
