/// <summary>Kinds used by the menus.</summary>
public static class UIDefine
{
	/// <summary>The sort orders of hero, equipment and friend lists.</summary>
	public enum ListOrder
	{
		NO = 0,
		LATEST,
		GET,
		ADDED,
		LEVEL,
		RARE,
		RANK,
		COST,
		HP,
		ATK,
		DEF,
		RCV,
		SIZE,
		ELEMENT,
		RACE,
		AOE_TYPE,
		EVO,
		FAV,
		FEED_EXP,
		SELL_COIN,
		TEAM,
		FRIEND,
		ACTIVE,
		USE,
		NUM
	}

	/// <summary>Special features a stage can have, shown in its info.</summary>
	public enum StageFeatureType
	{
		NONE = 0,
		DOUBLE_COINS,
		DOUBLE_EXP,
		DOUBLE_DROP,
		CLEAN
	}
}
