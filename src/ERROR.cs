/// <summary>Client error codes named by what went wrong with a reply.</summary>
public static class ERROR
{
	// The reply could not be read as JSON (the same code ServerConnection.Parse puts on it).
	public const int JSON_PARSING_ERROR = 2003;
	// The reply parsed but lacked the data the call returns.
	public const int DATA_NOT_FOUND = 1002;
}
