using System;
using System.Collections.Generic;

/// <summary>The evolution of a card: the card it becomes, at which level, and with what.</summary>
[Serializable]
public class CardEvolutionSyncData
{
	public int cardID;
	public int toCardID;
	public int requireLevel;
	public int money;
	public List<int> materials = new List<int>();
}
