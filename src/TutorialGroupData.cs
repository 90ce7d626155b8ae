using System;
using System.Collections.Generic;

/// <summary>A group of tutorial lessons.</summary>
[Serializable]
public class TutorialGroupData
{
	public int gid;
	public string name = string.Empty;
	public int order;
}
