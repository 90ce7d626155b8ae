using System;
using System.Collections.Generic;

/// <summary>An entry of the local download index: a file and where (md5 name) it is stored.</summary>
[Serializable]
public class DlcSyncData
{
	public string file = string.Empty;
	public string filePath = string.Empty;
	public int version;
	public AssetBundleController.AssetType type;
}
