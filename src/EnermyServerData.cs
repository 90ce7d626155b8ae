/*
 * Holds one enemy of a wave and keeps its free-form param dictionary savable. The dictionary is
 * left out of serialization, so WriteData copies it into paramJson before saving and LoadData
 * rebuilds it afterwards. GameData calls both methods for every enemy of every wave. paramData
 * gives callers a non-null dictionary, creating an empty one on first use.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// One enemy of a wave as the stage reply sends it ("stageMonster"): stats, prefab, AI, skills,
/// its monster param, spawn point, camera and rewards.
/// </summary>
[Serializable]
public class EnermyServerData
{
	public int stageMonsterID;
	public int monsterNo;
	public float hp;
	public int def;
	public int atk;
	public int rcv;
	public float maxCD;
	public float movement;
	public float size;
	public string prefab = string.Empty;
	public int monsterID;
	public Coins.AttackType aoeType;
	public SpawnpointServerData spawnpoint;
	public EnermyAttackRangeServerData attackRange;
	public float detectRange;
	public float skillCD;
	public int aiType;
	public List<SkillServerData> skill = new List<SkillServerData>();
	/// <summary>
	/// Not serialized; paramJson carries its contents across a save.
	/// </summary>
	[NonSerialized]
	public Dictionary<string, object> param;
	/// <summary>param as JSON text, kept for saving (JsonUtility cannot write dictionaries).</summary>
	public string paramJson = string.Empty;
	public int rarity;
	public string name = string.Empty;
	public string description = string.Empty;
	public Nature.Element element;
	public int stageCameraID;
	public bool isBoss;
	public List<RewardServerData> reward;

	public EnermyServerData()
	{
	}

	public EnermyServerData(int stageMonsterID, int monsterNo, float hp, int def, int atk, int rcv, float maxCD,
	                        float movement, float size, string prefab, int monsterID, Coins.AttackType aoeType,
	                        SpawnpointServerData spawnpoint, EnermyAttackRangeServerData attackRange,
	                        float detectRange, float skillCD, int aiType, List<SkillServerData> skill,
	                        Dictionary<string, object> param, int rarity, string name, string description,
	                        Nature.Element element, int stageCameraID, bool isBoss, List<RewardServerData> reward)
	{
		this.stageMonsterID = stageMonsterID;
		this.monsterNo = monsterNo;
		this.hp = hp;
		this.def = def;
		this.atk = atk;
		this.rcv = rcv;
		this.maxCD = maxCD;
		this.movement = movement;
		this.size = size;
		this.prefab = prefab;
		this.monsterID = monsterID;
		this.aoeType = aoeType;
		this.spawnpoint = spawnpoint;
		this.attackRange = attackRange;
		this.detectRange = detectRange;
		this.skillCD = skillCD;
		this.aiType = aiType;
		// Only the skill list is replaced with an empty one when null; reward may stay null.
		this.skill = skill ?? new List<SkillServerData>();
		this.param = param;
		this.rarity = rarity;
		this.name = name;
		this.description = description;
		this.element = element;
		this.stageCameraID = stageCameraID;
		this.isBoss = isBoss;
		this.reward = reward;
	}

	/// <summary>
	/// The monster param, never null (an enemy without param gets an empty map).
	/// </summary>
	public Dictionary<string, object> paramData {
		get {
			// The created map is stored in param, so writes through paramData persist and a later
			// WriteData serializes them.
			if (param == null)
				param = new Dictionary<string, object>();
			return param;
		}
	}

	public void WriteData()
	{
		// A null param saves as an empty string, which LoadData turns back into null.
		paramJson = param == null ? string.Empty : Json.Serialize(param);
	}

	public void LoadData()
	{
		// Text that is not a JSON object also leaves param null, and paramData then supplies an
		// empty map.
		param = string.IsNullOrEmpty(paramJson) ? null : Json.Deserialize(paramJson) as Dictionary<string, object>;
	}
}
