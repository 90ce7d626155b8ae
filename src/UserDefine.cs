/// <summary>Kinds the player's data is grouped by.</summary>
public static class UserDefine
{
	/// <summary>The tabs of the achievement list.</summary>
	public enum AchievementGroup
	{
		ACHIEVEMENT = 1,
		PROGRESS,
		STORY
	}

	/// <summary>What a price is paid in.</summary>
	public enum CurrencyType
	{
		NONE = 0,
		COIN,
		DIAMOND,
		PAL,
		CANDY,
		EXPLORER_TICKET,
		MYSTERY_TICKET,
		STAGETIMES_TICKET
	}
}
