using System;
using System.Collections.Generic;

/// <summary>A value of the server's config table.</summary>
[Serializable]
public class ConfigSyncData
{
	public string key = string.Empty;
	public string value = string.Empty;
}
