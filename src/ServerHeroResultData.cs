using System;
using System.Collections.Generic;

/// <summary>The level and exp of a team hero before and after a battle.</summary>
[Serializable]
public class ServerHeroResultData
{
	public int bagID;
	public int cardID;
	public int fromLevel;
	public int toLevel;
	public int fromExp;
	public int toExp;
}
