using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartCity.Socket.Data;

/// <summary>
/// The room's lobby: the boss banner and the room's members with their ready state. Members get
/// ready; the leader starts the battle once every other member is ready. Anyone may invite
/// friends. Back leaves the room. When the room closes or the player is kicked, the hunting home
/// page comes back.
/// </summary>
public class UIHuntingLobby_MainUICanvas : HuntingUICanvas
{
	public GameObject bannerPrefab;
	public RectTransform bannerContainer_RT;
	/// <summary>One per member slot (a room holds up to four players).</summary>
	public Text[] memberName_Labels;
	public GameObject[] memberReady_GOs;
	public GameObject[] memberLeader_GOs;
	public GameObject readyButton_GO;
	public GameObject startButton_GO;

	private UIHuntingBanner banner;

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting("HUNTING_LOBBY_TITLE");
	}

	public override void OnClickBack()
	{
		huntingController.QuitRoom();
		Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_HOME, true);
	}

	public override void Setup()
	{
		if (banner == null && bannerPrefab != null)
			banner = iMono.InstantiateAt<UIHuntingBanner>(bannerPrefab, bannerContainer_RT);
		if (banner != null)
			banner.Setup(currentHuntingData);
		RefreshLayout();
		base.Setup();
	}

	int myUserID
	{
		get { return GlobalData.GetInstance().playerProfile.userId; }
	}

	List<RoomUser> members
	{
		get
		{
			RoomInfo roomInfo = huntingRuntime.currentRoomInfo;
			if (roomInfo == null || roomInfo.room == null || roomInfo.room.users == null)
				return new List<RoomUser>();
			return roomInfo.room.users;
		}
	}

	bool isLeader
	{
		get
		{
			RoomInfo roomInfo = huntingRuntime.currentRoomInfo;
			return roomInfo != null && roomInfo.room != null && roomInfo.room.leader == myUserID;
		}
	}

	/// <summary>Every member but the leader is ready.</summary>
	bool isAllReady
	{
		get { return members.TrueForAll(user => user == null || user.ready || user.isLeader || user.userID == myUserID); }
	}

	void RefreshLayout()
	{
		List<RoomUser> users = members;
		for (int i = 0; i < memberName_Labels.Length; i++)
		{
			RoomUser user = i < users.Count ? users[i] : null;
			memberName_Labels[i].text = user != null ? user.name : string.Empty;
			memberReady_GOs[i].SetActive(user != null && user.ready);
			memberLeader_GOs[i].SetActive(user != null && (user.isLeader || user.userID == huntingRuntime.currentRoomInfo.room.leader));
		}

		RoomUser me = users.Find(user => user != null && user.userID == myUserID);
		readyButton_GO.SetActive(!isLeader && (me == null || !me.ready));
		startButton_GO.SetActive(isLeader && isAllReady);
	}

	public void OnClicked_Ready()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		huntingController.Ready();
	}

	public void OnClicked_Start()
	{
		if (!isLeader || !isAllReady)
			return;
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/stage_start");
		huntingController.StartBattle();
	}

	public void OnClicked_Invite()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_INVITE, true);
	}

	protected override void OnRoomInfoUpdated()
	{
		RefreshLayout();
		base.OnRoomInfoUpdated();
	}

	protected override void OnRoomClosed()
	{
		Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_HOME, true);
		base.OnRoomClosed();
	}

	protected override void OnQuitedRoom()
	{
		Game.mainUIController.PageShow(MainUIController.MainUIPage.HUNTING_HOME, true);
		base.OnQuitedRoom();
	}
}
