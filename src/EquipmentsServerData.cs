using System;
using System.Collections.Generic;

/// <summary>
/// One piece of equipment worn by a battle hero: its bag entry, the equipment id, level and the
/// stat bonuses it adds.
/// </summary>
[Serializable]
public class EquipmentsServerData
{
	public int bagID;
	public int equipmentID;
	public int level;
	public int hp;
	public int atk;
	public int def;
	public int rcv;
	public int type;

	public static EquipmentsServerData Parse(Dictionary<string, object> d)
	{
		EquipmentsServerData data = new EquipmentsServerData();
		if (d == null)
			return data;
		if (d.ContainsKey("bagID")) data.bagID = Parser.JsonParse<int>(d["bagID"]);
		if (d.ContainsKey("equipmentID")) data.equipmentID = Parser.JsonParse<int>(d["equipmentID"]);
		if (d.ContainsKey("level")) data.level = Parser.JsonParse<int>(d["level"]);
		if (d.ContainsKey("hp")) data.hp = Parser.JsonParse<int>(d["hp"]);
		if (d.ContainsKey("atk")) data.atk = Parser.JsonParse<int>(d["atk"]);
		if (d.ContainsKey("def")) data.def = Parser.JsonParse<int>(d["def"]);
		if (d.ContainsKey("rcv")) data.rcv = Parser.JsonParse<int>(d["rcv"]);
		if (d.ContainsKey("type")) data.type = Parser.JsonParse<int>(d["type"]);
		return data;
	}
}
