using System;
using System.Collections.Generic;

/// <summary>
/// The player as the menus show it: level, exp, currencies, stamina, slots. Filled from the user
/// row of the local DB (ServerConnection.LoadPlayerInfo). playerInfoValueDict holds every amount by
/// its currency name, for the wallets of MainUIConfig.
/// </summary>
public class PlayerProfile
{
	public int userId;
	public string username = string.Empty;
	public string nickname = string.Empty;
	public int currentLevel = 1;
	public int currentExp;
	public int nextExp;
	public int coin;
	public int diamond;
	public int currentStamina;
	public int maxStamina;
	public int cost;
	public int heroSlot;
	public int equipSlot;
	public int friendSlot;
	public int ingameBase;
	public int passTutorial;
	public Dictionary<string, long> playerInfoValueDict = new Dictionary<string, long>();

	public void Load(UserSyncData user)
	{
		userId = user.userID;
		username = user.name ?? string.Empty;
		nickname = user.nickname ?? string.Empty;
		currentLevel = user.level;
		currentExp = user.exp;
		nextExp = user.nextExp;
		coin = user.coin;
		diamond = user.diamond;
		currentStamina = user.ap;
		maxStamina = user.maxAp;
		cost = user.cost;
		heroSlot = user.heroSlot;
		equipSlot = user.equipSlot;
		friendSlot = user.friendSlot;
		ingameBase = user.ingameBase;
		passTutorial = user.passTutorial;

		playerInfoValueDict = new Dictionary<string, long>();
		playerInfoValueDict["coin"] = user.coin;
		playerInfoValueDict["diamond"] = user.diamond;
		playerInfoValueDict["exp"] = user.exp;
		playerInfoValueDict["palPoint"] = user.palPoint;
		playerInfoValueDict["currentStamina"] = user.ap;
		playerInfoValueDict["candy"] = user.candy;
		if (user.items != null)
		{
			foreach (UserSyncData.ItemCount item in user.items)
			{
				if (item != null && !string.IsNullOrEmpty(item.name))
					playerInfoValueDict[item.name] = item.count;
			}
		}
	}
}
