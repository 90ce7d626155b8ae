using System.Collections.Generic;

/// <summary>
/// Maps an error code (the server's, or the client's own from ErrorCode, ServerErrorCode and
/// GameStringCode) to a ServerError: the localized message ("ERROR_&lt;code&gt;" in the string
/// table) and how the client handles it.
/// </summary>
public static class ErrorHandler
{
	public enum ErrorHandle
	{
		// Show the message; the player closes it.
		SHOW_POPUP,
		// Show the message with a retry button that resends the pending request.
		RETRY,
		// The session is no longer valid: log in again.
		RELOGIN,
		// The message goes back to the game's menu (restart).
		RESTART,
		// The caller shows the error in its own way; no popup.
		HANDLE_BY_YOURSELF
	}

	// Codes whose handling is not the plain popup.
	static readonly Dictionary<int, ErrorHandle> handles = new Dictionary<int, ErrorHandle>
	{
		{ 1001, ErrorHandle.RELOGIN },			// token expired or invalid
		{ 1004, ErrorHandle.RELOGIN },			// logged in on another device
		{ GameStringCode.ERROR_SERVER_CONNECTION_FAILED, ErrorHandle.RETRY },
		{ 2001, ErrorHandle.RETRY },			// socket reply without a code
		{ 1006, ErrorHandle.RESTART },			// client version too old / data changed
		{ 1100, ErrorHandle.HANDLE_BY_YOURSELF },	// name already used
		{ 1101, ErrorHandle.HANDLE_BY_YOURSELF },	// wrong email or password
		{ 1102, ErrorHandle.HANDLE_BY_YOURSELF },	// account already linked
		{ (int)ServerErrorCode.CANCEL_LOGIN, ErrorHandle.HANDLE_BY_YOURSELF },
	};

	public static ServerError ErrorHandling(int errorCode)
	{
		ErrorHandle handle;
		if (!handles.TryGetValue(errorCode, out handle))
			handle = ErrorHandle.SHOW_POPUP;
		string key = "ERROR_" + errorCode;
		string message = StringDefine.Has(key) ? StringDefine.Translate(key) : Translate.T("ERROR_UNKNOWN_MESSAGE", errorCode);
		return new ServerError(errorCode, Translate.T("ERROR_TITLE"), message, handle);
	}
}
