/// <summary>
/// Types of the messages the hunting socket server sends (the "type" of a message): replies to requests and pushes. connected, disconnected and error are raised by SocketController itself for the socket's open, close and errors (error also comes from the server).
/// </summary>
public static class SocketResultType
{
	public const string connected = "connected";
	public const string disconnected = "disconnected";
	public const string error = "error";
	public const string teamInfo = "teamInfo";
	public const string districtInfo = "districtInfo";
	public const string lobbyInfo = "lobbyInfo";
	public const string huntingBoss = "huntingBoss";
	public const string roomCount = "roomCount";
	public const string roomInfo = "roomInfo";
	public const string friendInvite = "friendInvite";
	public const string inviteList = "inviteList";
	public const string quitedRoom = "quitedRoom";
	public const string roomClosed = "roomClosed";
	public const string isKicked = "isKicked";
	public const string initBattle = "initBattle";
	public const string nextUserTurn = "nextUserTurn";
	public const string actioned = "actioned";
	public const string move = "move";
	public const string heroSkill = "heroSkill";
	public const string changeHero = "changeHero";
	public const string useItem = "useItem";
	public const string newPlayer = "newPlayer";
	public const string kickPlayer = "kickPlayer";
	public const string playerLeave = "playerLeave";
	public const string allReady = "allReady";
	public const string readyOK = "readyOK";
	public const string msg = "msg";
	public const string emoji = "emoji";
	public const string mark = "mark";
	public const string result = "result";
}
