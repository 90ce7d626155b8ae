using UnityEngine;

/// <summary>
/// Stage definitions shared by the battle and the stage data: tile, props, reward, restriction
/// and area kinds, and the damage of a lava tile.
/// </summary>
public class Stage
{
	/// <summary>
	/// Damage a unit takes for each round it ends on a lava tile.
	/// </summary>
	public const float LavaDamage = 100f;

	public enum TileType
	{
		EMPTY = 0,
		GRASS,
		SAND,
		WOOD_PLANK,
		LINOLEUM,
		SLATE,
		SEA,
		CAVE,
		LAVA,
		UWANT,
		ICE,
	}

	public enum PropsType
	{
		NO = 0,
		MOVE_BLOCK,
		MOVE_DOOR,
		DESTROY_OBSTACLE,
		BUG_DAMAGE_CIRCLE_SWITCH,
		CANNON,
		HERO_NPC,
		EMPTY_POINT,
		TRANSLATE_POINT_CONTROLLER,
		ICE_BLOCK_CONTROLLER,
	}

	public enum FunctionalAreaType
	{
		NONE = 0,
		ATTACK_UP,
		DEFENSE_BUFF,
		HEALING,
		POISON,
		CACTUS,
		ELEMENT_ATTACK_UP_HEAL,
		ELEMENT_DAMAGE_DOWN_HEAL,
		SIXSTARCIRCLE,
		SIXSTARCIRCLEPROPS,
	}

	public enum RewardType
	{
		NO = 0,
		COINS,
		DIAMOND,
		ENERGY,
		HERO,
		EQUIPMENT,
		CANDY,
		EXPLORERKEY,
		MYSTERYBAG,
		REBIRTH,
		TIMESTICKET,
		ENERGYTICKET,
		BOMBTICKET,
		HP,
		SP,
		SHIELD,
		TITLE,

		BOMB_TICKET = BOMBTICKET,
	}

	public enum RankRewardType
	{
		NO = 0,
		DAILY,
		WEEKLY,
	}

	public enum StageType
	{
		NO = 0,
		PERIOD,
		DAILY,
		DAILYPERIOD,
	}

	public enum StageStatus
	{
		CLOSE = 0,
		OPEN,
	}

	public enum StageRestrictionType
	{
		NO = 0,
		ELEMENT,
		RACE,
		AOE_TYPE,
		SIZE,
		MIN_TOTAL_COST,
		MAX_TOTAL_COST,
		MIN_TOTAL_LEVEL,
		MAX_TOTAL_LEVEL,
		MIN_USER_LEVEL,
		MAX_USER_LEVEL,
	}

	public enum SpawnType
	{
		DEFAULT = 0,
	}

	public enum WaveType
	{
		BY_TURN = 0,
	}
}
