/*
 * Holds one equipment row with its stats, skill, level range and the cards wearing it. It is
 * filled either through the constructor or by serialization. The derived properties translate the
 * name and parse getDate again on every read. Clone gives a copy whose cards list can change
 * without affecting the original.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// An equipment: a row of the player's equipment bag (equipBagID &gt; 0) or of the equipment
/// table at a level (equipBagID 0).
/// </summary>
[Serializable]
public class EquipBagSyncData
{
	public int equipBagID;
	public int userID;
	public int equipmentID;
	public int equipmentNo;
	public string fullName = string.Empty;
	public string fullDescription = string.Empty;
	public string origName = string.Empty;
	public string origDescription = string.Empty;
	public string param = string.Empty;
	public int hp;
	public int def;
	public int atk;
	public int rcv;
	public SkillSyncData skill;
	public float critical;
	public int sellPrice;
	public int resourceID;
	public int type;
	public float value;
	public int rarity;
	/// <summary>
	/// level, minLevel and maxLevel start at 1, not 0, for rows that never set them.
	/// </summary>
	public int level = 1;
	public bool favourite;
	public bool isEquipped;
	// Position of the wearer in its team (0: not worn).
	public int teamOrder;
	public int minLevel = 1;
	public int maxLevel = 1;
	public string getDate = string.Empty;
	// The cards (bag ids) wearing it.
	public List<int> cards = new List<int>();
	public bool isNew;
	// A wild card stands in for any equipment as fuse material.
	public bool isWildCard;

	public EquipBagSyncData()
	{
	}

	/// <summary>
	/// userID, isNew and isWildCard are not parameters and keep their defaults of 0 and false.
	/// </summary>
	public EquipBagSyncData(int equipBagID, int equipmentID, int equipmentNo, string fullName, string fullDescription,
		string origName, string origDescription, string param, int hp, int def, int atk, int rcv, SkillSyncData skill,
		float critical, int sellPrice, int resourceID, int type, float value, int rarity, int level, bool favourite,
		bool isEquipped, int teamOrder, int minLevel, int maxLevel, string getDate, List<int> cards)
	{
		this.equipBagID = equipBagID;
		this.equipmentID = equipmentID;
		this.equipmentNo = equipmentNo;
		this.fullName = fullName;
		this.fullDescription = fullDescription;
		this.origName = origName;
		this.origDescription = origDescription;
		this.param = param;
		this.hp = hp;
		this.def = def;
		this.atk = atk;
		this.rcv = rcv;
		this.skill = skill;
		this.critical = critical;
		this.sellPrice = sellPrice;
		this.resourceID = resourceID;
		this.type = type;
		this.value = value;
		this.rarity = rarity;
		this.level = level;
		this.favourite = favourite;
		this.isEquipped = isEquipped;
		this.teamOrder = teamOrder;
		this.minLevel = minLevel;
		this.maxLevel = maxLevel;
		this.getDate = getDate;
		// A null cards list becomes empty, so readers and Clone can rely on a list.
		this.cards = cards ?? new List<int>();
	}

	public bool isFavourite { get { return favourite; } }


	/// <summary>
	/// getDate is converted again on each access, so callers in loops may want to keep the result.
	/// </summary>
	public DateTime getDateTime { get { return getDate.GetConvertFromString(); } }

	public string translatedName { get { return StringDefine.Translate(fullName); } }

	public EquipBagSyncData Clone()
	{
		// MemberwiseClone copies fields shallowly, so the skill object stays shared with the
		// original; only cards gets a new list.
		EquipBagSyncData copy = (EquipBagSyncData)MemberwiseClone();
		copy.cards = new List<int>(cards ?? new List<int>());
		return copy;
	}
}
