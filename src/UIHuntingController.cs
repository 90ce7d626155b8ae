using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using SmartCity.Socket.Data;

/// <summary>
/// The hunting session of the main screen's hunting pages: connects the hunting socket (sign in,
/// then the district's open bosses), keeps what the pages share (Runtime: the bosses, the chosen
/// boss, its lobby, the team, the room and the friends invited to it), turns the socket's pushes
/// into page events, starts the battle and ends the session.
/// </summary>
public class UIHuntingController : MonoBehaviour
{
	/// <summary>What the hunting pages share while the session lasts.</summary>
	public class Runtime
	{
		/// <summary>The bosses open in the district.</summary>
		public List<UIHuntingData> huntingDatas = new List<UIHuntingData>();
		/// <summary>The boss the player chose.</summary>
		public UIHuntingData currentHuntingData;
		public LobbyInfo currentLobbyInfo;
		public int currentTeamID;
		public RoomInfo currentRoomInfo;

		private List<int> invitedFriendIDs = new List<int>();

		public bool isInRoom
		{
			get { return currentRoomInfo != null && currentRoomInfo.room != null && !string.IsNullOrEmpty(currentRoomInfo.room.roomID); }
		}

		/// <summary>Keeps the room the player is in; the invitations sent are forgotten when it is another room.</summary>
		public void SetupRoomInfo(RoomInfo roomInfo)
		{
			string previousRoomID = isInRoom ? currentRoomInfo.room.roomID : null;
			if (roomInfo != null && roomInfo.room != null && roomInfo.room.isStarted)
				roomInfo.isStarted = true;
			currentRoomInfo = roomInfo;
			if (!isInRoom || currentRoomInfo.room.roomID != previousRoomID)
				invitedFriendIDs.Clear();
		}

		public void ClearRoom()
		{
			currentRoomInfo = null;
			invitedFriendIDs.Clear();
		}

		public List<int> GetInvitedFriendIDs()
		{
			return invitedFriendIDs;
		}

		public void InvitedFriend(int userID)
		{
			if (!invitedFriendIDs.Contains(userID))
				invitedFriendIDs.Add(userID);
		}

		/// <summary>The open bosses from the district info (stages the local data lacks are left out).</summary>
		public void SetupDistrict(DistrictInfo districtInfo)
		{
			huntingDatas = new List<UIHuntingData>();
			if (districtInfo != null && districtInfo.huntingBoss != null)
			{
				foreach (DistrictInfo.HuntingBoss boss in districtInfo.huntingBoss)
				{
					UIStageData stageData = boss != null ? UIStageData.Get(boss.stageID) : null;
					if (stageData != null)
						huntingDatas.Add(new UIHuntingData(stageData, boss));
				}
			}
			if (currentHuntingData != null)
				currentHuntingData = huntingDatas.Find(x => x.stageId == currentHuntingData.stageId) ?? currentHuntingData;
		}
	}

	static UIHuntingController instance;
	static Runtime runtime = new Runtime();

	public UnityEvent onRoomInfoUpdated = new UnityEvent();
	public UnityEvent onRoomClosed = new UnityEvent();
	public UnityEvent onQuitedRoom = new UnityEvent();
	public UnityEvent onRoomStatusUpdated = new UnityEvent();

	/// <summary>Signed in and the district is known.</summary>
	public bool isReady { get; private set; }

	private TempSocket listenedSocket;
	private Action onReady;

	public static UIHuntingController GetInstance()
	{
		if (instance == null)
			instance = iMono.CreateGameObject<UIHuntingController>("[UIHuntingController]");
		return instance;
	}

	public static Runtime GetRuntime()
	{
		return runtime;
	}

	TempSocket socket
	{
		get { return TempSocket.GetInstance(); }
	}

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Connects and signs in to the hunting socket and reads the district's open bosses into the
	/// runtime; onReady runs then (at once when already done).
	/// </summary>
	public void Connect(Action onReady)
	{
		if (isReady && socket == listenedSocket && socket.connected)
		{
			if (onReady != null)
				onReady();
			return;
		}
		this.onReady = onReady;
		isReady = false;
		ListenSocket();
		UIController.getInstance().showLoading();
		socket.connect();
	}

	/// <summary>Listens to the socket's events (again, when the socket object was renewed).</summary>
	void ListenSocket()
	{
		TempSocket current = socket;
		if (listenedSocket == current)
			return;
		listenedSocket = current;
		current.AddListener(TempSocket.SOCKET_KEY.INIT, OnInit);
		current.AddListener(TempSocket.SOCKET_KEY.GET_DISTRICT, OnDistrict);
		current.AddListener(TempSocket.SOCKET_KEY.BOSS_INFO, OnBossInfo);
		current.AddListener(TempSocket.SOCKET_KEY.ROOM_COUNT, OnRoomCount);
		current.AddListener(TempSocket.SOCKET_KEY.GET_INVITE, OnInvites);
		current.AddListener(TempSocket.SOCKET_KEY.NEW_PLAYER, OnRoomInfo);
		current.AddListener(TempSocket.SOCKET_KEY.ROOM_CLOSED, OnClosed);
		current.AddListener(TempSocket.SOCKET_KEY.QUIT_ROOM, OnQuited);
		current.AddListener(TempSocket.SOCKET_KEY.KICKED, OnQuited);
		current.AddListener(TempSocket.SOCKET_KEY.DISCONNECTED, OnDisconnected);
		current.AddListener(TempSocket.SOCKET_KEY.ERROR_HANDLE_BY_YOURSELF, OnSocketError);
		// Kicks are only routed once asked for.
		current.isKicked();
	}

	void OnInit(object data)
	{
		socket.getDistrict();
	}

	void OnDistrict(object data)
	{
		runtime.SetupDistrict(data as DistrictInfo);
		isReady = true;
		UIController.getInstance().hideLoading();
		Action callback = onReady;
		onReady = null;
		if (callback != null)
			callback();
	}

	void OnBossInfo(object data)
	{
		runtime.SetupDistrict(data as DistrictInfo);
		onRoomStatusUpdated.Invoke();
	}

	void OnRoomCount(object data)
	{
		RoomCount roomCount = data as RoomCount;
		LobbyInfo lobby = runtime.currentLobbyInfo;
		if (roomCount != null && lobby != null && lobby.districtInfo != null && lobby.stageID == roomCount.stageID)
			lobby.districtInfo.roomCount = roomCount.roomCount;
		onRoomStatusUpdated.Invoke();
	}

	/// <summary>The invitations waiting (pushed when one comes): the lobby's count of its boss's.</summary>
	void OnInvites(object data)
	{
		InviteList list = data as InviteList;
		LobbyInfo lobby = runtime.currentLobbyInfo;
		if (list != null && lobby != null && lobby.districtInfo != null)
			lobby.districtInfo.inviteCount = list.invites.FindAll(x => x != null && x.stageID == lobby.stageID).Count;
		onRoomStatusUpdated.Invoke();
	}

	void OnRoomInfo(object data)
	{
		RoomInfo roomInfo = data as RoomInfo;
		if (roomInfo == null || roomInfo.room == null)
			return;
		runtime.SetupRoomInfo(roomInfo);
		onRoomInfoUpdated.Invoke();
	}

	void OnClosed(object data)
	{
		runtime.ClearRoom();
		onRoomClosed.Invoke();
	}

	void OnQuited(object data)
	{
		runtime.ClearRoom();
		onQuitedRoom.Invoke();
	}

	void OnDisconnected(object data)
	{
		isReady = false;
		UIController.getInstance().hideLoading();
		if (runtime.isInRoom)
		{
			runtime.ClearRoom();
			onRoomClosed.Invoke();
		}
	}

	void OnSocketError(object data)
	{
		UIController.getInstance().hideLoading();
		// The errors the hunting pages handle themselves: shown with the server's message.
		Dictionary<string, object> error = MiniJSON.Json.Deserialize(data as string) as Dictionary<string, object>;
		int code = error != null && error.ContainsKey("code") ? Convert.ToInt32(error["code"]) : 2001;
		ServerError serverError = ErrorHandler.ErrorHandling(code);
		if (error != null && error.ContainsKey("message") && !string.IsNullOrEmpty(error["message"] as string))
			serverError.message = (string)error["message"];
		UIController.getInstance().showErrorPopup(serverError);
	}

	/// <summary>The player is ready in the room's lobby.</summary>
	public void Ready()
	{
		socket.ready();
	}

	/// <summary>Leaves the room (the session stays).</summary>
	public void QuitRoom()
	{
		if (runtime.isInRoom)
			socket.quitRoom();
	}

	/// <summary>
	/// Starts (or, for a room already fighting, enters) the room's battle: the server's battle
	/// state loads the hunting battle scene.
	/// </summary>
	public void StartBattle()
	{
		ListenSocket();
		UIHuntingData huntingData = runtime.currentHuntingData;
		if (huntingData != null)
		{
			GlobalData.GetInstance().currentStage = huntingData.stageId;
			GlobalData.GetInstance().currentChapter = huntingData.stageData.chapterId;
			if (huntingData.stageData.worldData != null)
				GlobalData.GetInstance().currentWorld = huntingData.stageData.worldData.worldId;
		}
		GlobalData.GetInstance().currentTeamId = runtime.currentTeamID;
		socket.startBattle();
	}

	/// <summary>Ends the session: leaves the room, closes the socket and forgets the shared state.</summary>
	public void Terminate()
	{
		if (runtime.isInRoom)
			socket.quitRoom();
		socket.closeConnection();
		listenedSocket = null;
		isReady = false;
		onReady = null;
		int teamID = runtime.currentTeamID;
		runtime = new Runtime();
		runtime.currentTeamID = teamID;
	}
}
