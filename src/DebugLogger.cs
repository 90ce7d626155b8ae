using UnityEngine;

/// <summary>Shows the outcome of an error report: the id the server stored it under, or why it failed.</summary>
public class DebugLogger
{
	static DebugLogger instance;

	public static DebugLogger GetInstance()
	{
		if (instance == null)
			instance = new DebugLogger();
		return instance;
	}

	/// <summary>Shows the message of errorCode, with the report's logID when it has one.</summary>
	public void PromptError(int logID, int errorCode)
	{
		ServerError error = ErrorHandler.ErrorHandling(errorCode);
		if (logID != 0)
			error.message = Translate.T("ERROR_LOG_ID", logID) + "\n" + error.message;
		Debug.Log("[DebugLogger] " + logID + " " + errorCode);
		UIController.getInstance().showErrorPopup(error);
	}
}
