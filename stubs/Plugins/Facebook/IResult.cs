// Stand-in for the Facebook SDK for Unity result interfaces (Facebook.Unity.IResult, ILoginResult)
// and the login result the FB stand-in answers with.
namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }

		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	internal sealed class LoginResult : ILoginResult
	{
		private readonly string error;
		private readonly bool cancelled;

		public LoginResult(string error, bool cancelled)
		{
			this.error = error;
			this.cancelled = cancelled;
		}

		public string Error
		{
			get { return error; }
		}

		public bool Cancelled
		{
			get { return cancelled; }
		}
	}
}
