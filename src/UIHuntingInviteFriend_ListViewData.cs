/*
 * Row data for a friend who can be invited. The invited state is not stored; it is asked through
 * the getter delegate on every read, so a refresh reflects invites made after the row was built.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIHuntingInviteFriend_ListViewData : ListViewData
{
    public UIFriendData friendData { get; private set; }
    public GetInvitedFriendIDs getInvitedFriendIDs { get; private set; }
    public bool isInvited { get { return getInvitedFriendIDs().Contains(friendData.userID); } }
    /// <summary>
    /// Returns the user ids already invited, which isInvited checks for this friend's userID.
    /// </summary>
    public delegate List<int> GetInvitedFriendIDs();
    public Action<UIFriendData> onClicked_Invite { get; private set; }

    public UIHuntingInviteFriend_ListViewData(UIFriendData friendData, GetInvitedFriendIDs getInvitedFriendIDs, Action<UIFriendData> onClicked_Invite)
    {
        this.friendData = friendData;
        this.getInvitedFriendIDs = getInvitedFriendIDs;
        this.onClicked_Invite = onClicked_Invite;
    }

    public override float GetHeight()
    {
        return 130;
    }


}
