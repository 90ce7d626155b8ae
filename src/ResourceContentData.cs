using System;
using System.Collections.Generic;

/// <summary>A downloadable file: its pack, version, size and platform.</summary>
[Serializable]
public class ResourceContentData
{
	public int resourceID;
	public int packID;
	public string file = string.Empty;
	public int version;
	public int size;
	public string platform = "common";
	// The language of a language pack file (empty: every language).
	public string language = string.Empty;
}
