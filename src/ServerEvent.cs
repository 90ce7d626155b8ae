/*
 * Carries the result of one server operation as a CustomEvent. The constructor takes the event
 * type and result code and hands the type and the optional argument table to the base. The error
 * and request fields stay null until the sender assigns them after construction. The string
 * constants are the type names listeners subscribe to.
 */
using System.Collections;

/// <summary>
/// The outcome of a server call (or an asset download), dispatched through EventManager under
/// one of the type names below. Listeners read result, error and arguments; request is set
/// where a handler leaves the request alive for the listener to retry or destroy.
/// </summary>
public class ServerEvent : CustomEvent
{
	/// <summary>
	/// Each constant's value is its own name, so a listener matching on the string and one matching
	/// on the constant see the same type. Being const, the values are compiled into callers.
	/// </summary>
	public const string CHANGE_BASE = "CHANGE_BASE";
	public const string CLEAR_STAGE = "CLEAR_STAGE";
	public const string COLLECT_ACHIEVEMENT = "COLLECT_ACHIEVEMENT";
	public const string COLLECT_CARD_SET_REWARD = "COLLECT_CARD_SET_REWARD";
	public const string COLLECT_RANKING_REWARD = "COLLECT_RANKING_REWARD";
	public const string DAILY_GIFT_OPEN = "DAILY_GIFT_OPEN";
	public const string DL_ASSET = "DL_ASSET";
	public const string DL_STAGE_ASSET = "DL_STAGE_ASSET";
	public const string DOWNLOAD_ALL = "DOWNLOAD_ALL";
	public const string END_GAME = "END_GAME";
	public const string EVOLUTION = "EVOLUTION";
	public const string EXCHANGE = "EXCHANGE";
	public const string EXPLORER_END = "EXPLORER_END";
	public const string EXPLORER_START = "EXPLORER_START";
	public const string EXTRA_EXPLORER_ITEM = "EXTRA_EXPLORER_ITEM";
	public const string FACEBOOK_INVITE = "FACEBOOK_INVITE";
	public const string FB_LINKAGE = "FB_LINKAGE";
	public const string FORMATION = "FORMATION";
	public const string FRIEND_ACCEPT = "FRIEND_ACCEPT";
	public const string FRIEND_BUFF = "FRIEND_BUFF";
	public const string FRIEND_CANCEL = "FRIEND_CANCEL";
	public const string FRIEND_DELETE = "FRIEND_DELETE";
	public const string FRIEND_LIST_SYNC = "FRIEND_LIST_SYNC";
	public const string FRIEND_REJECT = "FRIEND_REJECT";
	public const string FRIEND_REQUEST = "FRIEND_REQUEST";
	public const string FRIEND_SEARCH = "FRIEND_SEARCH";
	public const string FUSE_EQUIPMENT = "FUSE_EQUIPMENT";
	public const string GACHA = "GACHA";
	public const string GET_GIFT = "GET_GIFT";
	public const string GOOGLE_LINKAGE = "GOOGLE_LINKAGE";
	public const string HERO_BREAK = "HERO_BREAK";
	public const string LINKAGE = "LINKAGE";
	public const string LOGIN = "LOGIN";
	public const string MISSION_ASK_HELP = "MISSION_ASK_HELP";
	public const string MISSION_CANCEL_ASK_HELP = "MISSION_CANCEL_ASK_HELP";
	public const string MISSION_CANCEL_HELP = "MISSION_CANCEL_HELP";
	public const string MISSION_HELP = "MISSION_HELP";
	public const string MYSTERY_BAG = "MYSTERY_BAG";
	public const string POWERUP = "POWERUP";
	public const string POWERUP_EQUIPMENT = "POWERUP_EQUIPMENT";
	public const string RANKING_SYNC = "RANKING_SYNC";
	public const string RECHECK_LOGIN_REWARD = "RECHECK_LOGIN_REWARD";
	public const string REDEEM = "REDEEM";
	public const string REFER = "REFER";
	public const string REGISTER = "REGISTER";
	public const string REMOVE_MESSAGE = "REMOVE_MESSAGE";
	public const string RENAME = "RENAME";
	public const string SELL_EQUIPMENT = "SELL_EQUIPMENT";
	public const string SELL_HERO = "SELL_HERO";
	public const string SEND_MESSAGE = "SEND_MESSAGE";
	public const string SET_FAV = "SET_FAV";
	public const string SET_TEAM_LEADER = "SET_TEAM_LEADER";
	public const string SHOP_BUY = "SHOP_BUY";
	public const string SHOP_REFRESH = "SHOP_REFRESH";
	public const string SINA_LINKAGE = "SINA_LINKAGE";
	public const string SKILLUP = "SKILLUP";
	public const string START_GAME = "START_GAME";
	public const string SYNC_SHOP = "SYNC_SHOP";
	public const string USE_BOMB_TICKET = "USE_BOMB_TICKET";
	public const string USE_ENERGY_TICKET = "USE_ENERGY_TICKET";
	public const string USE_REBIRTH_TICKET = "USE_REBIRTH_TICKET";
	public const string USE_TIMESTICKET_TICKET = "USE_TIMESTICKET_TICKET";
	public const string VIDEO = "VIDEO";

	/// <summary>
	/// Members take the values 0 to 3 in order, so SUCCESS is also the default of an unset result
	/// field. Reordering them changes any stored or compared number.
	/// </summary>
	public enum ServerResultCode
	{
		SUCCESS,
		ERROR,
		FAILED,
		SECRET_ERROR
	}

	/// <summary>
	/// The only field the constructor sets.
	/// </summary>
	public ServerResultCode result;
	/// <summary>
	/// Null unless the sender sets it after construction.
	/// </summary>
	public ServerError error;
	/// <summary>
	/// Null unless the sender sets it after construction; the constructor never touches it.
	/// </summary>
	public ServerRequest request;

	/// <summary>
	/// arguments defaults to null and is passed through to CustomEvent unchanged.
	/// </summary>
	public ServerEvent(string type, ServerResultCode result, Hashtable arguments = null) : base(type, arguments)
	{
		this.result = result;
	}
}
