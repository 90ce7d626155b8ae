using System;

/// <summary>
/// One file shipped in StreamingAssets: its name and its path below the StreamingAssets folder,
/// starting with "/" (so Application.streamingAssetsPath + filePath is the full path).
/// </summary>
[Serializable]
public class StreamingAssetInfo
{
	public string fileName = string.Empty;
	public string filePath = string.Empty;

	public StreamingAssetInfo(string fileName, string filePath)
	{
		this.fileName = fileName;
		this.filePath = filePath;
	}
}
