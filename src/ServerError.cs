/// <summary>
/// An error as the client handles it: its code, the message to show, and how it is to be handled
/// (see ErrorHandler.ErrorHandle).
/// </summary>
public class ServerError
{
	public int errorCode;
	public string title;
	public string message;
	public ErrorHandler.ErrorHandle errorHandleCode;

	public ServerError(int errorCode, string title, string message, ErrorHandler.ErrorHandle errorHandleCode)
	{
		this.errorCode = errorCode;
		this.title = title;
		this.message = message;
		this.errorHandleCode = errorHandleCode;
	}
}
