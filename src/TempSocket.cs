/*
 * Wraps the shared SocketController for a multiplayer room flow. Public methods build parameter
 * dictionaries and emit requests, and private callbacks parse each JSON reply into a data object
 * and raise it under a SOCKET_KEY. Listeners subscribe per key through AddListener. Those whose
 * target is a MonoBehaviour are also indexed by GameObject instance id, so RemoveListenerFromMe
 * can detach them together. connect must come first, because its callback sends init with the user
 * id and token. Events reach listeners through a coroutine that waits for a fixed update, so the
 * dictionaries built in Awake must already exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using WebSocketSharp;
using MiniJSON;
using System;
using UnityEngine.Events;
using SmartCity.Socket.Data;
using SCServer;

public class TempSocket : MonoBehaviour
{
	/// <summary>
	/// Keys that listeners pass to AddListener and that callbacks pass to InvokeEvent; a key with
	/// no registered listener is simply dropped on invoke.
	/// </summary>
	public enum SOCKET_KEY
	{
		NONE ,
		CONNECT,
		INIT,
		GET_DISTRICT,
		GET_LOBBY,
		GET_INVITED,
		GET_INVITE,
		INVITE,
		NEW_ROOM,
		JOIN_ROOM,
		CHANGE_TEAM,

		ROOM_CLOSED,
		QUIT_ROOM,
		WAIT_READY,
		NEW_PLAYER,
		KICKED,
		KICK_PLAYER,
		ALL_READY,
		UPDATE_ROOM_INFO,
		DISCONNECTED,
		ERROR_HANDLE_BY_YOURSELF,
		BOSS_INFO,
		ROOM_COUNT

	}
	/// <summary>
	/// Backing field for the singleton; stays null until the first GetInstance call.
	/// </summary>
	private static TempSocket __instance = null;
	/// <summary>
	/// Set by the first connect callback and reset by connect(), so init is sent once per connect
	/// call.
	/// </summary>
	public bool connected = false;

	/// <summary>
	/// One SocketEvent per key, created lazily by the first AddListener for that key.
	/// </summary>
	Dictionary<SOCKET_KEY, SocketEvent> _events;
	/// <summary>
	/// Callbacks whose target is a MonoBehaviour, grouped by the GameObject's instance id;
	/// RemoveListenerFromMe uses it to find everything one object registered.
	/// </summary>
	Dictionary<int, List<UnityAction<object>>> _eventActions;

	#region Singleton:TempSocket
	/// <summary>
	/// Created on first access through iMono.CreateGameObject as "[TempSocket]". After
	/// closeConnection destroys the object, Unity's overloaded null check makes the field compare
	/// equal to null, so the next access creates a fresh instance.
	/// </summary>
	private static TempSocket _instance
	{
		get
		{
			if(__instance == null)
			{
				__instance = iMono.CreateGameObject<TempSocket>("[TempSocket]");
			}
			
			return __instance;
		}
	}
	
	public static TempSocket GetInstance()
	{
		return _instance;
	}
	#endregion

	#region Unity Message
	void Update()
	{
	}
	#endregion
	#region Basic

	/// <summary>
	/// 연결
	/// </summary>
	public void connect()
	{
		// Handlers for results that can arrive without a request are registered before connecting,
		// so nothing received right after the connection is missed.
		SocketController.instance.setCallback (SocketResultType.nextUserTurn, startBattleCallback);
		SocketController.instance.setCallback (SocketResultType.disconnected, disconnectedCallback);
		SocketController.instance.setCallback (SocketResultType.error, errorCallback);
		// Cleared here so the connect callback for this attempt runs init.
		this.connected = false;
		SocketController.instance.connect (connectCallback);
	}

	void connectCallback(string data)
	{
		// Any later callback from the same connect returns without sending init again.
		if (connected) {
			return;
		}
		connected = true;
		init ();
	}

	/// <summary>
	/// 초기화
	/// </summary>
	public void init()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		// The profile's userId is cast to int before it is sent.
		param.Add("userID", (int)GlobalData.GetInstance().playerProfile.userId);
		param.Add ("token", ServerConnection.GetInstance ().token);
		// The teamInfo reply is parsed by initCallback and raised as INIT.
		SocketController.instance.emit (SocketRequest.init, SocketResultType.teamInfo, param, initCallback);
	}
	
	void initCallback(string data)
	{
		TeamInfo teamInfo = JsonUtility.FromJson<TeamInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.INIT,teamInfo);
	}
	
	/// <summary>
	/// 전투시작
	/// </summary>
	public void startBattle()
	{
		// startBattleCallback also handles unrequested nextUserTurn results, through the
		// registrations in connect and Start.
		SocketController.instance.emit (SocketRequest.startBattle, SocketResultType.nextUserTurn, null, startBattleCallback);
	}
	
	void startBattleCallback(string data)
	{
		// Parsed with MiniJSON rather than JsonUtility because Parse_Hunter takes the raw room
		// dictionary. The reply must contain "room", otherwise the indexer throws.
		Dictionary<string, object> dicData = (Dictionary<string, object>)Json.Deserialize(data);
		Dictionary<string, object> roomInfo = (Dictionary<string, object>)dicData["room"];
		StageDataLoader.GetInstance().Parse_Hunter(roomInfo);
		
		// serverTime is optional; when it is absent, the timer keeps its current value.
		if (dicData.ContainsKey("serverTime")) {
			TimerController.getInstance().updateCurrentTime(dicData["serverTime"]);
		}
		// Stage data is loaded before the HUNTER scene load starts, and no SOCKET_KEY event is
		// raised for a battle start.
		StageDataLoader.GetInstance().LoadFromServer();
		AutoFade.LoadLevelAsync( ScreenId.HUNTER, 0.0f, 0.0f, new Color(0, 0, 0), true, null, false );
	}

	void disconnectedCallback(string data)
	{
		// The raw payload string is forwarded unparsed.
		InvokeEvent( TempSocket.SOCKET_KEY.DISCONNECTED, data);
	}

	void errorCallback(string data)
	{
		
		Dictionary<string, object> dicData = (Dictionary<string, object>)Json.Deserialize(data);
		// 2001 is the code used when the payload has no "code" field.
		int errorCode = 2001;
		string errorMessage = string.Empty;
		if( dicData.ContainsKey ("code") )
		{
			// Convert.ToInt32 accepts whichever numeric type MiniJSON produced for the number.
			errorCode = Convert.ToInt32(dicData ["code"]);
		}
		if( dicData.ContainsKey("message") )
		{
			errorMessage = (string)dicData["message"];
		}

		ServerError error = ErrorHandler.ErrorHandling ( errorCode );
		// A given error is either raised to listeners or shown as a popup, never both.
		if (error.errorHandleCode == ErrorHandler.ErrorHandle.HANDLE_BY_YOURSELF)
		{
			InvokeEvent( TempSocket.SOCKET_KEY.ERROR_HANDLE_BY_YOURSELF, data );
		}
		else
		{
			UIController.getInstance().showErrorPopup( error );
		}
	}


	#endregion
	#region EventManager

	
	/// <summary>
	/// The dictionaries are created here, so AddListener and InvokeEvent depend on Awake having
	/// run.
	/// </summary>
	void Awake()
	{
		_events = new Dictionary<TempSocket.SOCKET_KEY, SocketEvent>();
		_eventActions = new Dictionary<int, List<UnityAction<object>>>();
	}

	/// <summary>
	/// Standing handlers. Room updates, room closure, boss info, room count and invite lists are
	/// raised as events even when this class did not request them.
	/// </summary>
	void Start()
	{
		SocketController.instance.setCallback(SocketResultType.nextUserTurn, startBattleCallback);
		SocketController.instance.setCallback(SocketResultType.roomInfo, UpdateRoomCallback);
		SocketController.instance.setCallback(SocketResultType.roomClosed, roomClosedCallback);
		SocketController.instance.setCallback(SocketResultType.huntingBoss, huntingBossCallback);
		SocketController.instance.setCallback(SocketResultType.roomCount, roomCountCallback);
		SocketController.instance.setCallback(SocketResultType.inviteList, getInviteCallback);
	}

	/// <summary>
	/// Reuses the key's existing SocketEvent or creates and stores a new one. For example, two
	/// AddListener calls for GET_LOBBY from one component leave one event with two listeners, plus
	/// two entries under that GameObject's id.
	/// </summary>
	public void AddListener(TempSocket.SOCKET_KEY eventKey, UnityAction<object> callback)
	{
		SocketEvent socketEvent = new SocketEvent();
		if (_events.ContainsKey(eventKey))
		{
			socketEvent = _events[eventKey];
		}
		else
		{
			_events.Add(eventKey, socketEvent);
		}
		
		socketEvent.AddListener(callback);
		
		// Static methods and non-MonoBehaviour targets are not indexed, so only RemoveListener or
		// RemoveAllListener can remove them.
		var monoComp = callback.Target as MonoBehaviour;
		if (monoComp != null)
		{
			// The index is keyed by GameObject, not by component, so all components on one object
			// share one list.
			int hash = monoComp.gameObject.GetInstanceID();
			
			if (!_eventActions.ContainsKey(hash)) {
				_eventActions.Add(hash, new List<UnityAction<System.Object>>());
			}
			_eventActions[hash].Add(callback);
		}
		
	}
	
	/// <summary>
	/// Removes the callback from the key's event and from its GameObject's index list; either half
	/// is skipped if no entry exists.
	/// </summary>
	public void RemoveListener(TempSocket.SOCKET_KEY eventKey, UnityAction<System.Object> callback)
	{
		if (_events.ContainsKey(eventKey))
		{
			SocketEvent socketEvent = _events[eventKey];
			socketEvent.RemoveListener(callback);
		}
		
		var monoComp = callback.Target as MonoBehaviour;
		if (monoComp != null)
		{
			int hash = monoComp.gameObject.GetInstanceID();
			if (_eventActions.ContainsKey(hash)) {
				_eventActions[hash].Remove(callback);
			}
		}
	}
	
	/// <summary>
	/// Clears listeners for this key only, but empties the entire per-GameObject index for every
	/// key.
	/// </summary>
	public void RemoveAllListener(TempSocket.SOCKET_KEY eventKey)
	{
		if (_events.ContainsKey(eventKey))
		{
			SocketEvent socketEvent = _events[eventKey];
			socketEvent.RemoveAllListeners();
		}
		
		_eventActions.Clear ();
	}
	
	/// <summary>
	/// The index does not record which key each callback was added under, so every callback of the
	/// object is removed from every event.
	/// </summary>
	public void RemoveListenerFromMe(GameObject go)
	{
		int hash = go.GetInstanceID();
		if (!_eventActions.ContainsKey(hash)) {
			return;
		}
		foreach(KeyValuePair<TempSocket.SOCKET_KEY, SocketEvent> pair in _events)
		{
			
			SocketEvent evt = pair.Value;
			
			foreach(UnityAction<System.Object> callback in _eventActions[hash])
			{
				evt.RemoveListener( callback );
			}
		}
		
		_eventActions[hash].Clear();
		_eventActions.Remove (hash);
	}
	
	// 이벤트 발생
	private void InvokeEvent(TempSocket.SOCKET_KEY key, System.Object param)
	{
		// Runs on this component's coroutine, so delivery is deferred rather than happening inside
		// the socket callback.
		StartCoroutine(InvokeEventDelay(key , param));
	}

	// 이벤트 발생 Delay
	private IEnumerator InvokeEventDelay(TempSocket.SOCKET_KEY key, System.Object param)
	{
		// 1 update 기다렸다가
		// 아직 다른 클래스나 오브젝트에서
		// 소켓의 콜백함수를 처리하는 거를 못했다.
		// 도배 버튼 방지 때문에.
		// 그래서 이거 한 프레임 기다렸다가 처리해주는 거임
		yield return new WaitForFixedUpdate();

		// Keys that never had AddListener called are ignored.
		if(_events.ContainsKey(key))
		{
			_events[key].Invoke(param);
		}
	}
	#endregion
	#region GetDistrict

	/// <summary>
	/// 구역정보 가져오기
	/// </summary>
	public void getDistrict()
	{
		// The districtInfo reply is parsed as DistrictInfo and raised as GET_DISTRICT.
		SocketController.instance.emit (SocketRequest.getDistrict, SocketResultType.districtInfo, null, getDistrictCallback);
	}
	
	void getDistrictCallback(string data)
	{
		DistrictInfo info = JsonUtility.FromJson<DistrictInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.GET_DISTRICT,info);
	}
	#endregion
	#region GetLobby

	/// <summary>
	/// 로비 정보 가져오기
	/// </summary>
	public void getLobby(int stageId)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add ("stageID", stageId);
		SocketController.instance.emit (SocketRequest.getLobby, SocketResultType.lobbyInfo, param, getLobbyCallback);
	}
	
	void getLobbyCallback(string data)
	{
		LobbyInfo info = JsonUtility.FromJson<LobbyInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.GET_LOBBY,info);
	}
	#endregion
	#region NewRoom

	/// <summary>
	/// 새로운 방 생성
	/// </summary>
	/// <param name="canJoin">Can join.</param>
	/// <param name="midJoin">Mid join.</param>
	/// <param name="teamID">Team I.</param>
	public void newRoom(bool canJoin, bool midJoin, int teamID)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add ("canJoin", canJoin);
		param.Add ("midJoin", midJoin);
		param.Add ("teamID", teamID);
		SocketController.instance.emit (SocketRequest.newRoom, SocketResultType.roomInfo, param, newRoomCallback);
	}
	
	/// <summary>
	/// After a new room is created, roomInfo results go back to UpdateRoomCallback, so later room
	/// changes are raised as NEW_PLAYER.
	/// </summary>
	void newRoomCallback(string data)
	{
		RoomInfo roomInfo = JsonUtility.FromJson<RoomInfo>(data);
		SocketController.instance.setCallback(SocketResultType.roomInfo, UpdateRoomCallback);
		InvokeEvent(TempSocket.SOCKET_KEY.NEW_ROOM,roomInfo);
	}
	#endregion
	#region ChangeTeam
	
	/// <summary>
	/// 팀 변경
	/// </summary>
	/// <param name="teamID">Team I.</param>
	public void changeTeam(int teamID)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add ("teamID", teamID);
		SocketController.instance.emit (SocketRequest.changeTeam, SocketResultType.roomInfo, param, changeTeamCallback);
	}
	
	void changeTeamCallback(string data)
	{
		/*
		 * 
		 * 방에 팀변경하면 유저정보 변경만 하고 따로 이벤트 처리를 안한다.
		 * 이건 서버에서 변경만 있을 뿐, 다른 유저에게 알리는 행위를 하지 않음
		 * 본인 팀정보 변경하는 이벤트는 서버에서 하기 때문에 굳이 따로 이벤트 처리를 하지 않는다.
		 */
	}
	#endregion
	#region Invite

	/// <summary>
	/// 친구 초대
	/// </summary>
	public void invite(int friendUserID)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add ("userID", friendUserID);
		SocketController.instance.emit (SocketRequest.invite, SocketResultType.friendInvite, param, inviteCallback);
	}
	
	void inviteCallback(string data)
	{
		RoomUser info = JsonUtility.FromJson<RoomUser>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.INVITE,info);
	}
	#endregion
	#region GetInvite

	/// <summary>
	/// 초대목록
	/// </summary>
	public void getInvite()
	{
		// This is the same handler Start registers for inviteList, so requested and unrequested
		// lists both raise GET_INVITE.
		SocketController.instance.emit (SocketRequest.getInvite, SocketResultType.inviteList, null, getInviteCallback);
	}
	
	void getInviteCallback(string data)
	{
		InviteList info = JsonUtility.FromJson<InviteList>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.GET_INVITE,info);
	}
	#endregion
	#region JoinRoom

	/// <summary>
	/// 방 참가
	/// </summary>
	/// <param name="roomID">Room I.</param>
	/// <param name="teamID">Team I.</param>
	public void joinRoom(string roomID, int teamID)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		// roomID is sent as a string here.
		param.Add ("roomID", roomID);
		param.Add ("teamID", teamID);
		SocketController.instance.emit (SocketRequest.joinRoom, SocketResultType.roomInfo, param, joinRoomCallback);
	}
	
	void joinRoomCallback(string data)
	{
		RoomInfo roomInfo = JsonUtility.FromJson<RoomInfo>(data);
		SocketController.instance.setCallback(SocketResultType.roomInfo, UpdateRoomCallback);
		InvokeEvent(TempSocket.SOCKET_KEY.JOIN_ROOM,roomInfo);
	}
	#endregion
	#region QuitRoom

	/// <summary>
	/// 방 나가기
	/// </summary>
	public void quitRoom()
	{
		// Expects a quitedRoom reply, which is parsed as RoomInfo and raised as QUIT_ROOM.
		SocketController.instance.emit (SocketRequest.quitRoom, SocketResultType.quitedRoom, null, quitRoomCallback);
	}
	
	void quitRoomCallback(string data)
	{
		RoomInfo info = JsonUtility.FromJson<RoomInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.QUIT_ROOM,info);
	}
	#endregion
	#region KickPlayer

	/// <param name="userID">User I.</param>
	public void kickPlayer(int userID)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add ("userID", userID);
		// The reply goes to UpdateRoomCallback, so a kick is raised as NEW_PLAYER;
		// kickPlayerCallback is not passed here.
		SocketController.instance.emit (SocketRequest.kickPlayer, SocketResultType.roomInfo, param, UpdateRoomCallback);
	}
	
	void kickPlayerCallback(string data)
	{
		RoomInfo info = JsonUtility.FromJson<RoomInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.KICK_PLAYER,info);
	}
	#endregion
	
	#region Ready

	public void ready()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		// As with kick, the roomInfo reply is raised as NEW_PLAYER.
		SocketController.instance.emit (SocketRequest.ready, SocketResultType.roomInfo, param, UpdateRoomCallback);
	}
	#endregion
	#region WaitReady

	public void waitReady()
	{
		// waitReady, allReady, connect and Start all register a handler for nextUserTurn; which
		// one runs depends on which call came last.
		SocketController.instance.setCallback(SocketResultType.nextUserTurn, waitReadyCallback);
	}
	
	void waitReadyCallback(string data)
	{
		RoomInfo info = JsonUtility.FromJson<RoomInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.WAIT_READY,info);
	}
	#endregion
	#region AllReady
	
	public void allReady()
	{
		SocketController.instance.setCallback(SocketResultType.nextUserTurn, allReadyCallback);
	}
	
	void allReadyCallback(string data)
	{
		RoomInfo info = JsonUtility.FromJson<RoomInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.ALL_READY,info);
	}
	#endregion

	#region NewPlayer

	public void newPlayer()
	{
		SocketController.instance.setCallback(SocketResultType.roomInfo, UpdateRoomCallback);
	}
	
	/// <summary>
	/// Every roomInfo handled here (create, join, kick, ready or unrequested) is raised under
	/// NEW_PLAYER.
	/// </summary>
	void UpdateRoomCallback(string data)
	{
		RoomInfo info = JsonUtility.FromJson<RoomInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.NEW_PLAYER,info);
	}
	#endregion
	#region Kicked

	public void isKicked()
	{
		SocketController.instance.setCallback(SocketResultType.isKicked, isKickedCallback);
	}
	
	void isKickedCallback(string data)
	{
		// Parsed as WaitReady rather than RoomInfo.
		WaitReady info = JsonUtility.FromJson<WaitReady>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.KICKED,info);
	}
	#endregion
	#region RoomClosed
	
	/// <summary>
	/// 방폭파 무조건 "quitRoom"
	/// </summary>
	public void roomClosed()
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		// Sends the quitRoom request but expects a roomClosed reply, handled by the same callback
		// Start registers.
		SocketController.instance.emit (SocketRequest.quitRoom, SocketResultType.roomClosed, param, roomClosedCallback);
	}
	
	void roomClosedCallback(string data)
	{
		WaitReady info = JsonUtility.FromJson<WaitReady>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.ROOM_CLOSED,info);
	}
	#endregion
	#region HuntingBossCallback

	void huntingBossCallback(string data)
	{
		Debug.Log ("huntingBossCallback "+data);
		DistrictInfo info = JsonUtility.FromJson<DistrictInfo>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.BOSS_INFO,info);
	}
	#endregion

	#region RoomCountCallback
	void roomCountCallback(string data)
	{
		Debug.Log ("roomCountCallback "+data);
		RoomCount info = JsonUtility.FromJson<RoomCount>(data);
		InvokeEvent(TempSocket.SOCKET_KEY.ROOM_COUNT,info);
	}
	#endregion

	public void closeConnection()
	{
		// The socket is disconnected before the object is destroyed; a later GetInstance creates a
		// new object.
		SocketController.instance.disconnect();
		Destroy (gameObject);
	}
}

/// <summary>
/// The object payload lets one event type carry any parsed data class; listeners cast it to the
/// type their key produces.
/// </summary>
[System.Serializable]
public class SocketEvent : UnityEvent<System.Object>
{
	
}
