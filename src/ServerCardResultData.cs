using System;
using System.Collections.Generic;

/// <summary>A hero card a call gave (drawn, dropped, rewarded): the card, its level and bag entry, and "New" when the player did not own it before.</summary>
[Serializable]
public class ServerCardResultData
{
	public int bagID;
	public int cardID;
	public int level = 1;
	public string status = string.Empty;
}
