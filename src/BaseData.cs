using System;
using System.Collections.Generic;

/// <summary>A coin base (the look of a hero coin's base): a row of the base table.</summary>
[Serializable]
public class BaseData
{
	public int baseID;
	public string @base = string.Empty;

	public BaseData()
	{
	}

	public BaseData(int baseID, string baseName)
	{
		this.baseID = baseID;
		this.@base = baseName;
	}

	public string translatedBase { get { return StringDefine.Translate(@base); } }
}
