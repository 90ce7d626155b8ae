using System;
using System.Collections.Generic;

/// <summary>A set of downloadable files (the contents of one or more DLC packs).</summary>
[Serializable]
public class ResourceData
{
	public List<ResourceContentData> resourceData = new List<ResourceContentData>();

	public ResourceData()
	{
	}

	public ResourceData(List<ResourceContentData> resourceData)
	{
		this.resourceData = resourceData ?? new List<ResourceContentData>();
	}
}
