// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): a sign-in service that is never
// signed in here. Init succeeds; every login attempt calls back with a cancelled result carrying
// an error and no access token.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public static class FB
	{
		private static bool isInitialized;

		public static bool IsInitialized
		{
			get { return isInitialized; }
		}

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete)
		{
			isInitialized = true;
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			LoginResult result = new LoginResult("Facebook login is not available here", true);
			if (callback != null)
				callback(result);
		}
	}
}
