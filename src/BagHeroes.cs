using System;
using System.Collections.Generic;
using static Coins;
using static BattleDefine;

/// <summary>
/// A hero card: a row of the player's bag (bagID &gt; 0) or of the card table (bagID 0, the card
/// at a level). Stats are the card's at its level; boosts, breaks and skill level are the bag
/// entry's own.
/// </summary>
[Serializable]
public class BagHeroes
{
	/// <summary>Per-card settings.</summary>
	[Serializable]
	public class Parameters
	{
		// Attack reach of the hero's attack type (first and second value).
		public float aoeRange1;
		public float aoeRange2;
		// The hero must be skilled up (not fed) as material.
		public bool skillUp;
	}

	public int bagID;
	public int userID;
	public int cardID;
	public int cardNo;
	public string name = string.Empty;
	public string description = string.Empty;
	public int rarity;
	public int level = 1;
	public int maxLevel = 1;
	public int exp;
	// Exp this hero gives when fed to another.
	public int feedExp;
	public int cost;
	public int sellPrice;
	public int hp;
	public int atk;
	public int def;
	public int rcv;
	public Nature.Element element;
	public Coins.AttackType aoeType;
	public Race race;
	public CoinSize size;
	// Power-up boosts: points added to each stat, times each was boosted, and the cap.
	public int boostHp;
	public int boostAtk;
	public int boostDef;
	public int boostRcv;
	public int boosted;
	public int boostedHp;
	public int boostedAtk;
	public int boostedDef;
	public int boostedRcv;
	public int maxBoost;
	// Limit breaks done, and whether the card can be broken further.
	public int breaked;
	public bool @break;
	public int skillLevel = 1;
	public int maxSkillLevel = 1;
	public bool skillUp;
	public bool favourite;
	public bool @lock;
	public bool hasTeam;
	public bool isNew;
	public List<int> teamIDs = new List<int>();
	public string getDate = string.Empty;
	public Parameters parameters = new Parameters();
	public List<SkillSyncData> skills = new List<SkillSyncData>();
	public List<EquipBagSyncData> equips = new List<EquipBagSyncData>();
	public List<EquipBagSyncData> equipment = new List<EquipBagSyncData>();

	// Filled in by the runtime tables from the DB (see RuntimeHeroData).
	[NonSerialized]
	public Team team;
	[NonSerialized]
	public bool haveEvo;
	[NonSerialized]
	public bool isExtraDataSetup;

	public bool isFavourite { get { return favourite; } }

	public DateTime getDateTime { get { return getDate.GetConvertFromString(); } }

	public string translatedName { get { return StringDefine.Translate(name); } }
	public string translatedDescription { get { return StringDefine.Translate(description); } }

	/// <summary>A copy of this row (lists copied, their items shared).</summary>
	public BagHeroes Clone()
	{
		BagHeroes copy = (BagHeroes)MemberwiseClone();
		copy.teamIDs = new List<int>(teamIDs ?? new List<int>());
		copy.skills = new List<SkillSyncData>(skills ?? new List<SkillSyncData>());
		copy.equips = new List<EquipBagSyncData>(equips ?? new List<EquipBagSyncData>());
		copy.equipment = new List<EquipBagSyncData>(equipment ?? new List<EquipBagSyncData>());
		return copy;
	}
}
