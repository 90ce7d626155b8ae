/*
 * Keeps one static key-to-text dictionary shared by every caller. Parse merges into it rather than
 * replacing it: a key in the new data overwrites its text, a key missing from the new data keeps
 * its old text, and a null value is skipped. So Clear has to run first when loading another
 * language. Each named property calls Translate on every read, so its text follows the table with
 * nothing cached.
 */
using System.Collections.Generic;

/// <summary>
/// The localized string table. Parse loads the table downloaded for the current language (key to
/// text); Clear empties it before a language switch. Each named string below is looked up by its
/// own name as key, and a key missing from the table reads as the key itself.
/// </summary>
public static class StringDefine
{
	/// <summary>
	/// Starts empty, so until Parse has run every lookup returns its key.
	/// </summary>
	static Dictionary<string, string> table = new Dictionary<string, string>();

	/// <summary>
	/// Non-string values are stored by ToString, so {"OK": 5} stores "5". A null data argument
	/// leaves the table as it was.
	/// </summary>
	public static void Parse(Dictionary<string, object> data)
	{
		if (data == null)
			return;
		foreach (KeyValuePair<string, object> pair in data)
		{
			if (pair.Value != null)
				table[pair.Key] = pair.Value.ToString();
		}
	}

	/// <summary>
	/// Empties the shared table in place, so every property and Translate call falls back to
	/// returning its key until Parse loads new text.
	/// </summary>
	public static void Clear()
	{
		table.Clear();
	}

	/// <summary>
	/// Lets a caller tell a real entry from the key fallback that Translate gives. A null key is
	/// reported as missing instead of throwing.
	/// </summary>
	public static bool Has(string key)
	{
		return key != null && table.ContainsKey(key);
	}

	/// <summary>The text for key in the current language, or the key itself when it has none.</summary>
	public static string Translate(string key)
	{
		// A null key gives an empty string and an empty key gives itself, so Translate never
		// returns null and never looks either up.
		if (string.IsNullOrEmpty(key))
			return key ?? string.Empty;
		string text;
		// Example: before Parse, Translate("BACK") returns "BACK"; after Parse with {"BACK":
		// "Return"} it returns "Return".
		return table.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>A player's name as highlighted inside a sentence (rich text).</summary>
	public static string GetNameHighlight(string name)
	{
		// Wraps the name in a Unity rich-text color tag. A null name gives just the tags, since
		// concatenation treats null as empty.
		return "<color=#ffd200>" + name + "</color>";
	}

	/// <summary>A gained amount as highlighted inside a sentence (rich text).</summary>
	public static string GetGainHighlight(string gain)
	{
		// Wraps the text in a tag the same way as GetNameHighlight, with another color; the caller
		// formats the amount into a string first.
		return "<color=#7cff4f>" + gain + "</color>";
	}

	/// <summary>
	/// The string literal, not the property name, is the key looked up. Renaming a property leaves
	/// its key alone unless the literal is changed too.
	/// </summary>
	public static string ACHIEVEMENT_COLLECTED { get { return Translate("ACHIEVEMENT_COLLECTED"); } }
	public static string ACHIEVEMENT_COMPLETED { get { return Translate("ACHIEVEMENT_COMPLETED"); } }
	public static string ACHIEVEMENT_PROGRESS { get { return Translate("ACHIEVEMENT_PROGRESS"); } }
	public static string ACHIEVEMENT_TYPE_ACHIE { get { return Translate("ACHIEVEMENT_TYPE_ACHIE"); } }
	public static string ACHIEVEMENT_TYPE_PROGRESS { get { return Translate("ACHIEVEMENT_TYPE_PROGRESS"); } }
	public static string ACHIEVEMENT_TYPE_STORY { get { return Translate("ACHIEVEMENT_TYPE_STORY"); } }
	public static string BACK { get { return Translate("BACK"); } }
	public static string BATTLE_START { get { return Translate("BATTLE_START"); } }
	public static string GACHA_RESULT_TEXT { get { return Translate("GACHA_RESULT_TEXT"); } }
	public static string GIFT_MESSAGE { get { return Translate("GIFT_MESSAGE"); } }
	public static string GIFT_REWARD_POPUP_TITLE { get { return Translate("GIFT_REWARD_POPUP_TITLE"); } }
	/// <summary>
	/// The notice keys come in TITLE and CONTENT pairs; a pair missing from the table shows both
	/// raw keys.
	/// </summary>
	public static string NOTICE_14_DAYS_LOGIN_CONTENT { get { return Translate("NOTICE_14_DAYS_LOGIN_CONTENT"); } }
	public static string NOTICE_14_DAYS_LOGIN_TITLE { get { return Translate("NOTICE_14_DAYS_LOGIN_TITLE"); } }
	public static string NOTICE_30_DAYS_LOGIN_CONTENT { get { return Translate("NOTICE_30_DAYS_LOGIN_CONTENT"); } }
	public static string NOTICE_30_DAYS_LOGIN_TITLE { get { return Translate("NOTICE_30_DAYS_LOGIN_TITLE"); } }
	public static string NOTICE_3_DAYS_LOGIN_CONTENT { get { return Translate("NOTICE_3_DAYS_LOGIN_CONTENT"); } }
	public static string NOTICE_3_DAYS_LOGIN_TITLE { get { return Translate("NOTICE_3_DAYS_LOGIN_TITLE"); } }
	public static string NOTICE_7_DAYS_LOGIN_CONTENT { get { return Translate("NOTICE_7_DAYS_LOGIN_CONTENT"); } }
	public static string NOTICE_7_DAYS_LOGIN_TITLE { get { return Translate("NOTICE_7_DAYS_LOGIN_TITLE"); } }
	public static string NOTICE_AP_FULL_CONTENT { get { return Translate("NOTICE_AP_FULL_CONTENT"); } }
	public static string NOTICE_AP_FULL_TITLE { get { return Translate("NOTICE_AP_FULL_TITLE"); } }
	public static string NOTICE_EXPLORE_COMPLETED_CONTENT { get { return Translate("NOTICE_EXPLORE_COMPLETED_CONTENT"); } }
	public static string NOTICE_EXPLORE_COMPLETED_TITLE { get { return Translate("NOTICE_EXPLORE_COMPLETED_TITLE"); } }
	public static string NOTICE_SPECIAL_EVENT_LAST_CONTENT { get { return Translate("NOTICE_SPECIAL_EVENT_LAST_CONTENT"); } }
	public static string NOTICE_SPECIAL_EVENT_LAST_TITLE { get { return Translate("NOTICE_SPECIAL_EVENT_LAST_TITLE"); } }
	public static string NOTICE_SPECIAL_EVENT_START_CONTENT { get { return Translate("NOTICE_SPECIAL_EVENT_START_CONTENT"); } }
	public static string NOTICE_SPECIAL_EVENT_START_TITLE { get { return Translate("NOTICE_SPECIAL_EVENT_START_TITLE"); } }
	public static string NOT_ENOUGH_DISK_SPACE { get { return Translate("NOT_ENOUGH_DISK_SPACE"); } }
	public static string OK { get { return Translate("OK"); } }
	/// <summary>
	/// Each of these does a fresh lookup on every read, so a caller that stores the result keeps
	/// the old language after a switch.
	/// </summary>
	public static string QUANTIFIER1 { get { return Translate("QUANTIFIER1"); } }
	public static string QUANTIFIER2 { get { return Translate("QUANTIFIER2"); } }
	public static string QUANTIFIER3 { get { return Translate("QUANTIFIER3"); } }
	public static string QUANTIFIER4 { get { return Translate("QUANTIFIER4"); } }
	/// <summary>
	/// The reward description and title keys follow the same fallback: with no entry, the key text
	/// itself is returned.
	/// </summary>
	public static string REWARD_DESCRIPTION_ACHIEVEMENT { get { return Translate("REWARD_DESCRIPTION_ACHIEVEMENT"); } }
	public static string REWARD_DESCRIPTION_STAGE_REWARD { get { return Translate("REWARD_DESCRIPTION_STAGE_REWARD"); } }
	public static string REWARD_TITLE_STAGE_REWARD { get { return Translate("REWARD_TITLE_STAGE_REWARD"); } }
	/// <summary>
	/// A sorting key absent from the downloaded table shows up on screen as the raw key text.
	/// </summary>
	public static string SORTING_ACTIVE { get { return Translate("SORTING_ACTIVE"); } }
	public static string SORTING_ADDED { get { return Translate("SORTING_ADDED"); } }
	public static string SORTING_AOE_TYPE { get { return Translate("SORTING_AOE_TYPE"); } }
	public static string SORTING_ATK { get { return Translate("SORTING_ATK"); } }
	public static string SORTING_COST { get { return Translate("SORTING_COST"); } }
	public static string SORTING_DEF { get { return Translate("SORTING_DEF"); } }
	public static string SORTING_ELEMENT { get { return Translate("SORTING_ELEMENT"); } }
	public static string SORTING_EVO { get { return Translate("SORTING_EVO"); } }
	public static string SORTING_FAV { get { return Translate("SORTING_FAV"); } }
	public static string SORTING_FEED_EXP { get { return Translate("SORTING_FEED_EXP"); } }
	public static string SORTING_FRIEND { get { return Translate("SORTING_FRIEND"); } }
	public static string SORTING_GET { get { return Translate("SORTING_GET"); } }
	public static string SORTING_HP { get { return Translate("SORTING_HP"); } }
	public static string SORTING_LATEST { get { return Translate("SORTING_LATEST"); } }
	public static string SORTING_LEVEL { get { return Translate("SORTING_LEVEL"); } }
	public static string SORTING_NUM { get { return Translate("SORTING_NUM"); } }
	public static string SORTING_RACE { get { return Translate("SORTING_RACE"); } }
	public static string SORTING_RANK { get { return Translate("SORTING_RANK"); } }
	public static string SORTING_RARE { get { return Translate("SORTING_RARE"); } }
	public static string SORTING_RCV { get { return Translate("SORTING_RCV"); } }
	public static string SORTING_SELL_COIN { get { return Translate("SORTING_SELL_COIN"); } }
	public static string SORTING_SIZE { get { return Translate("SORTING_SIZE"); } }
	public static string SORTING_TEAM { get { return Translate("SORTING_TEAM"); } }
	public static string SORTING_USE { get { return Translate("SORTING_USE"); } }
	/// <summary>
	/// Status keys are looked up by their exact spelling, so the table entries must match each
	/// literal letter for letter.
	/// </summary>
	public static string STATUS_ATK_DOWN { get { return Translate("STATUS_ATK_DOWN"); } }
	public static string STATUS_ATK_UP { get { return Translate("STATUS_ATK_UP"); } }
	public static string STATUS_BUG { get { return Translate("STATUS_BUG"); } }
	public static string STATUS_CRI_UP { get { return Translate("STATUS_CRI_UP"); } }
	public static string STATUS_DARK_STOP { get { return Translate("STATUS_DARK_STOP"); } }
	public static string STATUS_DEF_DOWN { get { return Translate("STATUS_DEF_DOWN"); } }
	public static string STATUS_DEF_UP { get { return Translate("STATUS_DEF_UP"); } }
	public static string STATUS_DMG_DOWN { get { return Translate("STATUS_DMG_DOWN"); } }
	public static string STATUS_FIRE { get { return Translate("STATUS_FIRE"); } }
	public static string STATUS_FLOWER { get { return Translate("STATUS_FLOWER"); } }
	public static string STATUS_FROZEN { get { return Translate("STATUS_FROZEN"); } }
	public static string STATUS_LIGHT_STOP { get { return Translate("STATUS_LIGHT_STOP"); } }
	public static string STATUS_MARKING_DARK { get { return Translate("STATUS_MARKING_DARK"); } }
	public static string STATUS_MARKING_FIRE { get { return Translate("STATUS_MARKING_FIRE"); } }
	public static string STATUS_MARKING_LIGHT { get { return Translate("STATUS_MARKING_LIGHT"); } }
	public static string STATUS_MARKING_WATER { get { return Translate("STATUS_MARKING_WATER"); } }
	public static string STATUS_MARKING_WOOD { get { return Translate("STATUS_MARKING_WOOD"); } }
	public static string STATUS_MISS_ATTACK { get { return Translate("STATUS_MISS_ATTACK"); } }
	public static string STATUS_NO_DMG { get { return Translate("STATUS_NO_DMG"); } }
	public static string STATUS_POSION { get { return Translate("STATUS_POSION"); } }
	public static string STATUS_STOP { get { return Translate("STATUS_STOP"); } }
	public static string STATUS_STUN { get { return Translate("STATUS_STUN"); } }
	public static string STATUS_UNKNOWN { get { return Translate("STATUS_UNKNOWN"); } }
	public static string TITLE_ACHIEVEMENTS { get { return Translate("TITLE_ACHIEVEMENTS"); } }
}
