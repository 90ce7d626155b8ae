namespace DLC
{
	/// <summary>How a download is shown: a small indicator, or the full download screen.</summary>
	public enum DownloadType
	{
		SHORT_DOWNLOAD,
		LONG_DOWNLOAD
	}
}
