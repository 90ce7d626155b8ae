using System;

/// <summary>
/// The player's part of a match (or other exp-giving) result: level and exp before and after.
/// </summary>
[Serializable]
public class ServerUserMatchResultData
{
	public int fromLevel;
	public int toLevel;
	public int fromExp;
	public int toExp;
}
