using System;
using System.Collections.Generic;

/// <summary>
/// One player seat of a hunting room, read from an entry of the room's "users" list: who sits
/// there, the heroes brought, the points made and whether the player has moved this round.
/// </summary>
[Serializable]
public class HunterUserData
{
	public int userID;
	public string name;
	public int baseID;
	public int point;
	public bool moved;
	public bool midJoin;
	public bool isKicked;
	public List<BattleHeroServerData> stageHero = new List<BattleHeroServerData>();

	public HunterUserData()
	{
		name = string.Empty;
	}

	public HunterUserData(Dictionary<string, object> dict) : this()
	{
		if (dict == null)
		{
			return;
		}
		userID = Parser.JsonParse<int>(dict.ContainsKey("userID") ? dict["userID"] : null);
		if (dict.ContainsKey("name") && dict["name"] != null)
		{
			name = dict["name"].ToString();
		}
		baseID = Parser.JsonParse<int>(dict.ContainsKey("baseID") ? dict["baseID"] : null);
		point = Parser.JsonParse<int>(dict.ContainsKey("point") ? dict["point"] : null);
		moved = Parser.JsonParse<bool>(dict.ContainsKey("moved") ? dict["moved"] : null);
		midJoin = Parser.JsonParse<bool>(dict.ContainsKey("midJoin") ? dict["midJoin"] : null);
		isKicked = Parser.JsonParse<bool>(dict.ContainsKey("isKicked") ? dict["isKicked"] : null);
		List<object> heroes = dict.ContainsKey("stageHero") ? dict["stageHero"] as List<object> : null;
		if (heroes != null)
		{
			for (int i = 0; i < heroes.Count; i++)
			{
				Dictionary<string, object> hero = heroes[i] as Dictionary<string, object>;
				if (hero != null)
				{
					stageHero.Add(BattleHeroServerData.Parse(hero));
				}
			}
		}
	}
}
