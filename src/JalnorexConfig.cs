/*
 * Static settings: a partner code, per-platform app identifiers, tracking, attribution, store and
 * ad network identifiers, and the places a video can be shown.
 */
using UnityEngine;

public class JalnorexConfig
{
	/// <summary>
	/// These are static fields rather than constants, so any code can reassign them at runtime and
	/// every later reader sees the new value.
	/// </summary>
	public static string PARTNER_CODE = "HEROESFLICK";

	//Android Google app ID
	public static string ANDROID_BUNDLE_ID = "com.seldenia.heroesflick";
	public static string ANDROID_GA_TRACKING_ID = "YOUR_ANDROID_GA_TRACKING_ID";

	//iPhone app ID
	public static string IPHONE_BUNDLE_ID = "com.seldenia.heroesflick";
	public static string IPHONE_GA_TRACKING_ID = "YOUR_IPHONE_GA_TRACKING_ID";

	//Other (WebPlayer, PSP, Wii etc)
	public static string OTHER_GA_TRACKING_ID = "YOUR_ANDROID_GA_TRACKING_ID";

	public static string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";
	public static string APPSFLYER_APPLE_APP_ID = "com.seldenia.heroesflick";
	public static string APPSFLYER_ANDROID_PACKAGE_NAME = "com.seldenia.heroesflick";

	public static string GOOGLE_PUBLIC_KEY = "YOUR_GOOGLE_PUBLIC_KEY";

	// Vungle
	public static string VUNGLE_IOS_APP_ID = "YOUR_VUNGLE_APP_ID";
	public static string VUNGLE_ANDROID_APP_ID = "YOUR_VUNGLE_APP_ID";

	// Adcolony
	public static string AD_COLONY_ANDROID_APP_ID = "YOUR_AD_COLONY_ANDROID_APP_ID";
	public static string AD_COLONY_IOS_APP_ID = "YOUR_AD_COLONY_IOS_APP_ID";
	public static string AD_COLONY_IOS_ZONE_ID = "YOUR_AD_COLONY_IOS_ZONE_ID";

	/// <summary>
	/// Numbering starts at 1 and each later member counts up by one, so STAGE_CLEAR is 2 and
	/// BATTLE_ITEM is 12; no member has the value 0.
	/// </summary>
	public enum VideoType
	{
		DAILY_LOGIN = 1,
		STAGE_CLEAR ,
		CHAPTER_CLEAR ,
		DIAMOND_GACHA ,
		PAL_GACHA ,
		DIAMOND_SHOP ,
		CONTINUE ,
		MYSTERY_BAG ,
		MAIN_SCREEN ,
		REBIRTH ,
		SLOTSHOP,
		BATTLE_ITEM 
	}
}
