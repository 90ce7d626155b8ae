/*
 * Lists the invitations handed over as page parameter 0. When one is picked, it joins that
 * invitation's room with the team selected in the shared hunting runtime. It then starts the
 * battle if the room has already begun, or opens the lobby otherwise. Back returns to the hunting
 * home.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIHuntingInvitationList_MainUICanvas : HuntingUICanvas
{
    public GameObject listViewObjectPrefab;
    public RectTransform listViewParent_RT;

    private ListView<UIHuntingInvitationList_ListViewData, UIHuntingInvitationList_ListViewObject> listView;

    private List<UIHuntingFriendInvitationData> invitationDatas = new List<UIHuntingFriendInvitationData>();

    public override void OnClickBack()
    {
        Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_HOME, true);
    }

    public override void Setup()
    {
        // Parameter 0 must be a List of UIHuntingFriendInvitationData, as passed by the home
        // screen.
        invitationDatas = this.GetParameter<List<UIHuntingFriendInvitationData>>(0);

        var setting = new ListViewSetting(listViewObjectPrefab, listViewParent_RT);
        setting.haveMask = false;
        setting.objectsPadding = 5;
        setting.scrollBarMargin = -15;
        setting.SetOverflow(100, 50);
        // Translation key shown when there are no invitations.
        setting.emptyText = "HUNTING_REQUEST_EMPTY";

        listView = new ListView<UIHuntingInvitationList_ListViewData, UIHuntingInvitationList_ListViewObject>(listViewParent_RT, setting);

        Refresh();

        base.Setup();
    }

    public void Refresh()
    {
        var invitationListViewDatas = new List<UIHuntingInvitationList_ListViewData>();

        foreach (var invitationData in invitationDatas)
        {
            invitationListViewDatas.Add(new UIHuntingInvitationList_ListViewData(invitationData));
        }

        // OnInvitataionSelect is registered as the row selection callback.
        listView.Refresh(invitationListViewDatas.ToArray(), OnInvitataionSelect, true);
    }

    void OnInvitataionSelect(UIHuntingInvitationList_ListViewData invitationData, UIHuntingInvitationList_ListViewObject o)
    {
        new HuntingAPI.JoinRoom(huntingRuntime.currentTeamID, invitationData.invitationData.invitationRoomID, roomInfo =>
        {
            // Room info is stored before branching, because isStarted is read back from the
            // runtime.
            huntingRuntime.SetupRoomInfo(roomInfo);

            if (huntingRuntime.currentRoomInfo.isStarted)
            {
                StartBattle();
            }
            else
            {
                LaunchLobby();
            }
        });
    }

    public override MainUITitleBar.Setting SetupTitleBar()
    {
        var titleSetting = new MainUITitleBar.Setting("HUNTING_REQUEST_TITLE");
        return titleSetting;
    }

    void StartBattle()
    {
        var huntingController = UIHuntingController.GetInstance();
        huntingController.StartBattle();
    }

    void LaunchLobby()
    {
        Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_LOBBY, true);
    }
}
