using System;
using System.Collections.Generic;

/// <summary>
/// A reply of the game server, read with JsonUtility (plain JSON, or the decrypted and
/// decompressed text). A field the reply does not carry keeps its default (null objects are
/// left null by ServerConnection.Parse's callers' checks).
/// </summary>
[Serializable]
public class ServerReturnData
{
	/// <summary>The error of a failed call. code 0 (or no error object) means success.</summary>
	[Serializable]
	public class ErrorData
	{
		public int code;
		public string message;
	}

	/// <summary>Friends who helped the player while away, and the pal points they earned.</summary>
	[Serializable]
	public class TeamHelpData
	{
		public List<int> users = new List<int>();
		public int palGain;
	}

	/// <summary>
	/// The stage the player left unfinished, in the shape StageDataLoader.Parse reads (after a
	/// trip through JSON text): the stage row and the rows of its areas, cameras, limits, heroes,
	/// props, objectives, rewards and monsters.
	/// </summary>
	[Serializable]
	public class LastResultData
	{
		public LastStageData stage;
		public List<AreaRow> stageArea = new List<AreaRow>();
		public List<CameraRow> stageCamera = new List<CameraRow>();
		public List<LimitRow> stageLimit = new List<LimitRow>();
		public List<HeroRow> stageHero = new List<HeroRow>();
		public List<PropsRow> stageProps = new List<PropsRow>();
		public List<ObjectiveRow> stageObjective = new List<ObjectiveRow>();
		public List<GameRewardRow> stageGameReward = new List<GameRewardRow>();
		public List<MonsterRow> stageMonster = new List<MonsterRow>();
	}

	[Serializable]
	public class LastStageData
	{
		public int userStageID;
		public int chapterID;
		public string chapterName;
		public int worldID;
		public int worldType;
		public string worldName;
		public int stageID;
		public int stageNo;
		public string stageName;
		public string stageDesc;
		public string prefab;
		public int sizeX;
		public int sizeY;
		public int wave;
		public string story;
		public int money;
		public int exp;
		public string param;
	}

	/// <summary>A functional area of the stage.</summary>
	[Serializable]
	public class AreaRow
	{
		public int stageAreaID;
		public int type;
		public float x;
		public float y;
		public float z;
		public float radius;
		public int turn;
		public float value;
		public float range;
		public int groupID;
		public int percentage;
		public string param;
	}

	[Serializable]
	public class CameraRow
	{
		public int stageCameraID;
		public float x;
		public float y;
		public float size;
		public float time;
	}

	[Serializable]
	public class LimitRow
	{
		public int stageLimitID;
		public int type;
		public int value;
		public string param;
	}

	[Serializable]
	public class ObjectiveRow
	{
		public int stageObjectiveID;
		public int type;
		public int value;
		public bool isMain;
		public string description;
	}

	[Serializable]
	public class GameRewardRow
	{
		public int rewardID;
		public bool isBonus;
		public int point;
		public int totalPoint;
	}

	/// <summary>A drop of a prop or monster.</summary>
	[Serializable]
	public class RewardRow
	{
		public int type;
		public int value;
		public int level;
		public string param;
	}

	[Serializable]
	public class PropsRow
	{
		public int stagePropsID;
		public int type;
		public string prefab;
		public float x;
		public float y;
		public string param;
		public List<RewardRow> reward = new List<RewardRow>();
	}

	[Serializable]
	public class MonsterRow
	{
		public int stageMonsterID;
		public int monsterID;
		public int monsterNo;
		public string name;
		public string description;
		public string prefab;
		public int type;
		public int element;
		public int aoeType;
		public int rarity;
		public int size;
		public int hp;
		public int atk;
		public int def;
		public int rcv;
		public int maxCD;
		public int isBoss;
		public int movement;
		public int waveNo;
		public float x;
		public float y;
		public int stageCameraID;
		public string monsterParam;
		public List<RewardRow> reward = new List<RewardRow>();
		public List<SkillSyncData> skill = new List<SkillSyncData>();
	}

	[Serializable]
	public class HeroEquipmentRow
	{
		public int bagID;
		public int equipmentID;
		public int level;
		public int type;
		public int hp;
		public int atk;
		public int def;
		public int rcv;
	}

	[Serializable]
	public class PositionRow
	{
		public float x;
		public float y;
	}

	/// <summary>A hero of the team in the stage, with its skills, equipment and positions.</summary>
	[Serializable]
	public class HeroRow
	{
		public int stageHeroID;
		public int cardID;
		public int heroNo;
		public int teamID;
		public int isFriend;
		public int level;
		public int rarity;
		public int element;
		public string name;
		public string prefab;
		public int hp;
		public int atk;
		public int def;
		public int rcv;
		public int aoeType;
		public int cost;
		public int race;
		public int size = 1;
		public int bagID;
		public float aoeRange;
		public float aoeRange2;
		public string param;
		public int baseID;
		public bool isActioned;
		public float startSP;
		public SkillSyncData superskill;
		public SkillSyncData leaderskill;
		public List<SkillSyncData> passiveskill = new List<SkillSyncData>();
		public List<HeroEquipmentRow> equipment = new List<HeroEquipmentRow>();
		public List<PositionRow> pos = new List<PositionRow>();
	}

	public ErrorData error;
	public ServerReturnResultData result;
	public SyncReturnData sync;

	// auth / register
	public string authorization;
	public string token;
	public string expire;
	public int userID;
	public string secret;
	public UserReturnData user;
	public TeamHelpData teamHelp;
	public List<int> dlc;
	public LastResultData lastResult;

	// friend search
	public BagHeroes card;
	public string message;

	// facebook invite: the ids the invitation went to
	public List<string> invited;

	// The server's clock when it answered (sets the game clock).
	public string serverTime;

	// The item a battle-item call used (a Stage.RewardType).
	public int type;

	// stage: the stage JSON text; stageReward: the battle rating rewards as JSON text
	public string stage;
	public string stageReward;
}
