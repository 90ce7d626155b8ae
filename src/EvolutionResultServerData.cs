using System;
using System.Collections.Generic;

/// <summary>The outcome of an evolution: the bag entry and the card it was and became.</summary>
[Serializable]
public class EvolutionResultServerData
{
	public int bagID;
	public int fromCardID;
	public int toCardID;

	public static EvolutionResultServerData Parse(ServerReturnResultData result)
	{
		EvolutionResultServerData data = new EvolutionResultServerData();
		if (result == null)
			return data;
		data.bagID = result.bagID;
		data.fromCardID = result.fromCardID;
		data.toCardID = result.toCardID;
		return data;
	}
}
