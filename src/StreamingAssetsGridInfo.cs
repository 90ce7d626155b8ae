using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The list of the files shipped in StreamingAssets, for copying them out (PreDownload).
/// </summary>
public static class StreamingAssetsGridInfo
{
	/// <summary>
	/// Every file below Application.streamingAssetsPath, in path order, with its path relative to
	/// that folder written with "/" and a leading "/". A missing folder gives an empty list.
	/// </summary>
	public static List<StreamingAssetInfo> GetStreamingAssetInfoList()
	{
		List<StreamingAssetInfo> list = new List<StreamingAssetInfo>();
		string root = Application.streamingAssetsPath;
		if (!Directory.Exists(root))
			return list;

		List<string> files = new List<string>(Directory.GetFiles(root, "*", SearchOption.AllDirectories));
		files.Sort(System.StringComparer.Ordinal);
		foreach (string file in files)
		{
			string relative = Path.GetRelativePath(root, file).Replace("\\", "/");
			list.Add(new StreamingAssetInfo(Path.GetFileName(file), "/" + relative));
		}
		return list;
	}
}
