/*
 * Builds one battle hero from a stage reply's JSON dictionary and holds it for the battle. Parse
 * first merges a nested "card" entry into the hero's own keys. It then reads each field through
 * the I, F and S helpers, which give defaults for missing or null keys. Skills, equipment,
 * positions and the carried-over team parameters are built by their own Parse methods. The
 * constructors fill every field directly and replace null lists with empty ones, so the list
 * fields are never null after either path.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// One hero of the battle team as the stage reply sends it ("stageHero", "stageFriend" and the
/// hunting users' heroes): card, stats, skills, equipment, start positions per map and the
/// team parameters of a resumed team.
/// </summary>
[Serializable]
public class BattleHeroServerData
{
	/// <summary>
	/// Team state carried over from an earlier battle: whether the hero already acted and the
	/// fraction of max SP it starts with.
	/// </summary>
	[Serializable]
	public class TeamParamData
	{
		public bool isActioned;
		public float startSP;

		public static TeamParamData Parse(object obj)
		{
			Dictionary<string, object> dict = obj as Dictionary<string, object>;
			// teamParam may arrive as a dictionary or as JSON text; an empty string, or text that
			// is not a JSON object, gives null.
			if (dict == null && obj is string && !string.IsNullOrEmpty((string)obj))
				dict = Json.Deserialize((string)obj) as Dictionary<string, object>;
			if (dict == null)
				return null;
			TeamParamData data = new TeamParamData();
			// A missing key leaves isActioned false and startSP at 0.
			if (dict.ContainsKey("isActioned"))
				data.isActioned = Convert.ToBoolean(dict["isActioned"]);
			if (dict.ContainsKey("startSP"))
				data.startSP = Convert.ToSingle(dict["startSP"]);
			return data;
		}
	}

	public int stageHeroID;
	public int cardID;
	public int teamID;
	public bool isFriend;
	public int level;
	public int rarity;
	public Nature.Element element;
	public string name = string.Empty;
	public string prefab = string.Empty;
	public int hp;
	public int atk;
	public int def;
	public int rcv;
	public int aoeType;
	public SkillServerData superskill;
	public int cost;
	public int race;
	public int size;
	public int bagID;
	public int heroNo;
	public float aoeRange;
	public float aoeRange2;
	public string param = string.Empty;
	public List<HeroPositionServerData> pos = new List<HeroPositionServerData>();
	public SkillServerData leaderskill;
	public TeamParamData teamParam;
	public List<SkillServerData> passiveskill = new List<SkillServerData>();
	public List<EquipmentsServerData> equipments = new List<EquipmentsServerData>();
	public BaseData baseData;
	public int baseID;

	/// <summary>
	/// The character number of the card (its pictures are char_NNNN).
	/// </summary>
	public int cardNo {
		get { return cardID; }
	}

	/// <summary>
	/// The start position on the first map.
	/// </summary>
	public float x {
		// Gives 0 when there are no positions or the first one is null, which Parse stores for
		// non-object entries.
		get { return pos != null && pos.Count > 0 && pos[0] != null ? pos[0].x : 0f; }
	}

	public float y {
		get { return pos != null && pos.Count > 0 && pos[0] != null ? pos[0].y : 0f; }
	}

	public BattleHeroServerData()
	{
	}

	public BattleHeroServerData(int stageHeroID, int cardID, int teamID, bool isFriend, int level, int rarity,
	                            Nature.Element element, string name, string prefab, int hp, int atk, int def, int rcv,
	                            int aoeType, SkillServerData superskill, int cost, int race, int size, int bagID,
	                            int heroNo, float aoeRange, float aoeRange2, string param,
	                            List<HeroPositionServerData> pos, SkillServerData leaderskill, TeamParamData teamParam,
	                            List<SkillServerData> passiveskill, List<EquipmentsServerData> equipments,
	                            BaseData baseData, int baseID)
	{
		this.stageHeroID = stageHeroID;
		this.cardID = cardID;
		this.teamID = teamID;
		this.isFriend = isFriend;
		this.level = level;
		this.rarity = rarity;
		this.element = element;
		this.name = name;
		this.prefab = prefab;
		this.hp = hp;
		this.atk = atk;
		this.def = def;
		this.rcv = rcv;
		this.aoeType = aoeType;
		this.superskill = superskill;
		this.cost = cost;
		this.race = race;
		this.size = size;
		this.bagID = bagID;
		this.heroNo = heroNo;
		this.aoeRange = aoeRange;
		this.aoeRange2 = aoeRange2;
		this.param = param;
		// Null lists become empty ones, so code that adds to them needs no null check.
		this.pos = pos ?? new List<HeroPositionServerData>();
		this.leaderskill = leaderskill;
		this.teamParam = teamParam;
		this.passiveskill = passiveskill ?? new List<SkillServerData>();
		this.equipments = equipments ?? new List<EquipmentsServerData>();
		this.baseData = baseData;
		this.baseID = baseID;
	}

	/// <summary>
	/// Gives def when the key is missing or holds null, so def doubles as the default for absent
	/// data.
	/// </summary>
	static int I(Dictionary<string, object> d, string key, int def = 0)
	{
		return d.ContainsKey(key) && d[key] != null ? Parser.JsonParse<int>(d[key]) : def;
	}

	static float F(Dictionary<string, object> d, string key)
	{
		return d.ContainsKey(key) && d[key] != null ? Parser.JsonParse<float>(d[key]) : 0f;
	}

	static string S(Dictionary<string, object> d, string key)
	{
		// Non-string values come back as their ToString text; missing or null values come back as
		// an empty string, never null.
		return d.ContainsKey(key) && d[key] != null ? d[key].ToString() : string.Empty;
	}

	/// <summary>
	/// Reads one hero object. Missing keys keep their zero values; the card id falls back to
	/// "heroNo" and the team id may sit in the first entry of "card" (as in stageFriend).
	/// </summary>
	public static BattleHeroServerData Parse(Dictionary<string, object> d)
	{
		BattleHeroServerData data = new BattleHeroServerData();
		if (d == null)
			return data;
		// When "card" is a non-empty list, its first element supplies the keys. The hero's other
		// keys are added only where the card lacks them, and the "card" key itself is dropped. For
		// example, card {teamID:3} with hero {teamID:1, level:5} reads as teamID 3, level 5.
		if (d.ContainsKey("card") && d["card"] is List<object> && ((List<object>)d["card"]).Count > 0) {
			Dictionary<string, object> card = ((List<object>)d["card"])[0] as Dictionary<string, object>;
			if (card != null) {
				// Built as a new dictionary, so the reply's card dictionary is left unchanged.
				Dictionary<string, object> merged = new Dictionary<string, object>(card);
				foreach (KeyValuePair<string, object> kv in d) {
					if (kv.Key != "card" && !merged.ContainsKey(kv.Key))
						merged[kv.Key] = kv.Value;
				}
				d = merged;
			}
		}
		data.stageHeroID = I(d, "stageHeroID");
		// Each of cardID and heroNo falls back to the other, so either key alone fills both. Only
		// heroNo 42 gives cardID 42 and heroNo 42.
		data.cardID = I(d, "cardID", I(d, "heroNo"));
		data.heroNo = I(d, "heroNo", data.cardID);
		data.teamID = I(d, "teamID");
		// isFriend is true only when the value parses to 1.
		data.isFriend = I(d, "isFriend") == 1;
		data.level = I(d, "level");
		data.rarity = I(d, "rarity");
		data.element = (Nature.Element)I(d, "element");
		data.name = S(d, "name");
		data.prefab = S(d, "prefab");
		data.hp = I(d, "hp");
		data.atk = I(d, "atk");
		data.def = I(d, "def");
		data.rcv = I(d, "rcv");
		data.aoeType = I(d, "aoeType");
		data.cost = I(d, "cost");
		data.race = I(d, "race");
		// Size defaults to 1, not 0, when the key is missing.
		data.size = I(d, "size", 1);
		data.bagID = I(d, "bagID");
		data.aoeRange = F(d, "aoeRange");
		data.aoeRange2 = F(d, "aoeRange2");
		data.param = S(d, "param");
		data.baseID = I(d, "baseID");
		if (d.ContainsKey("superskill") && d["superskill"] is Dictionary<string, object>)
			data.superskill = SkillServerData.Parse((Dictionary<string, object>)d["superskill"]);
		if (d.ContainsKey("leaderskill") && d["leaderskill"] is Dictionary<string, object>)
			data.leaderskill = SkillServerData.Parse((Dictionary<string, object>)d["leaderskill"]);
		if (d.ContainsKey("passiveskill") && d["passiveskill"] is List<object>) {
			foreach (object o in (List<object>)d["passiveskill"]) {
				if (o is Dictionary<string, object>)
					data.passiveskill.Add(SkillServerData.Parse((Dictionary<string, object>)o));
			}
		}
		if (d.ContainsKey("equipment") && d["equipment"] is List<object>) {
			foreach (object o in (List<object>)d["equipment"]) {
				if (o is Dictionary<string, object>)
					data.equipments.Add(EquipmentsServerData.Parse((Dictionary<string, object>)o));
			}
		}
		if (d.ContainsKey("pos") && d["pos"] is List<object>) {
			foreach (object o in (List<object>)d["pos"]) {
				// Non-object entries are kept as null so later entries keep their index. x and y
				// read 0 when the first entry is null.
				data.pos.Add(o is Dictionary<string, object> ? HeroPositionServerData.Parse((Dictionary<string, object>)o) : null);
			}
		}
		// teamParam stays null when the key is absent or its value cannot be read as an object.
		if (d.ContainsKey("teamParam"))
			data.teamParam = TeamParamData.Parse(d["teamParam"]);
		return data;
	}
}
