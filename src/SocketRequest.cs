/// <summary>
/// Names of the requests the client sends over the hunting socket (the "request" of a message).
/// </summary>
public static class SocketRequest
{
	/// <summary>
	/// Each value is the text sent as a message's request name and equals the member name. To
	/// change the name sent, edit the string; renaming the member alone changes nothing that is
	/// sent.
	/// </summary>
	public const string init = "init";
	public const string getDistrict = "getDistrict";
	public const string getLobby = "getLobby";
	public const string newRoom = "newRoom";
	public const string joinRoom = "joinRoom";
	public const string changeTeam = "changeTeam";
	public const string invite = "invite";
	public const string getInvite = "getInvite";
	public const string quitRoom = "quitRoom";
	public const string kickPlayer = "kickPlayer";
	public const string ready = "ready";
	public const string startBattle = "startBattle";
	public const string changeHero = "changeHero";
	public const string action = "action";
	public const string move = "move";
	public const string changeMap = "changeMap";
	public const string heroSkill = "heroSkill";
	public const string useItem = "useItem";
	public const string msg = "msg";
	public const string emoji = "emoji";
	public const string mark = "mark";
	public const string pass = "pass";
	public const string monster = "monster";
	/// <summary>
	/// The @ lets the keyword continue serve as the member name; the value is the plain word
	/// without it.
	/// </summary>
	public const string @continue = "continue";
	public const string endBattle = "endBattle";
}
