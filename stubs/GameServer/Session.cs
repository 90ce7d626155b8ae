// Part of the game-server stand-in: the caller of a request: its user (null before login) and the
// authorization header it sent.
namespace GameServer
{
	public class Session
	{
		public int userID;
		public UserState User;
		public string token;
		public string authorization;
	}
}
