/*
 * Home screen of a hunting stage. Setup spawns the banner, fetches lobby info, downloads the
 * banner texture and then builds the layout: status labels, a looping carousel of the player's
 * teams, and finally base.Setup to attach the room listeners. The selected team id is kept in the
 * shared hunting runtime and used by the create, random-join and fast-battle actions. Each action
 * stores the returned room info in the runtime before opening the lobby page or starting the
 * battle.
 */
using UnityEngine;
using SmartCity.Socket.Data;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class UIHuntingHome_MainUICanvas : HuntingUICanvas
{
    [Header("Prefabs")]
    public GameObject bannerPrefab;

    [Header("Refs")]
    private UIHuntingBanner banner;
    public RectTransform bannerContainerRT;
    public Text createStatus_Label;
    public Text requestStatus_Label;
    public Text joinStatus_Label;
    public GameObject createRoomPopUp_GO;

    [Header("SnapView Prefabs")]
    public GameObject snapViewObjectPrefab;

    [Header("SnapView Refs")]
    public RectTransform snapViewParent_RT;

    private SnapView<UIHuntingHome_MyTeam_SnapViewData, UIHuntingHome_MyTeam_SnapViewObject> snapView;
    public GameObject leftButton_GO;
    public GameObject rightButton_GO;

    /// <summary>
    /// Holds only teams with a leader hero. A card's position in this list can differ from its
    /// serverIndex, which is the team's position in the raw server list.
    /// </summary>
    private List<UIHuntingHome_MyTeam_SnapViewData> teamSnapViewDatas = new List<UIHuntingHome_MyTeam_SnapViewData>();

    public override MainUITitleBar.Setting SetupTitleBar()
    {
        return new MainUITitleBar.Setting("HUNTING_HOME_TITLE");
    }

    public override void OnClickBack()
    {
        Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_CHAPTER_SELECTION, true);
    }

    public override void Setup()
    {
        banner = iMono.InstantiateAt<UIHuntingBanner>(bannerPrefab, bannerContainerRT);

        // Lobby info is stored in the runtime before the layout is built, because
        // OnRoomCountUpdate and the create and invite buttons read its districtInfo.
        new HuntingAPI.GetLobby(currentHuntingData.stageData, lobbyInfo =>
        {
            huntingRuntime.currentLobbyInfo = lobbyInfo;

            AddDownloadTextureRawBundle(currentHuntingData.bannerSpriteName);
            DownloadAssets(
                () =>
                {
                    // RefreshLayout calls base.Setup, which adds the hunting listeners.
                    RefreshLayout();
                });
        });
    }

    void RefreshLayout()
    {
        banner.Setup(currentHuntingData);
        // Called directly so the three status labels are filled from the freshly stored lobby
        // info.
        OnRoomCountUpdate();
        SetupMyTeams();
        base.Setup();
    }

    void SetupMyTeams()
    {
        var setting = new SnapViewSetting(SnapViewSetting.Mode.HORIZONTAL, snapViewObjectPrefab, snapViewParent_RT);
        setting.haveMask = false;
        setting.canLoop = true;
        // Fires when the carousel settles, which saves the shown team and makes it the current
        // team.
        setting.SetOnStandBy(() =>
        {
            OnSnapViewChange(snapView.currentIndex);
        });

        snapView = new SnapView<UIHuntingHome_MyTeam_SnapViewData, UIHuntingHome_MyTeam_SnapViewObject>(setting);

        var rawTeams = ServerConnection.GetInstance().GetTeamList();
        teamSnapViewDatas = new List<UIHuntingHome_MyTeam_SnapViewData>();

        // Counts raw teams whose first hero exists; each card receives this number as totalTeams
        // and draws that many page dots.
        int validTeams = rawTeams.FindAll(x => x.heroes != null && x.heroes.Count > 0 && x.heroes[0] != null).Count;

        for (int i = 0; i < rawTeams.Count; i++)
        {
            var teamData = new UITeamData(rawTeams[i]);

            if (teamData.haveLeaderHero)
            {
                teamSnapViewDatas.Add(new UIHuntingHome_MyTeam_SnapViewData(i, validTeams, currentHuntingData.stageData, teamData));
            }
        }

        // The saved team number is clamped into the raw list's range. Example: lastTeam 7 with 5
        // raw teams becomes 4.
        int defaultIndex = Mathf.Clamp((int)GlobalData.GetInstance().gameSetting.lastTeam, 0, rawTeams.Count - 1);

        // FindIndex gives -1 when the saved team has no card, and the clamp turns that into 0.
        // Example: cards for raw teams 0 and 2 with saved team 1 give -1, which becomes 0, so team
        // 0 is shown.
        int indexForSnapView = teamSnapViewDatas.FindIndex(x => x.serverIndex == defaultIndex);
        indexForSnapView = Mathf.Clamp(indexForSnapView, 0, teamSnapViewDatas.Count - 1);

        snapView.Setup(teamSnapViewDatas.ToArray(), indexForSnapView);

        // The arrows are hidden when there is only one card to scroll through.
        leftButton_GO.SetActive(teamSnapViewDatas.Count > 1);
        rightButton_GO.SetActive(teamSnapViewDatas.Count > 1);

        // Sets the current team right away, so the actions work before the first standby callback.
        huntingRuntime.currentTeamID = teamSnapViewDatas[indexForSnapView].teamData.teamID;
    }

    /// <summary>
    /// Saves the raw serverIndex, not the carousel position, both in the settings and under the
    /// "lastTeamNo" key, so the same team is preselected next time.
    /// </summary>
    void OnSnapViewChange(int index)
    {
        GlobalData.GetInstance().gameSetting.lastTeam = teamSnapViewDatas[index].serverIndex;
        GlobalData.GetInstance().Save("lastTeamNo", teamSnapViewDatas[index].serverIndex.ToString());

        huntingRuntime.currentTeamID = teamSnapViewDatas[snapView.currentIndex].teamData.teamID;
    }

    public void OnClicked_TeamPrev()
    {
        if (snapView != null)
        {

            snapView.Prev();
        }
    }

    public void OnClicked_TeamNext()
    {
        if (snapView != null)
        {
            snapView.Next();
        }
    }

    public void OnClicked_CreateRoom()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");

        // The checks run in order: a free create while remainTimes is above 0; otherwise the
        // stage's ticket currency, if it has one and the user holds it; otherwise a message.
        if (huntingRuntime.currentLobbyInfo.districtInfo.remainTimes > 0)
        {
            ShowCreateRoomPopup();
        }
        else
        {
            if (currentHuntingData.stageData.ticketCurrency.type != CurrencyType.NONE)
            {
                if (currentHuntingData.stageData.ticketCurrency.isUserHolding)
                {
                    ShowCreateRoomPopup();
                }
                else
                {
                    // A currency data with amount 1 is built only to get its insufficient-currency
                    // message.
                    var pseudoDataForMessage = new UICurrencyData(currentHuntingData.stageData.ticketCurrency.type, 1);
                    MainUIPopUpController.ShowSimple(pseudoDataForMessage.insufficientMessage, null);
                }
            }
            else
            {
                MainUIPopUpController.ShowSimple(Translate.T("STAGE_TIMELIMIT_EXCCED"), null);
            }
        }
    }

    void ShowCreateRoomPopup()
    {
        UIHuntingHome_Create_Popup popup = iMono.InstantiateAt<UIHuntingHome_Create_Popup>(createRoomPopUp_GO, Game.mainUIController.mainContentStagingLayer_RT, false);
        popup.SetupAndShow((bool isAbleAnonymous, bool isAbleBattleJoin) =>
        {
            // The room is created only after the popup closes, using the user's two flags and the
            // currently selected team.
            new HuntingAPI.CreateRoom(false, isAbleAnonymous, isAbleBattleJoin, huntingRuntime.currentTeamID, (roomInfo) =>
            {
                huntingRuntime.SetupRoomInfo(roomInfo);
                LaunchLobby();
            });
        });
    }

    public void OnClicked_RandomJoin()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");

        new HuntingAPI.JoinRoom(huntingRuntime.currentTeamID, string.Empty, roomInfo =>
        {
            // A response without a room id is ignored, which leaves the player on this screen.
            if (roomInfo != null && roomInfo.room != null && !string.IsNullOrEmpty(roomInfo.room.roomID))
            {
                huntingRuntime.SetupRoomInfo(roomInfo);

                // If the joined room has already started, the player goes straight into the battle
                // instead of the lobby.
                if (huntingRuntime.currentRoomInfo.isStarted)
                {
                    StartBattle();
                }
                else
                {
                    LaunchLobby();
                }
            }
        });
    }

    public void OnClicked_FastBattle()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/stage_start");

        // Fast battle passes true for all three flags and skips the options popup; it goes
        // straight to battle once the room is created.
        new HuntingAPI.CreateRoom(true, true, true, huntingRuntime.currentTeamID, roomInfo =>
        {
            huntingRuntime.SetupRoomInfo(roomInfo);
            StartBattle();
        });
    }

    public void OnClicked_GetInvitation()
    {
        // With no pending invites the click is ignored silently, without playing the sound.
        if (huntingRuntime.currentLobbyInfo.districtInfo.inviteCount <= 0)
        {
            return;
        }

        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");

        new HuntingAPI.GetInvitation(invitations =>
        {
            // The fetched invitations go to the request page as its first page parameter.
            Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_REQUEST, true, invitations);
        });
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

    protected override void OnRoomCountUpdate()
    {
        // Negative counts are shown as 0 through Mathf.Max. Example: a remainTimes of -1 is
        // displayed as 0.
        createStatus_Label.text = Translate.T(string.Format("HUNTING_MENU_CREATE_STATUS"), Mathf.Max(huntingRuntime.currentLobbyInfo.districtInfo.remainTimes, 0));
        requestStatus_Label.text = Translate.T(string.Format("HUNTING_MENU_REQUEST_STATUS"), Mathf.Max(huntingRuntime.currentLobbyInfo.districtInfo.inviteCount, 0));
        joinStatus_Label.text = Translate.T(string.Format("HUNTING_MENU_JOIN_STATUS"), Mathf.Max(huntingRuntime.currentLobbyInfo.districtInfo.roomCount, 0));

        base.OnRoomCountUpdate();
    }
}
