/// <summary>
/// Client-side error codes, passed to ErrorHandler.ErrorHandling like the server's own codes.
/// </summary>
public static class GameStringCode
{
	// No reply (or no readable reply) came back from the server.
	public const int ERROR_SERVER_CONNECTION_FAILED = 1005;
	// The server could not process the submitted data; the saved copy cannot be replayed.
	public const int ERROR_PROCESSING_ERROR = 2000;
	// The client log could not be written or sent.
	public const int ERROR_LOG_FAILED = 2005;
}
