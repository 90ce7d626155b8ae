/*
 * Drives the socket flow from the keyboard: keys 1, 2, 4, 5, 6 and 7 trigger connect, room
 * creation, battle start, two join variants and ready. Connecting chains init, then getDistrict,
 * then getLobby through callbacks, using the stageID of the first huntingBoss entry. initBattle
 * and nextUserTurn results are routed to startBattleCallback, which parses the room, syncs server
 * time and loads the HUNTER scene.
 */
using UnityEngine;
using WebSocketSharp;
using MiniJSON;
using UnityEngine.Events;
using System.Collections.Generic;


public class TempSocket_man : MonoBehaviour {
	#region Variables
	bool connected =false;
	#endregion
	
	#region Unity Methods
	void Update()
	{
		// The else-if chain runs at most one action per frame, checked in key order.
		if(Input.GetKeyDown(KeyCode.Alpha1))
		{
			connect();
		}
		else if(Input.GetKeyDown(KeyCode.Alpha2))
		{
			// Uses the first team in the list; an empty team list throws.
			newRoom(true, true, ServerConnection.GetInstance().GetTeamList()[0].teamId);
		}
		else if(Input.GetKeyDown(KeyCode.Alpha4))
		{
			startBattle();
		}
		else if(Input.GetKeyDown(KeyCode.Alpha5))
		{
			// The roomID argument is not sent; only teamID goes into the parameters.
			joinRoom(0,ServerConnection.GetInstance().GetTeamList()[0].teamId);
		}
		else if(Input.GetKeyDown(KeyCode.Alpha6))
		{
			ready();
		}
		else if(Input.GetKeyDown(KeyCode.Alpha7))
		{
			joinRoom2(0,ServerConnection.GetInstance().GetTeamList()[0].teamId);
		}
	}
	#endregion

	void ready()
	{
		// A nextUserTurn reply goes straight to startBattleCallback, so ready leads directly to
		// the scene load.
		SocketController.instance.emit (SocketRequest.ready, SocketResultType.nextUserTurn, null, startBattleCallback);
	}

	/// <param name="roomID">Room I.</param>
	/// <param name="teamID">Team I.</param>
	public void joinRoom(int roomID, int teamID)
	{
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("teamID", teamID);
		// The initBattle handler is registered before the join is emitted, so a battle start is
		// caught right after joining.
		SocketController.instance.setCallback(SocketResultType.initBattle, startBattleCallback);
		SocketController.instance.emit(SocketRequest.joinRoom, SocketResultType.roomInfo, param, joinRoomCallback);
	}

	void joinRoomCallback(string data)
	{
        Debug.Log (data);
	}

	public void joinRoom2(int roomID, int teamID)
	{
		// initBattle first routes to joinRoomCallback2, which also receives the join reply.
		// Whichever arrives first swaps the initBattle handler to startBattleCallback, so the
		// scene loads on a later initBattle.
		SocketController.instance.setCallback(SocketResultType.initBattle, joinRoomCallback2);
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("teamID", teamID);
		SocketController.instance.emit(SocketRequest.joinRoom, SocketResultType.roomInfo, param, joinRoomCallback2);
	}
	
	void joinRoomCallback2(string data)
	{
		SocketController.instance.setCallback(SocketResultType.initBattle, startBattleCallback);
	}

    public void newRoom(bool canJoin, bool midJoin, int teamID)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("canJoin", canJoin);
        param.Add("midJoin", midJoin);
        param.Add("teamID", teamID);
        
        SocketController.instance.emit(SocketRequest.newRoom, SocketResultType.roomInfo, param, newRoomCallback);
    }

    void newRoomCallback(string data)
    {
    }

    #region ConnectSocket

    public void connect()
    {
		SocketController.instance.setCallback(SocketResultType.initBattle, startBattleCallback);

		connected = false;
		SocketController.instance.connect(connectCallback);
    }

    void connectCallback(string data)
    {
        // Repeated connect callbacks after the first skip init until connect() clears the flag.
        if (connected)
            return;
		connected = true;

		init ();


    }

    public void init()
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("userID", (int)GlobalData.GetInstance().playerProfile.userId);
		param.Add("token",ServerConnection.GetInstance().token);
        SocketController.instance.emit(SocketRequest.init, SocketResultType.teamInfo, param, initCallback);
    }

    void initCallback(string data)
    {
        getDistrict();
    }

    #endregion

    #region GetDistrict

    public void getDistrict()
    {
        SocketController.instance.emit(SocketRequest.getDistrict, SocketResultType.districtInfo, null, getDistrictCallback);
    }

    void getDistrictCallback(string data)
    {
        Dictionary<string, object> dicData = (Dictionary<string, object>)Json.Deserialize(data);
		// Takes the first huntingBoss entry; an empty list or a missing key throws.
		List<object> huntingBossList = (List<object>)dicData["huntingBoss"];
        dicData = (Dictionary<string, object>)huntingBossList[0];

        int stageID = System.Convert.ToInt32(dicData["stageID"]);

        getLobby(stageID);
    }

    #endregion

    #region GetLobby

    public void getLobby(int stageId)
    {
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("stageID", stageId);
        SocketController.instance.emit(SocketRequest.getLobby, SocketResultType.lobbyInfo, param, getLobbyCallback);
    }

    void getLobbyCallback(string data)
    {
    }

    #endregion

    #region StartBattle

    public void startBattle()
    {
        // The expected result is given as the literal "waitReady" instead of a SocketResultType
        // value.
        SocketController.instance.emit(SocketRequest.startBattle, "waitReady", null, startBattleCallback);
    }

    void startBattleCallback(string data)
	{
		// Same parsing as TempSocket; the reply must contain a "room" object.
		Dictionary<string, object> dicData = (Dictionary<string, object>)Json.Deserialize(data);
		Dictionary<string, object> roomInfo = (Dictionary<string, object>)dicData["room"];

       
        StageDataLoader.GetInstance().Parse_Hunter(roomInfo);


        
        if (dicData.ContainsKey("serverTime"))
        {
			TimerController.getInstance().updateCurrentTime(dicData["serverTime"]);
        }


        
        StageDataLoader.GetInstance().LoadFromServer();


        AutoFade.LoadLevelAsync( ScreenId.HUNTER, 0.0f, 0.0f, new Color(0, 0, 0), true, null, false );
    }

    #endregion
}
