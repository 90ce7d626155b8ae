using System;

/// <summary>
/// Flags of a hero for list filters: its element, attack type and race, one flag each, and
/// groups of flags (GROUP_*) to test a hero against.
/// </summary>
[Flags]
public enum HeroFilter
{
	NO = 0,

	ELEMENTS_WATER = 1 << 0,
	ELEMENTS_FIRE = 1 << 1,
	ELEMENTS_WOOD = 1 << 2,
	ELEMENTS_LIGHT = 1 << 3,
	ELEMENTS_DARK = 1 << 4,

	AOE_MELEE = 1 << 5,
	AOE_RANGE = 1 << 6,
	AOE_MAGE = 1 << 7,

	RACE_MYTHICAL = 1 << 8,
	RACE_LEGEND = 1 << 9,
	RACE_HERO = 1 << 10,
	RACE_CHAOS = 1 << 11,
	RACE_GROUP = 1 << 12,
	RACE_WILD = 1 << 13,
	RACE_EXP = 1 << 14,
	RACE_EVO = 1 << 15,
	RACE_STA = 1 << 16,
	RACE_GOLD = 1 << 17,

	GROUP_ELEMENT = ELEMENTS_WATER | ELEMENTS_FIRE | ELEMENTS_WOOD | ELEMENTS_LIGHT | ELEMENTS_DARK,
	GROUP_AOE = AOE_MELEE | AOE_RANGE | AOE_MAGE,
	GROUP_RACE = RACE_MYTHICAL | RACE_LEGEND | RACE_HERO | RACE_CHAOS | RACE_GROUP | RACE_WILD | RACE_EXP | RACE_EVO | RACE_STA | RACE_GOLD,

	// Material races (exp, evolution, stamina and gold units) have no skill to raise.
	GROUP_CANNOT_SKILLUP = RACE_EXP | RACE_EVO | RACE_STA | RACE_GOLD,
	// Heroes that can be fed to another in an upgrade: every race but evolution and gold units.
	GROUP_EAT_FOR_UPGRADE = RACE_MYTHICAL | RACE_LEGEND | RACE_HERO | RACE_CHAOS | RACE_GROUP | RACE_WILD | RACE_EXP | RACE_STA,
}
