using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Builds SuperSkillData from a super skill's server record and gives the sizes of the range
/// shapes.
///
/// The record's param is a JSON list:
///   [0] range type (SuperSkillRangeType), [1] range size (SuperSkillRange),
///   [2] damage type (SuperSkillDamageType), [3] damage factor, [4] target (SuperSkillTarget),
///   [5] element (Nature.Element), [6] effect prefab name (null: none, "": default),
///   [7] sound path, [8] list of statuses.
/// Each status is a list in the order of SuperSkillStatus' fields:
///   [type, remain, param, element, param2, effect, star6param1, star6param2, star6param3,
///    star6param4, status6star, param3]; missing trailing entries are 0 / empty.
/// </summary>
public static class SuperSkillDefine
{
	// Diameter of a circle range by size (world units; the range display is scaled by it).
	const float CIRCLE_SMALL = 2.5f;
	const float CIRCLE_MIDDLE = 3.75f;
	const float CIRCLE_BIG = 5f;
	// Radius-scale of a fan range by size.
	const float FAN_SMALL = 4f;
	const float FAN_MIDDLE = 5f;
	const float FAN_BIG = 6f;
	// Length of a rectangle range by size (a scalable one starts at 8).
	const float RECT_SMALL = 6f;
	const float RECT_MIDDLE = 8f;
	const float RECT_BIG = 10f;
	// Width of a rectangle range by size.
	const float RECT_WIDTH_SMALL = 1.5f;
	const float RECT_WIDTH_MIDDLE = 2f;
	const float RECT_WIDTH_BIG = 3f;
	// Opening angle of a fan by size, in degrees (the fan display uses the same).
	const float FAN_ANGLE_SMALL = 60f;
	const float FAN_ANGLE_MIDDLE = 90f;
	const float FAN_ANGLE_BIG = 120f;
	// A magic circle laid on the field is drawn larger than a hit circle of the same size.
	const float MAGIC_CIRCLE_FACTOR = 1.2f;
	// Covers the whole map.
	const float FULLSCREEN = 100f;

	/// <summary>
	/// The super skill of the hero in the given team slot of the current battle (an empty skill
	/// when the slot holds none).
	/// </summary>
	public static SuperSkillData GetSuperSkillData(int teamID)
	{
		GameData gameData = StageDataLoader.GetInstance().GetGameData();
		if (gameData == null || gameData.heroesList == null || teamID < 0 || teamID >= gameData.heroesList.Count || gameData.heroesList[teamID] == null)
		{
			return new SuperSkillData();
		}
		return GetSuperSkillData(gameData.heroesList[teamID].superskill);
	}

	/// <summary>
	/// Reads a super skill record (see the class comment for the layout of param). A record with
	/// no or unreadable param gives a skill with defaults and no statuses.
	/// </summary>
	public static SuperSkillData GetSuperSkillData(SkillServerData skill)
	{
		SuperSkillData data = new SuperSkillData();
		if (skill == null)
		{
			return data;
		}
		data.skillId = skill.skillID;
		if (string.IsNullOrEmpty(skill.param))
		{
			return data;
		}
		List<object> list = Json.Deserialize(skill.param) as List<object>;
		if (list == null)
		{
			return data;
		}
		if (list.Count > 0) data.rangeType = (SuperSkillRangeType)Parser.JsonParse<int>(list[0]);
		if (list.Count > 1) data.range = (SuperSkillRange)Parser.JsonParse<int>(list[1]);
		if (list.Count > 2) data.damageType = (SuperSkillDamageType)Parser.JsonParse<int>(list[2]);
		if (list.Count > 3) data.damage = Parser.JsonParse<float>(list[3]);
		if (list.Count > 4) data.target = (SuperSkillTarget)Parser.JsonParse<int>(list[4]);
		if (list.Count > 5) data.element = (Nature.Element)Parser.JsonParse<int>(list[5]);
		if (list.Count > 6) data.effectPrefab = list[6] == null ? null : Parser.JsonParse<string>(list[6]);
		if (list.Count > 7) data.sound = Parser.JsonParse<string>(list[7]) ?? string.Empty;
		List<object> statuses = list.Count > 8 ? list[8] as List<object> : null;
		if (statuses != null)
		{
			for (int i = 0; i < statuses.Count; i++)
			{
				List<object> s = statuses[i] as List<object>;
				if (s != null && s.Count > 0)
				{
					data.statusList.Add(ParseStatus(s));
				}
			}
		}
		return data;
	}

	static SuperSkillStatus ParseStatus(List<object> s)
	{
		SuperSkillStatus status = new SuperSkillStatus(
			(SuperSkillStatusType)Parser.JsonParse<int>(s[0]),
			Parser.JsonParse<int>(At(s, 1)),
			Parser.JsonParse<float>(At(s, 2)),
			(Nature.Element)Parser.JsonParse<int>(At(s, 3)),
			Parser.JsonParse<float>(At(s, 4)),
			Parser.JsonParse<string>(At(s, 5)) ?? string.Empty,
			Parser.JsonParse<float>(At(s, 6)),
			Parser.JsonParse<float>(At(s, 7)),
			Parser.JsonParse<int>(At(s, 8)),
			Parser.JsonParse<int>(At(s, 9)),
			Parser.JsonParse<int>(At(s, 10)),
			0);
		object param3 = At(s, 11);
		if (param3 is string)
		{
			status.param3 = (string)param3;
		}
		else if (param3 != null)
		{
			status.param3 = Json.Serialize(param3);
		}
		return status;
	}

	static object At(List<object> list, int index)
	{
		return index < list.Count ? list[index] : null;
	}

	/// <summary>
	/// Size of a skill's range display: the diameter of a circle, the radius-scale of a fan, the
	/// length of a rectangle. A magic circle is drawn larger than a hit circle.
	/// </summary>
	public static float GetSuperSkillRange(SuperSkillData data, bool isMagicCircle)
	{
		if (data == null)
		{
			return 0f;
		}
		float range = GetSuperSkillRange(data.rangeType, data.range);
		if (isMagicCircle)
		{
			range *= MAGIC_CIRCLE_FACTOR;
		}
		return range;
	}

	public static float GetSuperSkillRange(SuperSkillRangeType rangeType, SuperSkillRange range)
	{
		switch (rangeType)
		{
			case SuperSkillRangeType.FAN:
				return BySize(range, FAN_SMALL, FAN_MIDDLE, FAN_BIG);
			case SuperSkillRangeType.RECTANGLE:
			case SuperSkillRangeType.RECTANGLEANDCIRCLE:
				return BySize(range, RECT_SMALL, RECT_MIDDLE, RECT_BIG);
			case SuperSkillRangeType.FULLSCREEN:
				return FULLSCREEN;
			case SuperSkillRangeType.NULL:
				return 0f;
			default:
				// CIRCLE and the targeted kinds, whose display is a circle around the target.
				return BySize(range, CIRCLE_SMALL, CIRCLE_MIDDLE, CIRCLE_BIG);
		}
	}

	/// <summary>
	/// The opening angle of a fan, in degrees; for a rectangle its width.
	/// </summary>
	public static float GetSuperSkillAngle(SuperSkillData data)
	{
		if (data == null)
		{
			return 0f;
		}
		switch (data.rangeType)
		{
			case SuperSkillRangeType.FAN:
				return BySize(data.range, FAN_ANGLE_SMALL, FAN_ANGLE_MIDDLE, FAN_ANGLE_BIG);
			case SuperSkillRangeType.RECTANGLE:
			case SuperSkillRangeType.RECTANGLEANDCIRCLE:
				return BySize(data.range, RECT_WIDTH_SMALL, RECT_WIDTH_MIDDLE, RECT_WIDTH_BIG);
			case SuperSkillRangeType.FULLSCREEN:
				return 360f;
			default:
				return 0f;
		}
	}

	static float BySize(SuperSkillRange range, float small, float middle, float big)
	{
		switch (range)
		{
			case SuperSkillRange.SMALL:
				return small;
			case SuperSkillRange.BIG:
				return big;
			case SuperSkillRange.NO:
				// The display keeps the small size; SuperSkills hits nothing beyond the coin.
				return small;
			default:
				return middle;
		}
	}
}
