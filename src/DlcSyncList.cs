using System;

/// <summary>The local download index as stored in its file: one entry per stored file.</summary>
[Serializable]
public class DlcSyncList
{
	public DlcSyncData[] syncList = new DlcSyncData[0];
}
