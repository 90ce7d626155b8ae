using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's event tracking (login steps, gacha draws, items used, level-ups). No analytics
/// service is linked: each event is logged and counted by name.
/// </summary>
public class Analytics
{
	static Analytics instance;

	public Dictionary<string, int> counts = new Dictionary<string, int>();

	public static Analytics GetInstance()
	{
		if (instance == null)
			instance = new Analytics();
		return instance;
	}

	void Track(string name)
	{
		int count;
		counts.TryGetValue(name, out count);
		counts[name] = count + 1;
		Debug.Log("[Analytics] " + name);
	}

	public void TrackStartLogin() { Track("start_login"); }
	public void TrackStartRenewToken() { Track("start_renew_token"); }
	public void TrackFinishedLogin() { Track("finished_login"); }

	/// <summary>Counted once per device: the first login after install.</summary>
	public void TrackFirstLogin()
	{
		if (PlayerPrefs.GetInt("AnalyticsFirstLogin", 0) != 0)
			return;
		PlayerPrefs.SetInt("AnalyticsFirstLogin", 1);
		Track("first_login");
	}

	public void TrackFinishedGacha(string category) { Track("gacha:" + category); }
	public void TrackItemUsed(Stage.RewardType type) { Track("item_used:" + type); }
	public void TrackPlayerLevelUp(int level) { Track("level_up:" + level); }
}
