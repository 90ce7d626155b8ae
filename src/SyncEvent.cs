using System.Collections;

/// <summary>
/// Announces data synced from the server. SYNC_DONE carries the applied SyncReturnData as
/// arguments["result"]; SYNC_USER_INFO follows a change of the user's info; SYNC_VERSION carries
/// arguments["version"].
/// </summary>
public class SyncEvent : CustomEvent
{
	public const string SYNC_DONE = "SYNC_DONE";
	public const string SYNC_USER_INFO = "SYNC_USER_INFO";
	public const string SYNC_VERSION = "SYNC_VERSION";

	public SyncEvent(string type, Hashtable arguments = null) : base(type, arguments)
	{
	}
}
