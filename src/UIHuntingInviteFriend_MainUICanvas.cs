/*
 * Invite screen that builds the friend list from the server once in Setup. Each Refresh sorts that
 * list by the saved friend settings and rebuilds rows whose invited state is read from the hunting
 * runtime. Inviting a friend calls the server, records the user id in the runtime and refreshes,
 * so that row switches to already invited. The title bar button opens the sort popup and refreshes
 * after it closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIHuntingInviteFriend_MainUICanvas : HuntingUICanvas
{
    public GameObject listViewObjectPrefab;
    public RectTransform listViewParent_RT;

    private ListView<UIHuntingInviteFriend_ListViewData, UIHuntingInviteFriend_ListViewObject> listView;

    private List<UIFriendData> friendDatas = new List<UIFriendData>();

    public override void OnClickBack()
    {
        Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_LOBBY, true);
    }

    public override void Setup()
    {
        var setting = new ListViewSetting(listViewObjectPrefab, listViewParent_RT);
        setting.haveMask = false;
        setting.objectsPadding = 5;
        setting.scrollBarMargin = -15;
        setting.SetOverflow(100, 50);

        listView = new ListView<UIHuntingInviteFriend_ListViewData, UIHuntingInviteFriend_ListViewObject>(listViewParent_RT, setting);

        var rawFriendDatas = ServerConnection.GetInstance().GetFriendList();
        friendDatas = new List<UIFriendData>();

        foreach (var rawFriendData in rawFriendDatas)
        {
            var friendData = new UIFriendData(rawFriendData);
            friendDatas.Add(friendData);
        }

        Refresh();
        base.Setup();
    }

    void OnDestroy()
    {

    }


    public void Refresh()
    {
        var sortedFriendDatas = SortAndFilter.GetSortedFriends(friendDatas);

        var friendListViewDatas = new List<UIHuntingInviteFriend_ListViewData>();

        foreach (var friendData in sortedFriendDatas)
        {
            // A delegate is used instead of a list snapshot, so rows read the runtime's current
            // invited ids.
            friendListViewDatas.Add(new UIHuntingInviteFriend_ListViewData(friendData, () => { return huntingRuntime.GetInvitedFriendIDs(); }, OnClicked_Invite));
        }

        // A saved filter of 0 gives the plain empty-list text, and any other value gives the
        // filtered one.
        listView.listViewSetting.emptyText = Translate.T(SortAndFilter.GetSavedFiltering(SortAndFilter.Type.FRIEND) == 0 ? "LIST_EMPTY_FRIENDLIST" : "LIST_EMPTY_FRIENDLIST_WITH_FILTER");
        listView.Refresh(friendListViewDatas.ToArray(), true);
    }

    void OnClicked_Invite(UIFriendData friendData)
    {
        // The friend's id is recorded only after the server confirms the invite.
        new HuntingAPI.InviteFriend(friendData, roomuser =>
        {
            huntingRuntime.InvitedFriend(roomuser.userID);
            Refresh();
        });
    }

    public override MainUITitleBar.Setting SetupTitleBar()
    {
        var titleSetting = new MainUITitleBar.Setting("HUNTING_INVITE_TITLE");

        var savedOrder = SortAndFilter.GetSavedOrdering(SortAndFilter.Type.FRIEND);
        // When the sorting popup finishes, the title button shows the chosen order and the list is
        // rebuilt.
        titleSetting.SetActionButton(SortAndFilter.GetOrderingText(savedOrder), () => { ShowSortingPopUp(new MainUISortingPopup.Setting(SortAndFilter.Type.FRIEND, (haveUpdate, order, filter) => { titleBar.SetActionButtonText(SortAndFilter.GetOrderingText(order)); Refresh(); })); });

        return titleSetting;
    }

    public override bool ShouldDismiss(MainUIController.MainUIPage nextCanvasId, params object[] parameters)
    {
        // Any target other than the lobby returns false, so only the lobby, where OnClickBack
        // leads, can replace this screen. The base call still records the next page id.
        if (nextCanvasId != MainUIController.MainUIPage.HUNTING_LOBBY)
        {
            return false;
        }

        return base.ShouldDismiss(nextCanvasId, parameters);
    }
}
