using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The stage of a hunting battle plus the shared room state the socket server keeps: the four
/// seats, whose turn it is and who moves, the last action, the shared random seeds, the current
/// map, the items used and the points. StageDataLoader.Parse_Hunter fills it from the room, and
/// TempSceneController_Hunter updates it from every room message.
/// </summary>
[Serializable]
public class HunterGameData : GameData
{
	public List<HunterUserData> users = new List<HunterUserData>();
	public List<int> seed = new List<int>();
	public List<int> newSeed = new List<int>();
	public int userTurn;
	public int userMove;
	public int currentMap = 1;
	public string currentType = string.Empty;
	public string currentAction = string.Empty;
	public Dictionary<string, object> hunterPortal;
	public Dictionary<string, object> boss;
	public bool resetTurn;
	public int leader;
	public bool leaderLogic;
	public bool gameOver;
	public Dictionary<string, object> itemUse = new Dictionary<string, object>();
	public bool midJoin;
	public bool updateInfo;
	public bool canPass;
	public int messageID;
	public int wait;
	public int maxMove = 9999;
	public int move;
	public int totalPoint;
	public int oldActionID;
	public int actionID;
	/// <summary>
	/// Whether the local battle is known to match the server's last action. A battle just
	/// loaded from the room starts in step with it.
	/// </summary>
	public bool synced = true;

	public HunterGameData()
	{
	}

	public HunterGameData(StageInfo stageInfo, List<WaveServerData> waves, List<PropsServerData> props,
	                      List<FunctionalAreaServerData> functionalAreas, List<BattleHeroServerData> heroes,
	                      Dictionary<int, StageCameraServerData> cameras, List<StageObjectiveServerData> objectives,
	                      List<StageLimitServerData> stageLimits, ObscuredInt friendUserID, ObscuredInt friendTeamID,
	                      ObscuredBool hasFriend)
		: base(stageInfo, waves, props, functionalAreas, heroes, cameras, objectives, stageLimits,
		       friendUserID, friendTeamID, hasFriend, null)
	{
	}
}
