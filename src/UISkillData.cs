using System;
using System.Collections.Generic;

/// <summary>
/// A skill as the UI shows it: name, description, level, icon, kind and whose it is (a hero's or
/// an equipment's). Built from the skill's server record.
/// </summary>
public class UISkillData
{
	public enum OwnerType
	{
		HERO,
		EQUIPMENT,
	}

	public OwnerType ownerType;

	public SkillServerData skillServerData { get; private set; }

	public UISkillData(SkillServerData skillServerData)
	{
		this.skillServerData = skillServerData ?? new SkillServerData();
	}

	public UISkillData(SkillSyncData skillSyncData) : this(new SkillServerData(skillSyncData))
	{
	}

	public string skillName { get { return skillServerData.name; } }

	public string skillDescription { get { return skillServerData.description; } }

	public int skillLevel { get { return skillServerData.level; } }

	public bool isSuperSkill
	{
		get { return skillServerData.type == SkillDefine.SkillTypeForPlayerInBattle.SUPER_SKILL; }
	}

	public bool isLeaderSkill
	{
		get { return skillServerData.type == SkillDefine.SkillTypeForPlayerInBattle.LEADER_SKILL; }
	}

	public bool isPassiveSkill
	{
		get
		{
			return skillServerData.type == SkillDefine.SkillTypeForPlayerInBattle.PASSIVE
				|| skillServerData.type == SkillDefine.SkillTypeForPlayerInBattle.SPECIAL_PASSIVE;
		}
	}

	public string iconSpriteName { get { return GetIconSpriteName(skillServerData.skillID); } }

	/// <summary>
	/// Name of a skill's icon sprite (and of its download): skill 12 gives "skill_0012".
	/// </summary>
	public static string GetIconSpriteName(int skillID)
	{
		return string.Format("skill_{0:D4}", skillID);
	}
}
