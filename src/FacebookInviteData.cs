using System;
using System.Collections.Generic;

/// <summary>A Facebook friend invited (or not yet) to the game.</summary>
[Serializable]
public class FacebookInviteData
{
	public string fbID = string.Empty;
	public string name = string.Empty;
	public bool invited;
	public string inviteDate = string.Empty;
}
