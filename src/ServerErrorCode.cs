/// <summary>Error codes for outcomes of the social login flows that never reach the server.</summary>
public enum ServerErrorCode
{
	// The player closed or refused the login dialog.
	CANCEL_LOGIN = 3101
}
