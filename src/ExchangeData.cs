using System;
using System.Collections.Generic;

/// <summary>A trade of the exchange shop: what it gives (card, equipment or other reward) for which materials.</summary>
[Serializable]
public class ExchangeData
{
	public int exchangeID;
	public Stage.RewardType type;
	public int value;
	public int amount = 1;
	public BagHeroes card;
	public EquipBagSyncData equipment;
	public List<int> materialCards = new List<int>();
	public List<int> materialEquipments = new List<int>();
	public int times;
}
