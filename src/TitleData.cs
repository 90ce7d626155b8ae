using System;
using System.Collections.Generic;

/// <summary>A player title: a row of the title table.</summary>
[Serializable]
public class TitleData
{
	public int titleID;
	public string title = string.Empty;

	public TitleData()
	{
	}

	public TitleData(int titleID, string title)
	{
		this.titleID = titleID;
		this.title = title;
	}

	public string translatedTitle { get { return StringDefine.Translate(title); } }
}
