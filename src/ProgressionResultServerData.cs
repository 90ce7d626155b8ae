using System;
using System.Collections.Generic;

/// <summary>The outcome of a power-up (hero or equipment fuse, break): how well it went and what changed.</summary>
[Serializable]
public class ProgressionResultServerData
{
	public enum ProgressionType
	{
		FAILED,
		SUCCESS,
		BIG_SUCCESS,
		SUPER_SUCCESS
	}

	public ProgressionType type;
	public int bagID;
	public int equipBagID;
	public float expGain;
	public int fromLevel;
	public int toLevel;

	public static ProgressionResultServerData Parse(ServerReturnResultData result)
	{
		ProgressionResultServerData data = new ProgressionResultServerData();
		if (result == null)
			return data;
		data.type = (ProgressionType)result.progressType;
		data.bagID = result.bagID;
		data.equipBagID = result.equipBagID;
		data.expGain = result.expGain;
		data.fromLevel = result.fromLevel;
		data.toLevel = result.toLevel;
		return data;
	}
}
