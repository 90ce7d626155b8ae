using System;

/// <summary>
/// One status entry of a super skill (or of a passive or boss action that adds a status): its
/// type, how many rounds it lasts, its strength and element, and the extra values of the
/// six-star skills.
/// </summary>
[Serializable]
public class SuperSkillStatus
{
	public SuperSkillStatusType statusType;
	public int remain;
	public float param;
	public Nature.Element element;
	public float param2;
	public string effect;
	public float Star6param1;
	public float Star6param2;
	public int Star6param3;
	public int Star6param4;
	public int status6star;
	/// <summary>
	/// Extra parameter text; for SUMMON the summon's JSON ({"atkType", "range1", "range2", "cd" ...}).
	/// </summary>
	public string param3 = string.Empty;

	public SuperSkillStatus()
	{
		effect = string.Empty;
	}

	public SuperSkillStatus(SuperSkillStatusType statusType, int remain, float param)
		: this(statusType, remain, param, Nature.Element.NO)
	{
	}

	public SuperSkillStatus(SuperSkillStatusType statusType, int remain, float param, Nature.Element element)
		: this(statusType, remain, param, element, 0f, string.Empty, 0f, 0f)
	{
	}

	public SuperSkillStatus(SuperSkillStatusType statusType, int remain, float param, Nature.Element element, float param2, string effect, float star6param1, float star6param2)
		: this(statusType, remain, param, element, param2, effect, star6param1, star6param2, 0, 0, 0, 0)
	{
	}

	public SuperSkillStatus(SuperSkillStatusType statusType, int remain, float param, Nature.Element element, float param2, string effect, float star6param1, float star6param2, int star6param3, int star6param4, int status6star, int param3)
	{
		this.statusType = statusType;
		this.remain = remain;
		this.param = param;
		this.element = element;
		this.param2 = param2;
		this.effect = effect ?? string.Empty;
		this.Star6param1 = star6param1;
		this.Star6param2 = star6param2;
		this.Star6param3 = star6param3;
		this.Star6param4 = star6param4;
		this.status6star = status6star;
		this.param3 = param3 == 0 ? string.Empty : param3.ToString();
	}
}
