// Part of the game-server stand-in: the error codes of the replies, as the client's ErrorHandler reads them.
namespace GameServer
{
	public static class ErrorCode
	{
		public const int RELOGIN = 1001;          // token expired or invalid
		public const int OTHER_DEVICE = 1004;     // logged in on another device
		public const int RETRY = 1005;            // try again
		public const int RESTART = 1006;          // data changed: restart
		public const int NAME_USED = 1100;        // name already used
		public const int WRONG_LOGIN = 1101;      // wrong email / password, or sign-in service refused
		public const int ALREADY_LINKED = 1102;   // account already linked
		public const int PROCESSING = 2000;       // the server could not process the request
		public const int CLIENT = 2002;           // the request is wrong (unknown id, not allowed, not enough ...)
		public const int USER_NOT_FOUND = 3001;   // no such user
	}
}
