// Stand-in for the Facebook SDK for Unity access token (Facebook.Unity.AccessToken). No one signs
// in here, so CurrentAccessToken stays null.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; private set; }

		public string TokenString { get; private set; }
	}
}
