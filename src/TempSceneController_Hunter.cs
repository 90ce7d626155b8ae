/*
 * Runs the turn-based hunting battle for up to four players on top of TempSceneController and
 * keeps their clients in step through a socket server. The player whose turn it is plays locally.
 * That client records snapshots, flick input and collision results into syncData, which emit sends
 * and then clears. The other clients queue the matching server events in actionQueue and replay
 * them one per FixedUpdate while readyNext is set, reading what the mover sent from lastSyncData.
 * Every reply passes through updateServerData into hunterGameData, and nextUserTurn dispatches on
 * currentAction to decide who runs the monster phase, who replays a move and when each client
 * reports ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;
using CodeStage.AntiCheat.ObscuredTypes;

public class TempSceneController_Hunter : TempSceneController
{
	/// <summary>
	/// Points per kill for the four kill tiers counted in kill1 to kill4; getCurrentScore
	/// multiplies each count by its constant.
	/// </summary>
	const int killScore1 = 10;
	const int killScore2 = 100;
	const int killScore3 = 1000;
	const int killScore4 = 2000;
	/// <summary>
	/// Room state from the server, overwritten field by field in updateHunterGameData; users is
	/// indexed by player slot and holds null for an empty slot.
	/// </summary>
	public HunterGameData hunterGameData;
	/// <summary>
	/// Complete user list staged by updateHunterGameData when the server sets updateInfo; check
	/// applies it only when it has exactly four entries, then sets this back to null.
	/// </summary>
	public List<HunterUserData> newUserDataList;
	/// <summary>
	/// All heroes of each player, outer index by player slot; playerCurrentHeroIndex selects which
	/// of them sits in mHeroesList as that player's active hero.
	/// </summary>
	public List<List<Heros>> hunterHeroList = new List<List<Heros>>();
	/// <summary>
	/// Seconds that check waits for allReady before reporting ready, chosen in nextUserTurn.
	/// </summary>
	public float wait;
	/// <summary>
	/// Slot of the local user in hunterGameData.users, matched by userID in LoadInGameData; it
	/// stays 0 if no slot matches.
	/// </summary>
	public int myPlayerIndex;
	/// <summary>
	/// Read position in hunterGameData.seed; getRandomValue wraps it to 0 at the end of the list
	/// and updateSeed resets it.
	/// </summary>
	private int randomSeedIndex;
	private int currentAreaId = 1;
	/// <summary>
	/// Map picked by changeMap; _StartRound sends it through submitChangeMap on the mover's client.
	/// </summary>
	private int nextMap = -1;
	/// <summary>
	/// Player slots whose hero earned an extra move this turn, each listed once. addServerNeedData
	/// reports them, and updateUserRound clears the list when a turn is set up.
	/// </summary>
	private List<int> moveAgainIndex = new List<int>();
	/// <summary>
	/// True until the first _StartRound call, which then only reports ready and flags a new round.
	/// </summary>
	private bool startFlag = true;
	/// <summary>
	/// quitBattle keeps polling while this is false; a kick or room-closed alert sets it false
	/// until the player presses OK.
	/// </summary>
	private bool canExit = true;
	public static TempSceneController_Hunter hunterInstance;
	public List<int> playerCurrentHeroIndex = new List<int>();
	/// <summary>
	/// Outgoing payload built during the local player's action. emit clears it after every send,
	/// even when a different dictionary was the payload.
	/// </summary>
	public Dictionary<string,object> syncData = new Dictionary<string, object>();
	/// <summary>
	/// The server's lastAction from the latest reply; other clients read the mover's snapshots,
	/// flick data and skill targets from it.
	/// </summary>
	public Dictionary<string,object> lastSyncData;
	/// <summary>
	/// Seconds left in the local turn, set by resetTimer and counted down by the timer coroutine;
	/// CanUseSkill refuses skills below 5.
	/// </summary>
	public float timeLeft = 9999f;
	/// <summary>
	/// Last deadline received; resetTimer recomputes timeLeft only when a different deadline
	/// arrives, so repeated replies do not restart the countdown.
	/// </summary>
	public DateTime timeout = DateTime.MinValue;
	public bool isSelfRound;
	/// <summary>
	/// Gate for replaying queued actions: FixedUpdate runs runQueue only while it is true, and
	/// runQueue clears it until the handler of that action sets it again.
	/// </summary>
	private bool readyNext;
	/// <summary>
	/// Set by nextUserTurn and _StartRound so that ResetRound rerolls the magic circles and shows
	/// the turn banner once.
	/// </summary>
	private bool newRoundFlag;
	/// <summary>
	/// Set in HeroEnd when the local hero earned another move; _StartRound then sends the move with
	/// a full save.
	/// </summary>
	private bool moveAgainFlag;
	/// <summary>
	/// Set by changeMap; the next _StartRound sends the map change and ends the wave.
	/// </summary>
	private bool changeMapFlag;
	/// <summary>
	/// Slots filled by a new or replacing user during check; checkNewPlayer_afterDownload spawns
	/// their heroes.
	/// </summary>
	private List<int> newPlayerList = new List<int>();
	protected int currentMap = 1;
	/// <summary>
	/// Tells _StartRound to report ready after the next round start.
	/// </summary>
	private bool checkReady;
	/// <summary>
	/// Server messageID that this client last applied; syncLatest compares it with
	/// hunterGameData.messageID to detect a missed snapshot.
	/// </summary>
	private int messageID;
	/// <summary>
	/// Set when the server says every client is ready, which ends the wait in WaitDelayOrAllReady
	/// early; nextUserTurn resets it.
	/// </summary>
	private bool allReady;
	/// <summary>
	/// Armed by onClickMark; the next tap places one mark and disarms it.
	/// </summary>
	private bool marking;
	private bool disconnected;
	private bool showedDicconnectPopup;
	/// <summary>
	/// True for a client that joined a running game, until nextUserTurn sees a currentAction other
	/// than action and finishes the join.
	/// </summary>
	private bool midJoinStartedGame;
	/// <summary>
	/// Blocks player hero changes and skills while one is waiting on the server; ActionLock clears
	/// it one second after the reply.
	/// </summary>
	private bool actionLock;
	/// <summary>
	/// One mark object per player slot, created on first use by mark.
	/// </summary>
	private List<HunterMark> markList = new List<HunterMark>{null, null, null, null};
	/// <summary>
	/// Server events received while another player is moving, replayed in arrival order by
	/// runQueue.
	/// </summary>
	private Queue<KeyValuePair<HunterAction, string>> actionQueue = new Queue<KeyValuePair<HunterAction, string>>();
	/// <summary>
	/// Limit from the first main MOVE_LESS_THAN objective, read in LoadInGameData.
	/// </summary>
	public int maxMove;
	/// <summary>
	/// Number of occupied player slots, counted in setNumberOfHero.
	/// </summary>
	private int totalPlayerCount;
	/// <summary>
	/// Action that check stores for checkNewPlayer_afterDownload to run once the new players'
	/// heroes are downloaded.
	/// </summary>
	private Action checkNewPlayerCallback;
	/// <summary>
	/// Time of the previous timer tick, used to measure the real time between fixed updates.
	/// </summary>
	private DateTime timerLastTime;
	private int teamScore;
	/// <summary>
	/// True when the local user's id equals the room leader's id; the leader runs the monster phase
	/// and end-of-game handling for the room in several branches.
	/// </summary>
	public bool isLeader
	{
		get { return hunterGameData.leader == (int)GlobalData.GetInstance().playerProfile.userId; }
	}
	/// <summary>
	/// The static instance and all socket handlers are set before base.Awake, so server messages
	/// find a handler from the start.
	/// </summary>
	protected override void Awake()
	{
		hunterInstance = this;
		battleUIController = BattleUIController_Hunter.instance;
		setCallback();
		base.Awake();
	}

	/// <summary>
	/// Runs on socket disconnect. The flag makes the disconnect happen once, and FixedUpdate then
	/// shows the alert.
	/// </summary>
	void onClose(string s)
	{
		if (!disconnected)
		{
			disconnected = true;
			SocketController.instance.disconnect();
		}
	}
	
	/// <summary>
	/// After a disconnect the base update no longer runs and only the alert is shown, once.
	/// Otherwise at most one queued action is replayed per physics step, and only while readyNext
	/// is set.
	/// </summary>
	protected override void FixedUpdate()
	{
		if (disconnected)
		{
			if (!showedDicconnectPopup)
			{
				onClose_showPopup();
			}
		}
		else
		{
			base.FixedUpdate();
			if (readyNext)
			{
				if (actionQueue.Count > 0) 
				{
					runQueue();
				}
			}
		}
	}
	
	/// <summary>
	/// The flag is set first so that the FixedUpdate calls that follow do not open the alert again.
	/// </summary>
	protected void onClose_showPopup()
	{
		showedDicconnectPopup = true;
		battleUIController.closePopup();
		battleUIController.showAlertPopup("HUNTER_DISCONNECT_ALERT_TEXT", "OK", onClickDisconnectOk, string.Empty);
	}
	
	/// <summary>
	/// Leaves the battle for the main screen after the disconnect alert.
	/// </summary>
	void onClickDisconnectOk()
	{
		AutoFade.LoadLevelAsync(ScreenId.MAIN_SCREEN, 0f, 0f, Color.black, false, null, false);
	}
	
	/// <summary>
	/// currentMap is copied before base.LoadInGameData runs. playerCurrentHeroIndex gets four zero
	/// entries, so every player starts on their first hero.
	/// </summary>
	public override void LoadInGameData()
	{
		hunterGameData = StageDataLoader.GetInstance().GetGameData() as HunterGameData;
		currentMap = hunterGameData.currentMap;
		base.LoadInGameData();
		for (int i = 0; i < 4; i++)
		{
			playerCurrentHeroIndex.Add(0);
		}
		for (int i = 0; i < hunterGameData.users.Count; i++)
		{
			if (hunterGameData.users[i] != null)
			{
				if (hunterGameData.users[i].userID == (int)GlobalData.GetInstance().playerProfile.userId)
				{
					myPlayerIndex = i;
				}
			}
		}
		// maxMove takes value1 of the first main objective of type MOVE_LESS_THAN and keeps its
		// old value when there is none.
		for (int i = 0; i < gd.objectives.Count; i++)
		{
			if (gd.objectives[i].isMain)
			{
				if (gd.objectives[i].type == ObjectiveLookUp.ObjectiveType.MOVE_LESS_THAN)
				{
					maxMove = (int)gd.objectives[i].value1;
					break;
				}
			}
		}
		// A user who joined a running game sees a loading screen until nextUserTurn completes the
		// join.
		if (hunterGameData.users[myPlayerIndex].midJoin)
		{
			midJoinStartedGame = true;
			BattleUIController_Hunter.instance.showMidJoinLoading();
		}
		// Copies newSeed into the seed list that getRandomValue reads.
		updateSeed();
	}
	
	protected override void setupUI()
	{
		BattleUIController_Hunter.instance.setup(hunterGameData);
	}
	
	/// <summary>
	/// Heals every hero of every player to full HP, not only the active ones.
	/// </summary>
	protected override void SetUpHeroes_Hp()
	{
		for (int i = 0; i < hunterHeroList.Count; i++)
		{
			SetUpHeroes_Hp(hunterHeroList[i]);
		}
	}
	
	/// <summary>
	/// A null list and null heroes are skipped.
	/// </summary>
	protected void SetUpHeroes_Hp(List<Heros> hunterHeroList)
	{
		if (hunterHeroList != null)
		{
			for (int i = 0; i < hunterHeroList.Count; i++)
			{
				Heros heroes = hunterHeroList[i];
				if (heroes != null)
				{
					heroes.Heal(heroes.maxHP, false);
				}
			}
		}
	}
	
	/// <summary>
	/// mNumberOfHero counts every slot, empty ones included, while totalPlayerCount counts only
	/// occupied slots.
	/// </summary>
	protected override void setNumberOfHero()
	{
		mNumberOfHero = hunterGameData.users.Count;
		totalPlayerCount = 0;
		for (int i = 0; i < hunterGameData.users.Count; i++) 
		{
			if (hunterGameData.users[i] != null) 
			{
				totalPlayerCount++;
			}
		}
	}
	
	protected override void preloadCharacterImage()
	{
		SceneResources.GetInstance().PreloadCharacterImage_Hunter(hunterGameData);
	}
	
	/// <summary>
	/// Spawns all stage heroes of player slot i. The first is spawned with i as its third argument
	/// and the rest with -2, and heroes that fail to spawn are left out. The new list replaces the
	/// entry at index i if there is one and is appended otherwise. An empty slot only adds null to
	/// mHeroesList.
	/// </summary>
	protected override void SpawnSingleHero(int i)
	{
		List<Heros> heroList = new List<Heros>();
		if (hunterGameData.users[i] != null)
		{
			for (int stageHeroIndex = 0; stageHeroIndex < hunterGameData.users[i].stageHero.Count; stageHeroIndex++)
			{
				Heros hero = null;
				if (stageHeroIndex == 0)
				{
					hero = SpawnSingleHero(stageHeroIndex, hunterGameData.users[i].stageHero[stageHeroIndex], i, i);
				}
				else
				{
					hero = SpawnSingleHero(stageHeroIndex, hunterGameData.users[i].stageHero[stageHeroIndex], -2, i);
				}
				if (hero != null)
				{
					totalHeroCount++;
					heroList.Add(hero);
				}
			}
			if (hunterHeroList.Count > i)
			{
				hunterHeroList[i] = heroList;
			}
			else
			{
				hunterHeroList.Add(heroList);
			}
		}
		else
		{
			mHeroesList.Add(null);
		}
	}
	
	/// <summary>
	/// For each player that has an active hero, clears the captain buffs of all their heroes,
	/// resets that player's comboDamage to 1 and applies the captain skill from their own hero
	/// list.
	/// </summary>
	protected override void SetUpCaptainSkill()
	{
		for (int i = 0; i < hunterHeroList.Count; i++)
		{
			if (hunterHeroList[i] != null && mHeroesList[i] != null)
			{
				for (int j = 0; j < hunterHeroList[i].Count; j++)
				{
					if (hunterHeroList[i][j] != null)
					{
						hunterHeroList[i][j].ResetCaptainBuff();
					}
				}
				comboDamage[i] = 1f;
				setupMyCaptainSkill(hunterHeroList[i], i);
			}
		}
	}
	
	/// <summary>
	/// Flattens all players' heroes into one list so the base super skill setup covers every hero.
	/// </summary>
	protected override List<Heros> SetupSuperSkill_heroList()
	{
		List<Heros> list = new List<Heros>();
		for (int i = 0; i < hunterHeroList.Count; i++)
		{
			list.AddRange(hunterHeroList[i]);
		}
		return list;
	}
	
	/// <summary>
	/// Finds the hero by reference and reads the super skill from the server stage hero at the same
	/// player and position. An unknown hero gets an empty SuperSkillData.
	/// </summary>
	public override SuperSkillData GetSuperSkillData(Heros hero)
	{
		for (int i = 0; i < hunterHeroList.Count; i++)
		{
			for (int j = 0; j < hunterHeroList[i].Count; j++)
			{
				if (hunterHeroList[i][j] == hero)
				{
					return SuperSkillDefine.GetSuperSkillData(hunterGameData.users[i].stageHero[j].superskill);
				}
			}
		}
		return new SuperSkillData();
	}

	public override List<Heros> getMyHeroList()
	{
		return hunterHeroList[myPlayerIndex];
	}

	// Hero Change
	public override ObscuredBool ChangeHero(int toHeroId)
	{
		// A player-started swap is refused outside the local turn and while an earlier change or
		// skill is still waiting for the server.
		if (!canAction() || actionLock) 
		{
			return false;
		}
		return _ChangeHero(toHeroId);
	}
	
	/// <summary>
	/// Switches to the revived hero locally, without sending a change to the server.
	/// </summary>
	public void reviveChangeHero(Heros reviveHero)
	{
		_ChangeHero((int)reviveHero.teamID, false);
	}
	
	/// <summary>
	/// Swaps the active hero of the current player, whose slot index is mCurrentHeroID. Both the
	/// local player's swaps and replays of other players' swaps use this method. It returns false
	/// without changing anything when canChangeHero refuses.
	/// </summary>
	public ObscuredBool _ChangeHero(int toHeroId, bool emitToServer = true)
	{
		int fromHeroId = playerCurrentHeroIndex[(int)mCurrentHeroID];
		if (!canChangeHero(hunterHeroList[(int)mCurrentHeroID][toHeroId], toHeroId, fromHeroId, false))
		{
			return false;
		}
		// The outgoing hero is stopped, shrunk to zero, deactivated and marked unspawned, and its
		// position is kept so that the incoming hero appears on the same spot.
		Vector2 _pos = heroesList[(int)mCurrentHeroID].transform.position;
		heroesList[(int)mCurrentHeroID].StopSelfRound();
		heroesList[(int)mCurrentHeroID].transform.localScale = new Vector3(0f, 0f, 0f);
		heroesList[(int)mCurrentHeroID].gameObject.SetActive(false);
		heroesList[(int)mCurrentHeroID].spawned = false;
		if (isSelfRound)
		{
			battleUIController.setIconNormal(heroesList[(int)mCurrentHeroID]);
		}
		// The slot in mHeroesList and the index in playerCurrentHeroIndex are both updated; the
		// rest of the class reads the active hero through them.
		mHeroesList[(int)mCurrentHeroID] = hunterHeroList[(int)mCurrentHeroID][toHeroId];
		userInputController.ResetHeroMoveInput();
		playerCurrentHeroIndex[(int)mCurrentHeroID] = toHeroId;
		heroesList[(int)mCurrentHeroID].setPosition(_pos.x, _pos.y);
		HeroStart();
		if (isSelfRound)
		{
			if (emitToServer)
			{
				// Locks further swaps and skills until onMessage_changeHero starts ActionLock. The
				// payload holds the team index and the stage hero id of the new hero.
				actionLock = true;
				Dictionary<string, object> dict = new Dictionary<string, object> ();
				dict.Add("heroTeamID", toHeroId);
				dict.Add("stageHeroID", hunterGameData.users[myPlayerIndex].stageHero[playerCurrentHeroIndex[(int)mCurrentHeroID]].stageHeroID);
				emit(SocketRequest.changeHero, dict);
			}
		}
		BattleUIController_Hunter.instance.updateBattleUIHunterTeammate(heroesList);
		// Set so that a replayed swap lets runQueue move on to the next queued action.
		readyNext = true;
		return true;
	}

	public override int getMyCurrentHeroTeamId()
	{
		return playerCurrentHeroIndex[myPlayerIndex];
	}

	public override int getMyPlayerIndex()
	{
		return myPlayerIndex;
	}

	/// <summary>
	/// The active client never waits; others wait until the current replay finishes.
	/// </summary>
	public override bool getRedayNext()
	{
		if (isSelfRound) 
		{
			return true;
		}
		return readyNext;
	}

	/// <summary>
	/// Positions of non-null monsters in list order. Null entries are skipped, so positions in the
	/// result do not keep gaps.
	/// </summary>
	public List<object> getMonsterSyncData()
	{
		List<object> list = new List<object>();
		for (int i = 0; i < mMonsterList.Count; i++)
		{
			Monster monster = mMonsterList[i];
			if (monster != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("posX", monster.transform.position.x);
				dict.Add("posY", monster.transform.position.y);
				dict.Add("posZ", monster.transform.position.z);
				list.Add(dict);
			}
		}
		return list;
	}
	
	/// <summary>
	/// Per active hero: position, hit count and SP, skipping empty slots. applySyncData walks the
	/// same order and skips the same null slots.
	/// </summary>
	public List<object> getHeroSyncData()
	{
		List<object> list = new List<object>();
		for (int i = 0; i < mHeroesList.Count; i++)
		{
			Heros hero = mHeroesList[i];
			if (hero != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("posX", hero.transform.position.x);
				dict.Add("posY", hero.transform.position.y);
				dict.Add("posZ", hero.transform.position.z);
				dict.Add("hit", hero.hitCount);
				dict.Add("sp", hero.mSuperSkillControl.currentSP);
				list.Add(dict);
			}
		}
		return list;
	}
	
	public List<object> getPropsSyncData()
	{
		List<object> list = new List<object>();
		for (int i = 0; i < propsController.propsList.Count; i++)
		{
			Props props = propsController.propsList[i];
			if (props != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("posX", props.transform.position.x);
				dict.Add("posY", props.transform.position.y);
				dict.Add("posZ", props.transform.position.z);
				list.Add(dict);
			}
		}
		return list;
	}
	
	public List<object> getBombSyncData()
	{
		List<object> list = new List<object>();
		for (int i = 0; i < mBombList.Count; i++)
		{
			Bomb bomb = mBombList[i];
			if (bomb != null)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("posX", bomb.transform.position.x);
				dict.Add("posY", bomb.transform.position.y);
				dict.Add("posZ", bomb.transform.position.z);
				list.Add(dict);
			}
		}
		return list;
	}

	/// <summary>
	/// On the local turn, records the velocity and position of each object at the end of every
	/// collision, so other clients can force the same result. On other clients, the recorded result
	/// is applied to the matching object.
	/// </summary>
	public override void reportCoinsCollisionEnd(BattleObject coin)
	{
		if (isSelfRound)
		{
			Rigidbody2D rigidBody = coin.GetComponent<Rigidbody2D>();
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("vX", rigidBody.velocity.x);
			dict.Add("vY", rigidBody.velocity.y);
			dict.Add("posX", coin.transform.position.x);
			dict.Add("posY", coin.transform.position.y);
			dict.Add("posZ", coin.transform.position.z);
			string teamId = string.Empty;
			string type = string.Empty;
			// The object is keyed by its type and its index in the list for that type; IndexOf
			// gives -1 for an object that is not in the list.
			if (coin.battleObjectType == BattleObject.BattleObjectType.HERO)
			{
				type = "heroColl";	
				teamId = mHeroesList.IndexOf((coin as Heros)).ToString();
			}
			else if (coin.battleObjectType == BattleObject.BattleObjectType.HERO_NPC)
			{
				type = "heroNpcColl";
				teamId = heroNpcList.IndexOf(coin as HeroNpc).ToString();
			}
			else if (coin.battleObjectType == BattleObject.BattleObjectType.MONSTER || coin.battleObjectType == BattleObject.BattleObjectType.BOSS)
			{
				type = "monsterColl";
				teamId = mMonsterList.IndexOf(coin as Monster).ToString();
			}
			else if (coin.battleObjectType == BattleObject.BattleObjectType.SUMMON)
			{
				type = "summonColl";
				teamId = mSummonsList.IndexOf(coin as Summon).ToString();
			}
			else if (coin.battleObjectType == BattleObject.BattleObjectType.BOMB)
			{
				type = "bombColl";
				teamId = mBombList.IndexOf(coin as Bomb).ToString();
			}
			else if (coin.battleObjectType == BattleObject.BattleObjectType.PROPS)
			{
				type = "propsColl";
				teamId = propsController.heroCanAttackList.IndexOf(coin).ToString();
			}
			// Results are only recorded after afterFlick has created moveData, and each object's
			// results are appended in collision order.
			if (syncData.ContainsKey("moveData"))
			{
				Dictionary<string,object> moveData = syncData["moveData"] as Dictionary<string, object>;
				Dictionary<string,object> dict2 = null;
				if (!moveData.ContainsKey(type))
				{
					dict2 = new Dictionary<string, object>();
					moveData.Add(type, dict2);
				}
				else
				{
					dict2 = moveData[type] as Dictionary<string, object>;
				}
				List<object> list = null;
				if (!dict2.ContainsKey(teamId))
				{
					list = new List<object>();
					dict2.Add(teamId, list);
				}
				else
				{
					list = dict2[teamId] as List<object>;
				}
				list.Add(dict);
			}
		}
		else if(lastSyncData != null)
		{
			if (lastSyncData.ContainsKey("moveData"))
			{
				Dictionary<string,object> moveData = lastSyncData["moveData"] as Dictionary<string, object>;
				string type = string.Empty;
				string teamId = string.Empty;
				if (coin.battleObjectType == BattleObject.BattleObjectType.HERO)
				{
					type = "heroColl";	
					teamId = mHeroesList.IndexOf((coin as Heros)).ToString();
				}
				else if (coin.battleObjectType == BattleObject.BattleObjectType.HERO_NPC)
				{
					type = "heroNpcColl";
					teamId = heroNpcList.IndexOf(coin as HeroNpc).ToString();
				}
				else if (coin.battleObjectType == BattleObject.BattleObjectType.MONSTER || coin.battleObjectType == BattleObject.BattleObjectType.BOSS)
				{
					type = "monsterColl";
					teamId = mMonsterList.IndexOf(coin as Monster).ToString();
				}
				else if (coin.battleObjectType == BattleObject.BattleObjectType.SUMMON)
				{
					type = "summonColl";
					teamId = mSummonsList.IndexOf(coin as Summon).ToString();
				}
				else if (coin.battleObjectType == BattleObject.BattleObjectType.BOMB)
				{
					type = "bombColl";
					teamId = mBombList.IndexOf(coin as Bomb).ToString();
				}
				else if (coin.battleObjectType == BattleObject.BattleObjectType.PROPS)
				{
					type = "propsColl";
					teamId = propsController.heroCanAttackList.IndexOf(coin).ToString();
				}
				if (type != null && type != string.Empty && moveData.ContainsKey(type))
				{
					Dictionary<string,object> moveData2 = moveData[type] as Dictionary<string, object>;
					if (moveData2.ContainsKey(teamId))
					{
						List<object> list = moveData2[teamId] as List<object>;
						// Records are taken from the front, so the nth collision end of an object
						// here gets the nth recorded result. For example, the second collision
						// takes the second record. Extra collisions without a record are left
						// alone.
						if (list.Count > 0)
						{
							Dictionary<string,object> d = list[0] as Dictionary<string, object>;
							list.RemoveAt(0);
							Vector2 velocity = new Vector2(Convert.ToSingle(d["vX"]), Convert.ToSingle(d["vY"]));
							Vector2 pos = new Vector2(Convert.ToSingle(d["posX"]), Convert.ToSingle(d["posY"]));
							coin.GetComponent<Rigidbody2D>().velocity = velocity;
							coin.setPosition(pos.x, pos.y);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Readiness reply: takes the room state and the new seed, sets up the turn and opens the queue
	/// for replays.
	/// </summary>
	void onMessage_readyOK(string data)
	{
		updateServerData(data, false);
		updateSeed();
		setUserTurn(data);
		readyNext = true;
	}
	
	/// <summary>
	/// Works out whose turn it is. The active player gets the server deadline, the timer, the pass
	/// button and the force bar. Everyone else sees a waiting message with the 1-based player
	/// number, so slot 0 shows as player 1. The default "{}" has no timeOut, so timeLeft becomes 0
	/// and the timer does nothing.
	/// </summary>
	void setUserTurn(string data = "{}")
	{
		updateUserRound();
		if (isSelfRound)
		{
			Dictionary<string, object> dict1 = new Dictionary<string, object>();
			dict1 = Json.Deserialize(data) as Dictionary<string, object>;
			resetTimer(dict1);
			StopCoroutine("timer");
			StartCoroutine("timer");
			BattleUIController_Hunter.instance.showPass();
			BattleUIController_Hunter.instance.hideProgressText();
			battleUIController.showForceBar(true);
		}
		else 
		{
			showProgress(Translate.T("HUNTER_PROGRESS_WAITING_PLAYER_MOVE", new object[] { (int)mCurrentHeroID + 1 }), HudHuntingProgressType.NATURAL);
			BattleUIController_Hunter.instance.hidePass(false);
			battleUIController.showForceBar(false);
		}
		// Game over goes to base.EndGame, not the override below, which submits only on a win.
		if (hunterGameData.gameOver)
		{
			base.EndGame(false);
		}
		else 
		{
			BattleUIController_Hunter.instance.setTeammateCurrent((int)mCurrentHeroID);
			BattleUIController_Hunter.instance.UpdateUserStatus(hunterGameData.users);
			// Calls the base StartRound directly, skipping the syncLatest step of the override in
			// this class.
			base.StartRound();
		}
	}
	
	/// <summary>
	/// timeLeft is the server deadline minus the synchronised current time. For example, a deadline
	/// 30 s ahead gives 30. With no timeOut key it becomes 0.
	/// </summary>
	protected void resetTimer(Dictionary<string, object> dict)
	{
		if (dict.ContainsKey("timeOut"))
		{
			DateTime _timeout = DateTime.Parse((string)dict["timeOut"]);
			if (timeout.CompareTo(_timeout) != 0)
			{
				timeout = _timeout;
				timeLeft = Convert.ToSingle((_timeout - TimerController.getInstance().getCurrentTime()).TotalSeconds);
			}
		}
		else
		{
			timeLeft = 0f;
		}
	}
	
	/// <summary>
	/// Clears per-turn combo counts and the damage collected on surviving monsters before the end
	/// checks. CheckEndWave always returns false here, so the round normally moves to the next
	/// state.
	/// </summary>
	protected override void ResetRound()
	{
		turnCombo = 0;
		passiveBonusCombo = 0;
		for (int i = 0; i < monstersList.Count; i++)
		{
			if (monstersList[i].surival)
			{
				monstersList[i].ClearAccumulateDamage();
			}
		}
		if (CheckEndGame())
		{
			return;
		}
		if (CheckEndWave())
		{
			ToEndWave();
			return;
		}
		// Rerolls the magic circles and shows the turn banner only once per new turn; the flag is
		// cleared right away.
		if (newRoundFlag)
		{
			newRoundFlag = false;
			if(magicCircleController != null)
			{
				magicCircleController.reRandMagicCircle();
				magicCircleController.CheckCircleShowOrHide_Round();
			}
			if (isSelfRound && totalPlayerCount > 0)
			{
				battleUIController.showYourTurn();
			}
		}
		// Moves on to the next round state in enum order.
		UpdateRoundStates((int)roundState + 1);
	}

	/// <summary>
	/// A reply with lastAction replaces lastSyncData. Without one, cleanUp empties it so that data
	/// from an earlier action cannot be replayed again; without cleanUp the old data stays.
	/// </summary>
	private void updateLastSyncDataFromServer(Dictionary<string, object> dict, bool cleanUp = false)
	{
		if (dict.ContainsKey("lastAction"))
		{
			lastSyncData = dict["lastAction"] as Dictionary<string,object>;
		}
		else if (cleanUp) {
			if(lastSyncData == null)
			{
				lastSyncData = new Dictionary<string, object>();
			}
			else
			{
				lastSyncData.Clear();
			}
		}
	}

	/// <summary>
	/// Ends the current player's turn without moving. Their active hero is stopped, and it is
	/// hidden only when none of that player's heroes has spawned2 set.
	/// </summary>
	private void handlePass()
	{
		if (isSelfRound)
		{
			battleUIController.setIconNormal(heroesList[(int)mCurrentHeroID]);
		}
		bool hideFlag = true;
		for (int i = 0; i < hunterHeroList[(int)currentHeroID].Count; i++)
		{
			if (hunterHeroList[(int)currentHeroID][i] != null && hunterHeroList[(int)currentHeroID][i].spawned2)
			{
				hideFlag = false;
				break;
			}
		}
		heroesList[(int)mCurrentHeroID].StopSelfRound();
		if (hideFlag)
		{
			heroesList[(int)currentHeroID].transform.localScale = new Vector3(0f, 0f, 0f);
			heroesList[(int)currentHeroID].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The same hook points run on every client. The active client records a snapshot under the
	/// key, and the others apply the snapshot that the mover recorded under the same key.
	/// </summary>
	public void _syncData(string key)
	{
		if (isSelfRound)
		{
			addSyncData(key);
		}
		else 
		{
			applySyncData(key);
		}
	}
	
	/// <summary>
	/// Keys get a sync_ prefix, and a key already present is not recorded again, so each point
	/// keeps its first snapshot until emit clears syncData.
	/// </summary>
	public void addSyncData(string key)
	{
		key = "sync_" + key;
		if (syncData.ContainsKey(key))
		{
			return;
		}
		// A full save: the whole controller state as JSON, the userID of each slot with 0 for an
		// empty one, and the hero, monster, prop and user data the server needs. loadHero compares
		// the userIDs when the save is loaded.
		if (key == "sync_save")
		{
			TempSceneControllerData data = save();
			string _data = JsonUtility.ToJson(data);
			syncData.Add(key, _data);
			List<int> useIdList = new List<int>();
			for (int i = 0; i < hunterGameData.users.Count; i++)
			{
				if (hunterGameData.users[i] != null)
				{
					useIdList.Add(hunterGameData.users[i].userID);
				}
				else
				{
					useIdList.Add(0);
				}
			}
			syncData.Add("roundUserId", useIdList);
			addServerNeedData();
		}
		else
		{
			// Other keys record only positions and hero hit/SP. The key sync_beforeUseSkillEnd
			// also adds the user list, and it keeps moveAgainIndex for the save that follows.
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("hero", getHeroSyncData());
			dict.Add("monster", getMonsterSyncData());
			dict.Add("props", getPropsSyncData());
			dict.Add("bombs", getBombSyncData());
			syncData.Add(key, dict);
			if (key == "sync_beforeUseSkillEnd")
			{
				addServerNeedData(false, false, false, true, false);
			}
		}
	}

	/// <summary>
	/// Adds the server-side data with Add, so each part can go into a given syncData only once
	/// before emit clears it.
	/// </summary>
	private void addServerNeedData(bool addHero = true, bool addMonster = true, bool addProps = true, bool addUser = true, bool clearMoveAgainIndex = true)
	{
		if (addHero)
		{
			List<object> list = new List<object>();
			for (int j = 0; j < hunterHeroList.Count; j++)
			{
				for (int i = 0; i < hunterHeroList[j].Count; i++)
				{
					if (hunterHeroList[j][i] != null)
					{
						Dictionary<string, object> hero = new Dictionary<string, object>();
						hero.Add("id", (int)hunterHeroList[j][i].id);
						hero.Add("hp", (int)hunterHeroList[j][i].hP);
						list.Add(hero);
					}
				}
			}
			syncData.Add("hero", list);
		}
		if (addMonster)
		{
			List<object> list = new List<object>();
			for (int i = 0; i < monstersList.Count; i++)
			{
				if (monstersList[i] != null)
				{
					Dictionary<string, object> monster = new Dictionary<string, object>();
					monster.Add("id", (int)monstersList[i].id);
					monster.Add("hp", (int)monstersList[i].hP);
					// Dead monsters carry the userIDs that updateMonsterKill recorded for them.
					if (monstersList[i].isDie())
					{
						monster.Add("userID", monstersList[i].killMeUserIDList);
					}
					list.Add(monster);
				}
			}
			syncData.Add("monster", list);
		}
		if (addProps)
		{
			List<object> list = new List<object>();
			for (int i = 0; i < propsController.propsList.Count; i++)
			{
				Props props = propsController.propsList[i];
				if (props != null)
				{
					Dictionary<string, object> dict = new Dictionary<string, object>();
					dict.Add("id", props.pID);
					// ko is a knocked-out flag worked out per prop type. A Props_Circle gets one
					// only when forHero is set, and other prop types send only their id.
					if (props is Props_Circle)
					{
						if((props as Props_Circle).forHero){
							dict.Add("ko", (props as Props_Circle).getTriggerTime() > 0);
						}
					}
					else if (props is Props_OnOffCircle)
					{
						dict.Add("ko", (props as Props_OnOffCircle).getTriggerCount() > 0);
					}
					else if (props is Props_OnOffTower)
					{
						dict.Add("ko", (props as Props_OnOffTower).collidsed);
					}
					else if (props is Props_HpObject)
					{
						dict.Add("ko", (props as Props_HpObject).isDie());
					}
					list.Add(dict);
				}
			}
			syncData.Add("props", list);
		}
		// One entry per player slot in moveAgainIndex, marked moveAgain. The local user's
		// statistics go into their own entry, or into a separate entry when they did not earn
		// another move.
		if (addUser)
		{
			List<object> userList = new List<object>();
			bool isMeInMoveAgain = false;
			for (int i = 0; i < moveAgainIndex.Count; i++)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				int userId = hunterGameData.users[moveAgainIndex[i]].userID;
				if ((int)GlobalData.GetInstance().playerProfile.userId == userId)
				{
					isMeInMoveAgain = true;
					dict.Add("point", getCurrentScore());
					dict.Add("kill", kill1 + kill2 + kill3 + kill4);
					dict.Add("damage", damage);
					dict.Add("hurt", hurt);
					dict.Add("die", die);
				}
				dict.Add("userID", userId);
				dict.Add("moveAgain", true);
				userList.Add(dict);
			}
			if (!isMeInMoveAgain)
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("userID", GlobalData.GetInstance().playerProfile.userId);
				dict.Add("point", getCurrentScore());
				dict.Add("kill", kill1 + kill2 + kill3 + kill4);
				dict.Add("damage", damage);
				dict.Add("hurt", hurt);
				dict.Add("die", die);
				userList.Add(dict);
			}
			syncData.Add("user", userList);
		}
		if (clearMoveAgainIndex)
		{
			moveAgainIndex.Clear();
		}
	}

	/// <summary>
	/// Nothing happens until a lastAction has arrived. sync_save restores the whole controller and
	/// records the messageID as applied. Other keys only move objects and set hero hit count and
	/// SP.
	/// </summary>
	private void applySyncData(string key)
	{
		if (lastSyncData == null)
		{
			return;
		}
		key = "sync_" + key;
		if (key == "sync_save")
		{
			if (lastSyncData.ContainsKey(key))
			{
				TempSceneControllerData data = JsonUtility.FromJson<TempSceneControllerData>(lastSyncData[key] as string);
				load(data);
				messageID = hunterGameData.messageID;
				hunterGameData.synced = true;
			}
		}
		else 
		{
			if (lastSyncData.ContainsKey(key))
			{
				Dictionary<string, object> dict = lastSyncData[key] as Dictionary<string, object>;
				if (dict.ContainsKey("hero"))
				{
					List<object> list = dict["hero"] as List<object>;
					int heroEntry = 0;
					// Hero entries were written only for non-null slots, so heroEntry advances
					// only on non-null heroes here. That keeps entry n matched to the nth active
					// hero.
					for (int i = 0; heroEntry < list.Count && i < mHeroesList.Count; i++)
					{
						if (mHeroesList[i] != null)
						{
							Dictionary<string, object> _dict = list[heroEntry++] as Dictionary<string, object>;
							Vector2 pos = new Vector2(Convert.ToSingle(_dict["posX"]), Convert.ToSingle(_dict["posY"]));
							int hit = (int)_dict["hit"];
							int sp = (int)_dict["sp"];
							mHeroesList[i].setPosition(pos.x, pos.y);
							mHeroesList[i].setHitCount(hit, true, false, true);
							mHeroesList[i].mSuperSkillControl.setSP(sp);
						}
					}
				}
				if (dict.ContainsKey("monster"))
				{
					List<object> list = dict["monster"] as List<object>;
					// Monster, prop and bomb entries are matched to the local lists by the raw
					// index i.
					for (int i = 0; i < list.Count && i < mMonsterList.Count; i++)
					{
						if (mMonsterList[i] != null)
						{
							Dictionary<string, object> _dict = list[i] as Dictionary<string, object>;
							Vector2 pos = new Vector2(Convert.ToSingle(_dict["posX"]), Convert.ToSingle(_dict["posY"]));
							mMonsterList[i].setPosition(pos.x, pos.y);
						}
					}
				}
				if (dict.ContainsKey("props"))
				{
					List<object> list = dict["props"] as List<object>;
					for (int i = 0; i < list.Count && i < propsController.propsList.Count; i++)
					{
						if (propsController.propsList[i] != null)
						{
							Dictionary<string, object> _dict = list[i] as Dictionary<string, object>;
							Vector2 pos = new Vector2(Convert.ToSingle(_dict["posX"]), Convert.ToSingle(_dict["posY"]));
							propsController.propsList[i].setPosition(pos.x, pos.y);
						}
					}
				}
				if (dict.ContainsKey("bombs"))
				{
					List<object> list = dict["bombs"] as List<object>;
					for (int i = 0; i < list.Count && i < mBombList.Count; i++)
					{
						if (mBombList[i] != null)
						{
							Dictionary<string, object> _dict = list[i] as Dictionary<string, object>;
							Vector2 pos = new Vector2(Convert.ToSingle(_dict["posX"]), Convert.ToSingle(_dict["posY"]));
							mBombList[i].setPosition(pos.x, pos.y);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// On the local turn the timer stops, the marks are cleared and the flick action is sent. The
	/// flick parameters and the hero's team index are then stored as moveData, which the other
	/// clients replay through _move.
	/// </summary>
	public override void afterFlick(Vector2 dir, float speed, float flickTime, bool leftUp, bool holdFlick)
	{
		if (isSelfRound)
		{
			StopCoroutine("timer");
		}
		_syncData("beforeMove");
		disableMark();
		hideAllMark();
		if (isSelfRound)
		{
			// emitAction goes through emit, which clears syncData, so moveData is added after it.
			emitAction("flick");
			BattleUIController_Hunter.instance.hidePass(false);
		}
		if (isSelfRound)
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("dirX", dir.x);
			dict.Add("dirY", dir.y);
			dict.Add("speed", speed);
			dict.Add("flickTime", flickTime);
			dict.Add("leftUp", leftUp);
			dict.Add("holdFlick", holdFlick);
			dict.Add("teamId", (int)heroesList[(int)currentHeroID].teamID);
			syncData.Add("moveData", dict);
		}
	}

	/// <summary>
	/// Tells the server which kind of action the local player has started.
	/// </summary>
	protected void emitAction(string type)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("action", type);
		emit(SocketRequest.action, dict);
	}
	
	/// <summary>
	/// An extra move earned on the local turn is noted so that _StartRound sends the move with a
	/// full save.
	/// </summary>
	protected override void HeroEnd()
	{
		base.HeroEnd();
		if (isSelfRound)
		{
			if (moveAgain)
			{
				moveAgainFlag = true;
			}
		}
	}
	
	/// <summary>
	/// The mover sends its move and then runs the monster phase itself. Other clients only reopen
	/// their queue here; the monster phase on their side comes from nextUserTurn.
	/// </summary>
	protected override IEnumerator MonsterStart()
	{
		if (isSelfRound)
		{
			submitMove();
			showProgress(Translate.T("HUNTER_PROGRESS_MONSTER_MOVE"), HudHuntingProgressType.WARNING);
			yield return StartCoroutine(base.MonsterStart());
		}
		readyNext = true;
	}

	/// <summary>
	/// Sends everything collected in syncData during the move, with a full snapshot first when save
	/// is true.
	/// </summary>
	void submitMove(bool save = false)
	{
		if (save)
		{
			addSyncData("save");
		}
		emit(SocketRequest.move, syncData);
	}

	/// <summary>
	/// currentMap is set before emit, so the currentMap field that emit adds already carries the
	/// new map.
	/// </summary>
	void submitChangeMap(int mapID)
	{
		addSyncData("save");
		syncData.Add("nextMap", mapID);
		currentMap = mapID;
		emit(SocketRequest.changeMap, syncData);
	}

	protected override void beforeHeroAttack()
	{
		_syncData("beforeHeroAttack");
	}
	
	protected override void beforeHeroEnd()
	{
		_syncData("beforeHeroEnd");
	}
	
	protected override void beforeMonsterEnd()
	{
		_syncData("beforeMonsterEnd");
	}
	
	public override void afterMonsterMove()
	{
		_syncData("afterMonsterMove");
	}
	
	public override void afterBossMove()
	{
		_syncData("afterBossMove");
	}
	
	/// <summary>
	/// monsterMoveCount is adjusted by count, which the callers may pass as positive or negative.
	/// Once it reaches zero or below, one of the two move-end sync hooks runs, chosen by isBoss.
	/// </summary>
	public override void checkMonsterMoveEnd(int count, bool isBoss = false)
	{
		monsterMoveCount += count;
		if (monsterMoveCount <= 0)
		{
			if (isBoss)
			{
				afterMonsterMove();
			}
			else
			{
				afterBossMove();
			}
		}
	}
	
	public override void beforeUseSkill()
	{
		_syncData("beforeUseSkill");
	}
	
	public void beforeUseSkillEnd()
	{
		_syncData("beforeUseSkillEnd");
	}
	
	public void beforeUseItemEnd()
	{
		_syncData("beforeUseItemEnd");
	}
	
	/// <summary>
	/// Only the local player records a skill. The payload holds the hero team index, the position,
	/// scale and rotation of the range object, the optional second position, the chosen team, and
	/// the targets grouped by type. The payload is sent later by useSkillEnd.
	/// </summary>
	public override void onConfirmUseSkill(Transform rotateObject, List<BattleObject> targetList, List<int> teamList, Transform baseObject = null)
	{
		if (isSelfRound)
		{
			// emitAction clears syncData through emit, so the skill data is added after this call.
			emitAction("heroSkill");
			BattleUIController_Hunter.instance.hidePass(false);
			syncData.Add("heroTeamID", playerCurrentHeroIndex[myPlayerIndex]);
			if (rotateObject != null)
			{
				syncData.Add("rangePosX", rotateObject.position.x);
				syncData.Add("rangePosY", rotateObject.position.y);
				syncData.Add("rangePosZ", rotateObject.position.z);
				if (baseObject != null)
				{
					syncData.Add("range2PosX", baseObject.position.x);
					syncData.Add("range2PosY", baseObject.position.y);
					syncData.Add("range2PosZ", baseObject.position.z);
				}
				syncData.Add("rangeScale", rotateObject.localScale.y);
				syncData.Add("rangeRotate", rotateObject.rotation.eulerAngles.z);
			}
			if (teamList != null)
			{
				List<object> team = new List<object>();
				for (int i = 0; i < teamList.Count; i++)
				{
					team.Add(teamList[i]);
				}
				syncData.Add("team", team);
			}
			// Targets are stored as lists of indexes per type, for example {"monster":[0,2]} for
			// the first and third monster. A type outside these cases keeps index -1.
			Dictionary<string, object> targetDict = new Dictionary<string, object>();
			if (targetList != null)
			{
				for (int i = 0; i < targetList.Count; i++)
				{
					string type = string.Empty;
					int index = -1;
					if (targetList[i].battleObjectType == BattleObject.BattleObjectType.HERO)
					{
						type = "hero";	
						index = mHeroesList.IndexOf((targetList[i] as Heros));
					}
					else if (targetList[i].battleObjectType == BattleObject.BattleObjectType.HERO_NPC)
					{
						type = "heroNpc";
						index = heroNpcList.IndexOf(targetList[i] as HeroNpc);
					}
					else if (targetList[i].battleObjectType == BattleObject.BattleObjectType.MONSTER || targetList[i].battleObjectType == BattleObject.BattleObjectType.BOSS)
					{
						type = "monster";
						index = mMonsterList.IndexOf(targetList[i] as Monster);
					}
					else if (targetList[i].battleObjectType == BattleObject.BattleObjectType.SUMMON)
					{
						type = "summon";
						index = mSummonsList.IndexOf(targetList[i] as Summon);
					}
					else if (targetList[i].battleObjectType == BattleObject.BattleObjectType.PROPS)
					{
						type = "props";
						index = propsController.heroCanAttackList.IndexOf(targetList[i]);
					}
					List<object> list = null;
					if (targetDict.ContainsKey(type))
					{
						list = targetDict[type] as List<object>;
					}
					else 
					{
						list = new List<object>();
						targetDict.Add(type, list);
					}
					list.Add(index);
				}
			}
			syncData.Add("target", targetDict);
		}
	}

	/// <summary>
	/// Scales a seed value into the range; the cast truncates. With value 0.37, min 2 and max 10: 8
	/// × 0.37 + 2 = 4.96, which gives 4.
	/// </summary>
	public override int getRandomRange(int min, int max)
	{
		float value = getRandomValue();
		int randomInt = (int)((max - min) * value + min);
		return randomInt;
	}
	
	/// <summary>
	/// Values come from the server's seed list, not a local generator, so clients that read the
	/// same list in the same order draw the same numbers. A seed of 37 gives 0.37, and the index
	/// wraps to 0 after the last entry.
	/// </summary>
	public override float getRandomValue()
	{
		int intValue = hunterGameData.seed[randomSeedIndex];
		float floatValue = intValue / 100.0f;
		randomSeedIndex++;
		if (randomSeedIndex >= hunterGameData.seed.Count)
		{
			randomSeedIndex = 0;
		}
		return floatValue;
	}

	/// <summary>
	/// Refreshes the z position of each surviving active hero after a map change.
	/// </summary>
	private void updateHeroZ()
	{
		for (int i = 0; i < heroesList.Count; i++)
		{
			if (heroesList[i] != null)
			{
				if (heroesList[i].surival)
				{
					heroesList[i].updateZ();
				}
			}
		}
	}

	/// <summary>
	/// Only the local player's icons follow whose hero is current.
	/// </summary>
	protected override void HeroStart_setIconCurrent(Heros hero)
	{
		if (isSelfRound)
		{
			battleUIController.setIconCurrent(hero);
		}
	}

	protected override void HeroStart_setIconNormal(Heros hero)
	{
		if (isSelfRound)
		{
			battleUIController.setIconNormal(hero);
		}
	}
	
	/// <summary>
	/// Only the player whose turn it is may act.
	/// </summary>
	public override bool canAction()
	{
		return isSelfRound;
	}
	
	/// <summary>
	/// When there is a payload, currentMap is written into syncData, so it reaches the server only
	/// when syncData itself is the payload. syncData is cleared after every call.
	/// </summary>
	private void emit(string request, Dictionary<string, object> data = null)
	{
		if (data != null)
		{
			if (syncData.ContainsKey("currentMap"))
			{
				syncData["currentMap"] = currentMap;
			}
			else
			{
				syncData.Add("currentMap", currentMap);
			}
		}
		SocketController.instance.emit(request, data);
		syncData.Clear();
	}

	/// <summary>
	/// Registers one handler per server message type on the shared socket controller.
	/// </summary>
	protected void setCallback()
	{
		SocketController.instance.setCallback(SocketResultType.disconnected, onClose);
		SocketController.instance.setCallback(SocketResultType.actioned, onMessage_actioned);
		SocketController.instance.setCallback(SocketResultType.move, onMessage_move);
		SocketController.instance.setCallback(SocketResultType.heroSkill, onMessage_heroSkill);
		SocketController.instance.setCallback(SocketResultType.changeHero, onMessage_changeHero);
		SocketController.instance.setCallback(SocketResultType.useItem, onMessage_useItem);
		SocketController.instance.setCallback(SocketResultType.nextUserTurn, onMessage_nextUserTurn);
		SocketController.instance.setCallback(SocketResultType.newPlayer, onMessage_newPlayer);
		SocketController.instance.setCallback(SocketResultType.kickPlayer, onMessage_kickPlayer);
		SocketController.instance.setCallback(SocketResultType.playerLeave, onMessage_playerLeave);
		SocketController.instance.setCallback(SocketResultType.allReady, onMessage_allReady);
		SocketController.instance.setCallback(SocketResultType.msg, onMessage_msg);
		SocketController.instance.setCallback(SocketResultType.emoji, onMessage_emoji);
		SocketController.instance.setCallback(SocketResultType.readyOK, onMessage_readyOK);
		SocketController.instance.setCallback(SocketResultType.result, onMessage_result);
		SocketController.instance.setCallback(SocketResultType.mark, onMessage_mark);
		SocketController.instance.setCallback(SocketResultType.isKicked, onMessage_isKicked);
		SocketController.instance.setCallback(SocketResultType.roomClosed, onMessage_roomClosed);
	}

	/// <summary>
	/// Applies a server reply: the room fields go to hunterGameData, lastAction goes to
	/// lastSyncData, the server time goes to TimerController, and the score display is refreshed.
	/// </summary>
	void updateServerData(string data, bool cleanUp = false)
	{
		Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
		if (dict.ContainsKey("room"))
		{
			Dictionary<string, object> room = dict["room"] as Dictionary<string, object>;
			updateHunterGameData(room);
			updateLastSyncDataFromServer(room, cleanUp);
		}
		if (dict.ContainsKey("serverTime"))
		{
			TimerController.getInstance().updateCurrentTime(dict["serverTime"]);
		}
		updateScore();
	}

	private void addQueue(HunterAction type, string data)
	{
		actionQueue.Enqueue(new KeyValuePair<HunterAction, string>(type, data));
	}
	
	/// <summary>
	/// Returns a default pair when the queue is empty; FixedUpdate calls runQueue only when the
	/// queue holds something.
	/// </summary>
	KeyValuePair<HunterAction, string> getQueue()
	{
		if (actionQueue.Count > 0)
		{
			return actionQueue.Dequeue();
		}
		else 
		{
			return new KeyValuePair<HunterAction, string>();
		}
	}

	/// <summary>
	/// Replays one queued event. If checkSync finds that this client is behind, only NextUserTurn
	/// is applied, to catch up on the room state and report ready, and the other events are
	/// dropped. Otherwise readyNext is cleared until the handler finishes.
	/// </summary>
	void runQueue()
	{
		KeyValuePair<HunterAction, string> action = getQueue();
		checkSync(action.Value);
		if (!hunterGameData.synced)
		{
			if (action.Key == HunterAction.NextUserTurn)
			{
				updateServerData(action.Value);
				checkNewPlayer();
			}
			return;
		}
		readyNext = false;
		if (action.Key == HunterAction.Action)
		{
			actioned(action.Value);
		}
		else if (action.Key == HunterAction.Move)
		{
			move(action.Value);
		}
		else if (action.Key == HunterAction.HeroSkill)
		{
			heroSkill(action.Value);
		}
		else if (action.Key == HunterAction.ChangeHero)
		{
			changeHero(action.Value);
		}
		else if (action.Key == HunterAction.BattleItem)
		{
			useItem(action.Value);
		}
		else if (action.Key == HunterAction.ActionBreak)
		{
			StartCoroutine(ActionBreak());
		}
		else if (action.Key == HunterAction.NextUserTurn)
		{
			nextUserTurn(action.Value);
		}
		else if (action.Key == HunterAction.CheckReady)
		{
			checkNewPlayer();
		}
	}

	/// <summary>
	/// Marks the client as synced when the server's oldActionID equals the local actionID. A
	/// payload without room, such as "{}", leaves the flag unchanged.
	/// </summary>
	void checkSync(string data)
	{
		Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
		if (dict.ContainsKey("room"))
		{
			Dictionary<string, object> room = dict["room"] as Dictionary<string, object>;
			if (room.ContainsKey("oldActionID"))
			{
				hunterGameData.synced = (int)room["oldActionID"] == hunterGameData.actionID;
			}
		}
	}

	/// <summary>
	/// Keeps actionLock set for delay seconds after the server replied.
	/// </summary>
	IEnumerator ActionLock(float delay = 1f)
	{
		yield return new WaitForSeconds(delay);
		actionLock = false;
	}

	/// <summary>
	/// Reopens the queue after a short pause, so the next replay starts after the skill, swap or
	/// item has played.
	/// </summary>
	IEnumerator ActionBreak(float delay = 0.5f)
	{
		yield return new WaitForSeconds(delay);
		readyNext = true;
	}
	
	/// <summary>
	/// The server messages below follow the same pattern: the active client handles the reply at
	/// once, and others queue it for ordered replay.
	/// </summary>
	void onMessage_actioned(string data)
	{
		if (isSelfRound)
		{
			actioned(data);
		}
		else
		{
			addQueue(HunterAction.Action, data);
		}
	}

	void onMessage_move(string data)
	{
		if (isSelfRound)
		{
			move(data);
		}
		else
		{
			addQueue(HunterAction.Move, data);
		}
	}
	
	void onMessage_heroSkill(string data)
	{
		if (isSelfRound)
		{
			heroSkill(data);
		}
		else
		{
			// A pause follows in the queue so the next event waits for the skill to play out.
			addQueue(HunterAction.HeroSkill, data);
			addQueue(HunterAction.ActionBreak, "{}");
		}
	}
	
	void onMessage_changeHero(string data)
	{
		if (isSelfRound)
		{
			// The local swap was already made; the reply only starts the countdown that releases
			// actionLock.
			StartCoroutine(ActionLock());
		}
		else
		{
			addQueue(HunterAction.ChangeHero, data);
			addQueue(HunterAction.ActionBreak, "{}");
		}
	}

	void onMessage_useItem(string data)
	{
		if (isSelfRound)
		{
			useItem(data);
		}
		else
		{
			addQueue(HunterAction.BattleItem, data);
			addQueue(HunterAction.ActionBreak, "{}");
		}
	}
	
	void onMessage_nextUserTurn(string data)
	{
		if (isSelfRound)
		{
			nextUserTurn(data);
		}
		else
		{
			addQueue(HunterAction.NextUserTurn, data);
		}
	}
	
	/// <summary>
	/// Acknowledgement of an action; it only opens the queue again.
	/// </summary>
	void actioned(string data)
	{
		readyNext = true;
	}
	
	/// <summary>
	/// Replays another player's flick from lastAction. If their active hero differs from the hero
	/// in moveData, the hero is switched first and the flick follows one second later.
	/// </summary>
	void move(string data)
	{
		if (!isSelfRound)
		{
			updateServerData(data);
			Dictionary<string, object> moveData = lastSyncData["moveData"] as Dictionary<string, object>;
			int playerId = (int)moveData["teamId"];
			if ((int)heroesList[(int)currentHeroID].teamID != playerId)
			{
				_ChangeHero(playerId, false);
				StartCoroutine(_move(1f, moveData));
			}
			else
			{
				StartCoroutine(_move(0f, moveData));
			}
		}
	}
	
	/// <summary>
	/// Calls base.GetFlick directly because the override in this class refuses flicks when it is
	/// not the local turn.
	/// </summary>
	IEnumerator _move(float f, Dictionary<string, object> moveData)
	{
		yield return new WaitForSeconds(f);
		Vector2 dir = new Vector2(Convert.ToSingle(moveData["dirX"]), Convert.ToSingle(moveData["dirY"]));
		float speed = Convert.ToSingle(moveData["speed"]);
		float flickTime = Convert.ToSingle(moveData["flickTime"]);
		bool leftUp = (bool)moveData["leftUp"];
		bool holdFlick = (bool)moveData["holdFlick"];
		base.GetFlick(dir, speed, flickTime, leftUp, holdFlick);
		showProgress(Translate.T("HUNTER_PROGRESS_PLAYER_MOVE", new object[] { (int)mCurrentHeroID + 1 }), HudHuntingProgressType.NATURAL);
	}
	
	/// <summary>
	/// The mover releases actionLock and starts the next turn state. Others replay the skill from
	/// lastSyncData with the current player's hero and SP control.
	/// </summary>
	void heroSkill(string data)
	{
		updateServerData(data);
		if (isSelfRound)
		{		
			StartCoroutine(ActionLock());
			setUserTurn(data);
		}
		else 
		{
			StartCoroutine(mSuperSkillController.useSkillByData((int)mCurrentHeroID, heroesList[(int)mCurrentHeroID].mSuperSkillControl, lastSyncData));
		}
	}
	
	/// <summary>
	/// Replays another player's swap without sending anything back.
	/// </summary>
	void changeHero(string data)
	{
		if (!isSelfRound)
		{
			updateServerData(data);
			int teamId = (int)lastSyncData["heroTeamID"];
			_ChangeHero(teamId, false);
		}
	}
	
	/// <summary>
	/// The reply is applied with cleanUp. The mover then sets up its turn and syncs the returned
	/// data. Other clients replay the item: REBIRTH revives the hero at teamId, and any other type
	/// runs the local item path, which sends nothing when it is not the local turn.
	/// </summary>
	public void useItem(string data)
	{
		updateServerData(data, true);
		if (isSelfRound)
		{
			setUserTurn(data);
			ServerReturnData serverReturnData = JsonUtility.FromJson<ServerReturnData>(data);
			DB.GetInstance().StartCoroutine(DB.GetInstance().syncDB(serverReturnData.sync, gameObject));
		}
		else 
		{
			int type = (int)lastSyncData["type"];
			Stage.RewardType rewardType = (Stage.RewardType)type;
			if (rewardType == Stage.RewardType.REBIRTH)
			{
				int teamId = (int)lastSyncData["teamId"];
				battleUIController.reviveOneCallback(heroesList[(int)currentHeroID], hunterHeroList[(int)currentHeroID][teamId]);
			}
			else
			{
				_submitUseBattleItem(rewardType);
			}
		}
	}
	
	/// <summary>
	/// Main turn handler; currentAction in the reply decides what this client does next. The reply
	/// is applied with cleanUp, and a new round is flagged.
	/// </summary>
	void nextUserTurn(string data)
	{
		updateServerData(data, true);
		newRoundFlag = true;
		if (isSelfRound)
		{
			messageID = hunterGameData.messageID;
		}
		// Wait before reporting ready. The active player who is also the mover uses the server's
		// wait in milliseconds, for example 1500 gives 1.5 s. Other non-leaders wait 0.5 s, and
		// the leader does not wait.
		bool isMyTurn = hunterGameData.userMove == myPlayerIndex;
		if (isSelfRound && isMyTurn && hunterGameData.wait > 0)
		{
			wait = hunterGameData.wait / 1000f;
		}
		else if (!isLeader)
		{
			wait = 0.5f;
		}
		else
		{
			wait = 0f;
		}
		allReady = false;
		// A client that joined mid-game ignores turns until the room leaves the action state. It
		// then loads the map from lastAction when it is a later map different from its own, or
		// else hides the loading screen and reports ready.
		if (midJoinStartedGame)
		{
			if (hunterGameData.currentAction != "action")
			{
				midJoinStartedGame = false;
				if (lastSyncData.ContainsKey("currentMap"))
				{
					checkReady = true;
					int map = (int)lastSyncData["currentMap"];
					if (currentMap != map && map > 1)
					{
						currentMap = map;
						changeMap(currentMap, true);
					}
					else 
					{
						BattleUIController_Hunter.instance.hideMidJoinLoading();
						checkNewPlayer();
					}
				}
				else 
				{
					BattleUIController_Hunter.instance.hideMidJoinLoading();
					checkNewPlayer();
				} 
			}
		}
		else if (hunterGameData.currentAction == "move")
		{
			if (hunterGameData.leaderLogic && isLeader)
			{
				showProgress(Translate.T("HUNTER_PROGRESS_MONSTER_MOVE"), HudHuntingProgressType.WARNING);
				StartCoroutine(base.MonsterStart());
			}
			else
			{
				if (isSelfRound)
				{
					checkNewPlayer();
				}
				else
				{
					checkReady = true;
					Dictionary<string, object> moveData = lastSyncData["moveData"] as Dictionary<string, object>;
					int playerId = (int)moveData["teamId"];
					if ((int)heroesList[(int)currentHeroID].teamID != playerId)
					{
						_ChangeHero(playerId, false);
						StartCoroutine(_move(1f, moveData));
					}
					else
					{
						StartCoroutine(_move(0f, moveData));
					}
				}
			}
		}
		else if (hunterGameData.currentAction == "monster")
		{
			checkReady = true;
			if (isLeader && hunterGameData.gameOver)
			{
				if (!isSelfRound)
				{
					showProgress(Translate.T("HUNTER_PROGRESS_MONSTER_MOVE"), HudHuntingProgressType.WARNING);
					StartCoroutine(base.MonsterStart());
					addQueue(HunterAction.CheckReady, "{}");
				}
				else
				{
					checkNewPlayer();
				}
			}
			else if (isSelfRound || (hunterGameData.leaderLogic && isLeader))
			{
				base._EndRound(hunterGameData.resetTurn);
			}
			else
			{
				showProgress(Translate.T("HUNTER_PROGRESS_MONSTER_MOVE"), HudHuntingProgressType.WARNING);
				StartCoroutine(base.MonsterStart());
			}
		}
		else if (hunterGameData.currentAction == "changeMap")
		{
			checkReady = true;
			if (!isSelfRound)
			{
				updateServerData(data);
				Dictionary<string, object> moveData = lastSyncData["moveData"] as Dictionary<string, object>;
				int playerId = (int)moveData["teamId"];
				if ((int)heroesList[(int)currentHeroID].teamID != playerId)
				{
					_ChangeHero(playerId, false);
					StartCoroutine(_move(1f, moveData));
				}
				else
				{
					StartCoroutine(_move(0f, moveData));
				}
			}
		}
		else if (hunterGameData.currentAction == "pass")
		{
			handlePass();
			checkNewPlayer();
		}
		else if (hunterGameData.currentAction == "playerLeave" || hunterGameData.currentAction == "playerNoShow")
		{
			checkNewPlayer();
		}
		else if (hunterGameData.currentAction == "continue")
		{
			if (isSelfRound)
			{
				ServerReturnData serverReturnData = JsonUtility.FromJson<ServerReturnData>(data);
				DB.GetInstance().StartCoroutine(DB.GetInstance().syncDB(serverReturnData.sync, gameObject));
				checkNewPlayer();
			}
			else 
			{
				checkReady = true;
				submitContinue(0,0);
			}
		}
	}
	
	/// <summary>
	/// Copies the room fields into hunterGameData. Absent flags reset to false, and maxMove, move,
	/// totalPoint and the action ids reset to defaults. newSeed, userTurn, userMove, currentType,
	/// currentAction, messageID and wait keep their old values when absent.
	/// </summary>
	public void updateHunterGameData(Dictionary<string, object> room)
	{
		if (room.ContainsKey("newSeed"))
		{
			if(hunterGameData.newSeed == null)
			{
				hunterGameData.newSeed = new List<int>();
			}
			else 
			{
				hunterGameData.newSeed.Clear();
			}
			List<object> _newSeed = room["newSeed"] as List<object>;
			for(int i = 0; i < _newSeed.Count; i++)
			{
				hunterGameData.newSeed.Add((int)_newSeed[i]);
			}
		}
		if (room.ContainsKey("userTurn"))
		{
			hunterGameData.userTurn = (int)room["userTurn"];
		}
		if (room.ContainsKey("userMove"))
		{
			hunterGameData.userMove = (int)room["userMove"];
		}
		if (room.ContainsKey("currentType"))
		{
			hunterGameData.currentType = (string)room["currentType"];
		}
		if (room.ContainsKey("currentAction"))
		{
			hunterGameData.currentAction = (string)room["currentAction"];
		}
		if (room.ContainsKey("resetTurn"))
		{
			hunterGameData.resetTurn = (bool)room["resetTurn"];
		}
		else 
		{
			hunterGameData.resetTurn = false;
		}
		if (room.ContainsKey("updateInfo"))
		{
			hunterGameData.updateInfo = (bool)room["updateInfo"];
		}
		else 
		{
			hunterGameData.updateInfo = false;
		}
		// With updateInfo the whole list is staged for check, because players may have joined or
		// left. Otherwise only point and moved are updated in each occupied slot, and a missing
		// field resets to 0 or false.
		if (room.ContainsKey("users"))
		{
			if (hunterGameData.updateInfo)
			{
				if (newUserDataList == null)
				{
					newUserDataList = new List<HunterUserData>();
				}
				else
				{
					newUserDataList.Clear();
				}
				List<object> newUsers = room["users"] as List<object>;
				for (int i = 0; i < newUsers.Count; i++)
				{
					if (newUsers[i] != null)
					{
						newUserDataList.Add(new HunterUserData(newUsers[i] as Dictionary<string, object>));
					}
					else
					{
						newUserDataList.Add(null);
					}
				}
			}
			else 
			{
				List<object> users = room["users"] as List<object>;
				for (int i = 0; i < hunterGameData.users.Count; i++)
				{
					if (hunterGameData.users[i] != null && users[i] != null)
					{
						Dictionary<string, object> _user = users[i] as Dictionary<string, object>;
						if (_user.ContainsKey("point"))
						{
							hunterGameData.users[i].point = (int)(users[i] as Dictionary<string, object>)["point"];
						}
						else
						{
							hunterGameData.users[i].point = 0;
						}
						if (_user.ContainsKey("moved"))
						{
							hunterGameData.users[i].moved = (bool)(users[i] as Dictionary<string, object>)["moved"];
						}
						else 
						{
							hunterGameData.users[i].moved = false;
						}
					}
				}
			}
		}
		if (room.ContainsKey("gameOver"))
		{
			hunterGameData.gameOver = (bool)room["gameOver"];
		}
		else 
		{
			hunterGameData.gameOver = false;
		}
		// A received table replaces the item use counts; without one the counts are cleared.
		if (room.ContainsKey("itemUse"))
		{
			if(hunterGameData.itemUse == null)
			{
				hunterGameData.itemUse = new Dictionary<string, object>();
			}
			else 
			{
				hunterGameData.itemUse.Clear();
			}
			hunterGameData.itemUse = room["itemUse"] as Dictionary<string,object>;
		}
		else 
		{
			hunterGameData.itemUse.Clear();
		}
		if (room.ContainsKey("midJoin"))
		{
			hunterGameData.midJoin = (bool)room["midJoin"];			
		}
		else 
		{
			hunterGameData.midJoin = false;
		}
		if (room.ContainsKey("canPass"))
		{
			hunterGameData.canPass = (bool)room["canPass"];			
		}
		else 
		{
			hunterGameData.canPass = false;
		}
		if (room.ContainsKey("messageID"))
		{
			hunterGameData.messageID = (int)room["messageID"];			
		}
		if (room.ContainsKey("leaderLogic"))
		{
			hunterGameData.leaderLogic = (bool)room["leaderLogic"];			
		}
		else 
		{
			hunterGameData.leaderLogic = false;
		}
		if (room.ContainsKey("wait"))
		{
			hunterGameData.wait = (int)room["wait"];			
		}
		// 9999 stands for no move limit when the server sends none.
		if (room.ContainsKey("maxMove"))
		{
			hunterGameData.maxMove = (int)room["maxMove"];
		}
		else 
		{
			hunterGameData.maxMove = 9999;
		}
		if (room.ContainsKey("move"))
		{
			hunterGameData.move = (int)room["move"];
		}
		else 
		{
			hunterGameData.move = 0;
		}
		if (room.ContainsKey("totalPoint"))
		{
			hunterGameData.totalPoint = (int)room["totalPoint"];
		}
		else 
		{
			hunterGameData.totalPoint = 0;
		}
		if (room.ContainsKey("oldActionID"))
		{
			hunterGameData.oldActionID = (int)room["oldActionID"];
		}
		else 
		{
			hunterGameData.oldActionID = 0;
		}
		if (room.ContainsKey("actionID"))
		{
			hunterGameData.actionID = (int)room["actionID"];
		}
		else 
		{
			hunterGameData.actionID = 0;
		}
	}
	
	/// <summary>
	/// The pass is sent with an empty payload, then the timer stops and the hero is hidden locally
	/// without waiting for the reply.
	/// </summary>
	public void pass()
	{
		BattleUIController_Hunter.instance.hideAllUI();
		Dictionary<string, object> dict = new Dictionary<string, object>();
		emit(SocketRequest.pass, dict);
		StopCoroutine("timer");
		handlePass();
	}
	
	/// <summary>
	/// Marks the slot as kicked locally and sends its userID.
	/// </summary>
	public void kickPlayer(int index)
	{
		hunterGameData.users[index].isKicked = true;
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("userID", hunterGameData.users[index].userID);
		emit(SocketRequest.kickPlayer, dict);
	}
	
	/// <summary>
	/// A cancelled skill sends the flow straight to the end-game check.
	/// </summary>
	public override void CancelUseSkill_UpdateRoundFlow()
	{
		UpdateRoundStates((int)RoundStates.CHECKENDGAME);
	}
	
	/// <summary>
	/// In this mode mCurrentHeroID holds the index of the moving player's slot, so it is the local
	/// turn when that index equals myPlayerIndex. The move counter comes from the server.
	/// </summary>
	private void updateUserRound()
	{
		mCurrentHeroID = hunterGameData.userMove;
		isSelfRound = (int)mCurrentHeroID == myPlayerIndex;
		moveAgainIndex.Clear();
		moveCount = hunterGameData.move;
	}
	
	/// <summary>
	/// Replaces the seed list with the latest newSeed and starts reading from its first value.
	/// </summary>
	private void updateSeed()
	{
		if (hunterGameData.seed == null)
		{
			hunterGameData.seed = new List<int>();
		}
		else
		{
			hunterGameData.seed.Clear();
		}
		hunterGameData.seed.AddRange(hunterGameData.newSeed);
		randomSeedIndex = 0;
	}
	
	/// <summary>
	/// Counts down the local turn. The fractional part is waited first so that the display shows
	/// whole seconds. For example 12.4 waits 0.4 s and then counts from 12. After that it subtracts
	/// the real elapsed time on each fixed step.
	/// </summary>
	IEnumerator timer()
	{
		if (isSelfRound)
		{
			if (timeLeft > 0f)
			{
				BattleUIController_Hunter.instance.setTimer(timeLeft);
				float _time = timeLeft % 1f;
				timeLeft -= _time;
				yield return new WaitForSeconds(_time);
				BattleUIController_Hunter.instance.setTimer(timeLeft);
				timerLastTime = TimerController.getInstance().getCurrentTime();
				bool closed = false;
				while (timeLeft > 0f)
				{
					yield return new WaitForFixedUpdate();
					DateTime currentTime = TimerController.getInstance().getCurrentTime();
					float sec = Convert.ToSingle((currentTime - timerLastTime).TotalSeconds);					
					timerLastTime = currentTime;
					timeLeft -= sec;
					BattleUIController_Hunter.instance.setTimer(timeLeft);
					// The action UI is hidden once, when five seconds remain; CanUseSkill also
					// refuses skills from then on.
					if (timeLeft <= 5f && !closed)
					{
						closed = true;
						BattleUIController_Hunter.instance.hideAllUI();
					}
				}
				// When time runs out, an empty flick is made for the player. At game over only the
				// continue prompt is hidden.
				if (!hunterGameData.gameOver)
				{
					BattleUIController_Hunter.instance.hideAllUI();
					GetFlick(new Vector2(0f, 0f), 0f, 5f, false);
				}
				else
				{
					battleUIController.hideContinue();
				}
			}
		}
	}
	
	/// <summary>
	/// On the local turn skills are refused in the last five seconds and while a swap or skill
	/// waits on the server.
	/// </summary>
	public override bool CanUseSkill()
	{
		if (isSelfRound)
		{
			if (timeLeft < 5f)
			{
				return false;
			}
			return canAction() && !actionLock;
		}
		else
		{
			return base.CanUseSkill();
		}
	}
	
	/// <summary>
	/// Overridden with an empty body, so nothing runs at this step in this mode.
	/// </summary>
	protected override void FinishSkill_HeroStart()
	{
		
	}
	
	/// <summary>
	/// Records the post-skill snapshot. The mover then sends the skill and locks actions until the
	/// reply; the other clients start the next turn state.
	/// </summary>
	protected override void useSkillEnd()
	{
		beforeUseSkillEnd();
		if (isSelfRound)
		{
			actionLock = true;
			emit(SocketRequest.heroSkill, syncData);
		}
		else 
		{
			setUserTurn();
		}
		readyNext = true;
	}
	
	/// <summary>
	/// For each monster at 0 HP, records once the userIDs of the players whose heroes attacked it.
	/// Later passes leave the list unchanged because it is no longer null.
	/// </summary>
	protected override void updateMonsterKill()
	{
		for (int i = 0; i < mMonsterList.Count; i++)
		{
			if (mMonsterList[i] != null)
			{
				if ((float)mMonsterList[i].hP == 0)
				{
					if (mMonsterList[i].killMeUserIDList == null)
					{
						mMonsterList[i].killMeUserIDList = new List<int>();
						foreach (KeyValuePair<Heros, int> keyValue in mMonsterList[i].attackedMeDict)
						{
							int userId = hunterGameData.users[keyValue.Key.hunterPlayerIndex].userID;
							mMonsterList[i].killMeUserIDList.Add(userId);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs setupHeroBase for occupied slots only.
	/// </summary>
	protected override void setupHeroBase()
	{
		for (int i = 0; i < hunterGameData.users.Count; i++)
		{
			if (hunterGameData.users[i] != null)
			{
				setupHeroBase(i);
			}
		}
	}
	
	/// <summary>
	/// Gives all heroes of slot i the base sprite of that user and loads each hero's cut scene.
	/// </summary>
	protected void setupHeroBase(int i)
	{
		Sprite _base = UIResource.getBase((int)hunterGameData.users[i].baseID);
		for (int j = 0; j < hunterHeroList[i].Count; j++)
		{
			(hunterHeroList[i][j].objectDisplay).GetComponent<SpriteRenderer>().sprite = _base;
			UIResource.loadCutScene((int)hunterHeroList[i][j].characterID);
		}
	}

	public void sendMessage(string message)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("message", message);
		emit(SocketRequest.msg, dict);
	}

	/// <summary>
	/// Shows a join message with the 1-based player number.
	/// </summary>
	public void onMessage_newPlayer(string data)
	{
		Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
		int playerIndex = (int)dict["playerIndex"] + 1;
		showSystemMessage(Translate.T("HUNTER_PROGRESS_NEW_PLAYER_JOIN", new object[] { playerIndex }));
	}

	/// <summary>
	/// A kick changes the room, so the reply is applied and the turn is set up again.
	/// </summary>
	void onMessage_kickPlayer(string data)
	{
		updateServerData(data);
		setUserTurn(data);
	}

	/// <summary>
	/// Updates whether passing is still allowed. The local player's pass button is disabled when it
	/// is not.
	/// </summary>
	public void onMessage_playerLeave(string data)
	{
		Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
		int playerIndex = (int)dict["playerIndex"] + 1;
		if (dict.ContainsKey("canPass"))
		{
			hunterGameData.canPass = (bool)dict["canPass"];			
		}
		else 
		{
			hunterGameData.canPass = false;
		}
		if (isSelfRound)
		{
			if (!hunterGameData.canPass)
			{
				BattleUIController_Hunter.instance.disablePass();
			}
		}
		showSystemMessage(Translate.T("HUNTER_PROGRESS_PLAYER_LEAVE", new object[] { playerIndex }));
	}
	
	public void onMessage_allReady(string data)
	{
		allReady = true;
	}

	/// <summary>
	/// Shows a chat line over the sender's slot and adds it to the chat log with the user name and
	/// the active hero of that slot.
	/// </summary>
	public void onMessage_msg(string data)
	{
		Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
		Dictionary<string, object> message = dict["message"] as Dictionary<string, object>;
		string text = (string)message["text"];
		int userId = (int)message["userID"];
		int playerIndex = getPlayerIndexFromUserID(userId);
		BattleUIController_Hunter.instance.showMessage(playerIndex, text);
		HunterChatData hunterChatData = new HunterChatData ();
		hunterChatData.i = playerIndex;
		hunterChatData.userName = hunterGameData.users[playerIndex].name;
		hunterChatData.text = text;
		hunterChatData.heroNo = (int)heroesList[playerIndex].characterID;
		hunterChatData.isEmoji = false;
		hunterChatData.heroRarity = heroesList[playerIndex].rarity;
		BattleUIController_Hunter.instance.setchatData(hunterChatData);
	}
	
	public void sendEmoji(int i)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("emoji", i);
		emit(SocketRequest.emoji, dict);
	}

	public void onMessage_emoji(string data)
	{
		Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
		Dictionary<string, object> emoji = dict["emoji"] as Dictionary<string, object>;
		int text = (int)emoji["text"];
		int userId = (int)emoji["userID"];
		int playerIndex = getPlayerIndexFromUserID(userId);
		BattleUIController_Hunter.instance.showEmoji(playerIndex, text);
		HunterChatData hunterChatData = new HunterChatData ();
		hunterChatData.i = playerIndex;
		hunterChatData.userName = hunterGameData.users[playerIndex].name;
		hunterChatData.heroNo = (int)heroesList[playerIndex].characterID;
		hunterChatData.isEmoji = true;
		hunterChatData.heroRarity = heroesList[playerIndex].rarity;
		hunterChatData.emoji = text;
		BattleUIController_Hunter.instance.setchatData(hunterChatData);
	}
	
	/// <summary>
	/// Runs after the heroes of new players are downloaded. Each new slot gets its heroes spawned,
	/// super skills, full HP and base sprite. Then captain skills are recomputed for all players,
	/// the UI is rebuilt, and the action stored by check runs.
	/// </summary>
	void checkNewPlayer_afterDownload(bool isSuccess)
	{
		preloadCharacterImage();
		setNumberOfHero();
		for (int i = 0; i < newPlayerList.Count; i++)
		{
			int playerIndex = newPlayerList[i];
			SpawnSingleHero(playerIndex);
			setupSuperSkill(hunterHeroList[playerIndex]);
			SetUpHeroes_Hp(hunterHeroList[playerIndex]);
			setupHeroBase(playerIndex);
		}
		SetUpCaptainSkill();
		BattleUIController_Hunter.instance.setupHunterUI(hunterGameData);
		checkNewPlayerCallback();
	}
	
	/// <summary>
	/// Linear search over occupied slots; returns -1 when no slot has the userID.
	/// </summary>
	private int getPlayerIndexFromUserID(int userID)
	{
		for (int i = 0; i < hunterGameData.users.Count; i++)
		{
			if (hunterGameData.users[i] != null)
			{
				if (hunterGameData.users[i].userID == userID)
				{
					return i;
				}
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Loads the portal prefab of mapId; the portal table is keyed by the map id as a string. On
	/// success the current map's monsters, props, summons and circles are removed, and the new
	/// stage is built. On a download failure only an error prompt is shown.
	/// </summary>
	public void changeMap(int mapId, bool isMidJoin = false)
	{
		nextMap = mapId;
		changeMapFlag = true;
		UIController.getInstance().showLoading();
		Dictionary<string, object> portalData = hunterGameData.hunterPortal[mapId + string.Empty] as Dictionary<string, object>;
		string prefabName = (string)portalData["prefab"];
		AssetBundleController.GetInstance().LoadAsset(prefabName, 0, delegate(bool isSucess) {
			UIController.getInstance().hideLoading();
			if (isSucess)
			{
				for (int i = 0; i < monstersList.Count; i++)
				{
					monstersList[i].gameObject.SetActive(false);
				}
				monstersList.Clear();
				propsController.removeAllProps();
				// Summons are removed from the end backwards so that removing one does not skip
				// the next.
				for (int i = summonsList.Count-1; i >=0 ; i--)
				{
					summonsList[i].safeDestroy();
					summonsList.Remove(summonsList[i]);
				}
				magicCircleController.removeAllMagicCircle();
				Destroy(stagePrefab.gameObject);
				stagePrefab = null;
				// Map n is wave n - 1, so map 2 is wave 1.
				mCurrentWave = mapId - 1;
				setupStagePrefab(Instantiate(AssetBundleController.GetInstance().GetAsset<GameObject>(prefabName, prefabName)));
				battleCamera.setup(mTileMapEdge);
				for (int i = 0; i < hunterHeroList.Count; i++)
				{
					for (int j = 0; j < hunterHeroList[i].Count; j++)
					{
						Vector3 pos = new Vector3(0f,0f,0f);
						// Each hero starts at its stored position for the map, falling back to the
						// origin. It is hidden, unspawned if alive, and marked as not having
						// acted.
						if (hunterGameData.users[i] != null && hunterGameData.users[i].stageHero != null &&
						    hunterGameData.users[i].stageHero[j] != null && hunterGameData.users[i].stageHero[j].pos != null &&
						    hunterGameData.users[i].stageHero[j].pos[mapId - 1] != null)
						{
							pos.x = hunterGameData.users[i].stageHero[j].pos[mapId - 1].x;
							pos.y = hunterGameData.users[i].stageHero[j].pos[mapId - 1].y;
						}
						hunterHeroList[i][j].setPosition(pos.x, pos.y);
						hunterHeroList[i][j].mWhereIDied = pos;
						if (hunterHeroList[i][j].surival)
						{
							hunterHeroList[i][j].spawned = false;
						}
						hunterHeroList[i][j].displayController.HideCanAttack();
						hunterHeroList[i][j].gameObject.SetActive(false);
						hunterHeroList[i][j].transform.localScale = new Vector3(0f, 0f, 0f);
						hunterHeroList[i][j].setActioned(false);
					}
				}
				setupProps(false);
				setupMagicCircle();
				showMagicCircle(true);
				CollisionLineControl.GetInstance().releaseAllLine();
				// The round continues at the monster spawning check for the new map.
				UpdateRoundStates((int)RoundStates.CHECKENDMONSTERSPAWNING);
			}
			else
			{
				battleUIController.PromptDownloadError();
			}
		}, true, true, false, false);
	}
	
	/// <summary>
	/// Server data of the local player's active hero.
	/// </summary>
	public override BattleHeroServerData hunterHeroList_Data()
	{
		return hunterGameData.users[myPlayerIndex].stageHero[playerCurrentHeroIndex[myPlayerIndex]];
	}
	
	/// <summary>
	/// Returns false when a hero stands in a portal, after starting the map change; returns true
	/// otherwise.
	/// </summary>
	protected override bool propsBeforeAllHeroAttack()
	{
		base.propsBeforeAllHeroAttack();
		Props_HunterPortal hunterPortal = propsController.isAnyHeroInHunterPortal();
		if (hunterPortal != null)
		{
			AudioController.Play("Sounds/SFX Master/ogg/GamePlay/2.0/map_device_teleport");
			changeMap(hunterPortal.toMapId);
			return false;
		}
		else 
		{
			return true;
		}
	}

	/// <summary>
	/// Spawns the monsters of currentMap.
	/// </summary>
	protected override IEnumerator NextWave()
	{
		mRoundState = RoundStates.CHANGINGWAVE;
		nextWaveEnemyEnteringCount = 0;
		StartCoroutine(MonsterSpawnEnterWar(currentMap));
		yield break;
	}
	
	protected override int getDisplayTotalWave()
	{
		return 1;
	}
	
	protected override int getDisplayCurrentWave()
	{
		return 1;
	}
	
	/// <summary>
	/// This mode has no win or loss check by wave; the game ends through the server's gameOver
	/// flag.
	/// </summary>
	protected override ObscuredBool CheckWinGame()
	{
		return false;
	}
	
	/// <summary>
	/// Only a win submits the result.
	/// </summary>
	protected override void EndGame(bool isWin)
	{
		if (isWin)
		{
			submitEndGame();
		}
	}
	
	/// <summary>
	/// Stores the result, then leaves the battle once canExit allows it.
	/// </summary>
	protected void onMessage_result(string data)
	{
		handleMatchResultData(data);
		StartCoroutine(quitBattle());
	}
	
	/// <summary>
	/// Disconnects and clears the battle state before the scene changes.
	/// </summary>
	void stopAll()
	{
		SocketController.instance.disconnect();
		GlobalData.GetInstance().matchResultServerData = null;
		GlobalData.GetInstance().finishedMatch = true;
		AudioController.StopBGM();
		StatisticController.GetInstance().ClearBattleStat();
	}
	
	void goMainPage()
	{
		AutoFade.LoadLevelAsync(ScreenId.MAIN_SCREEN, 0f, 0f, Color.black, false, null, false);
	}
	
	/// <summary>
	/// Waits in half-second steps until any open exit alert has been confirmed.
	/// </summary>
	IEnumerator quitBattle()
	{
		stopAll();
		while (!canExit)
		{
			yield return new WaitForSeconds(0.5f);
		}
		goMainPage();
	}
	
	/// <summary>
	/// The leader can leave right away; other players must first confirm the room-closed alert.
	/// </summary>
	protected void onMessage_roomClosed(string data)
	{
		if (isLeader)
		{
			canExit = true;
		}
		else 
		{
			canExit = false;
			UIController.getInstance().showAlertPopup(Translate.T("HUNTING_LOBBY_ROOM_CLOSED"), StringDefine.OK, exitAlertCallback, string.Empty);
		}
	}
	
	protected void onMessage_isKicked(string data)
	{
		canExit = false;
		UIController.getInstance().showAlertPopup(Translate.T("HUNTER_KICKED"), StringDefine.OK, exitAlertCallback, string.Empty);
	}
	
	void exitAlertCallback()
	{
		canExit = true;
	}
	
	/// <summary>
	/// Logs the raw result, syncs the returned data, and stores the match result and stage rewards
	/// for the result screen.
	/// </summary>
	private void handleMatchResultData(string data)
	{
		JsonViewer.Log.Record("!!!", data);
		ServerReturnData serverReturnData = JsonUtility.FromJson<ServerReturnData>(data);
		if (serverReturnData != null)
		{
			if (serverReturnData.sync != null)
			{
				DB.GetInstance().StartCoroutine(DB.GetInstance().syncDB(serverReturnData.sync, gameObject));
			}
			if (serverReturnData.result != null)
			{
				GlobalData.GetInstance().currentStage = (ObscuredInt)gameData.stageInfo.stageID;
				GlobalData.GetInstance().hunterMatchResultData = serverReturnData.result;
				if (!string.IsNullOrEmpty(serverReturnData.stageReward))
				{
					StageDataLoader.GetInstance().SetBattleRatingResult(Json.Deserialize(serverReturnData.stageReward) as List<object>);
				}
				int fromLevel = serverReturnData.result.user.fromLevel;
				int toLevel = serverReturnData.result.user.toLevel;
				if (fromLevel % killScore1 != toLevel % killScore1)
				{
					Analytics.GetInstance().TrackPlayerLevelUp(toLevel % killScore1);
				}
			}
		}
	}

	protected override ObscuredBool CheckEndWave()
	{
		return false;
	}
	
	/// <summary>
	/// Saves every hero of every player, not only the active ones.
	/// </summary>
	protected override List<BattleObjectData> save_heroList()
	{
		List<BattleObjectData> dataList = new List<BattleObjectData>();
		for (int i = 0; i < hunterHeroList.Count; i++)
		{
			for (int j = 0; j < hunterHeroList[i].Count; j++)
			{
				if (hunterHeroList[i][j] != null)
				{
					BattleObjectData _data = hunterHeroList[i][j].save();
					dataList.Add(_data);
				}
			}
		}
		return dataList;
	}
	
	/// <summary>
	/// Restores heroes only for slots whose user is the same as at save time. Heroes are matched by
	/// id, and each restored player's active hero is taken from playerCurrentHeroIndex.
	/// </summary>
	protected override void load_heroList(List<BattleObjectData> data)
	{
		for (int i = 0; i < hunterHeroList.Count; i++)
		{
			if (loadHero(i))
			{
				for (int j = 0; j < hunterHeroList[i].Count; j++)
				{
					if (hunterHeroList[i][j] == null)
					{
						continue;
					}
					for (int k = 0; k < data.Count; k++)
					{
						if (hunterHeroList[i][j].id == (ObscuredInt)data[k].id)
						{
							hunterHeroList[i][j].load(data[k]);
							break;
						}
					}
				}
				heroesList[i] = hunterHeroList[i][playerCurrentHeroIndex[i]];
			}
		}
	}
	
	/// <summary>
	/// True when slot i is occupied and its userID equals the one recorded in the snapshot's
	/// roundUserId. A snapshot without roundUserId restores no heroes.
	/// </summary>
	protected bool loadHero(int i)
	{
		if (lastSyncData.ContainsKey("roundUserId"))
		{
			List<object> list = lastSyncData["roundUserId"] as List<object>;
			if (hunterGameData.users[i] != null)
			{
				if (hunterGameData.users[i].userID == (int)list[i])
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// No statistics are kept in the snapshot.
	/// </summary>
	protected override StatisticControllerData save_statisticController()
	{
		return null;
	}

	/// <summary>
	/// Records the hero's player slot, once per turn.
	/// </summary>
	public override void onHeroMoveAgain(Heros hero)
	{
		int heroIdx = getIndexInHeroList(hero);
		if (!moveAgainIndex.Contains(heroIdx))
		{
			moveAgainIndex.Add(heroIdx);
		}
	}

	/// <summary>
	/// In this mode the index is the player slot of the hero, not its position in a hero list.
	/// </summary>
	public override int getIndexInHeroList(Heros hero)
	{
		return hero.hunterPlayerIndex;
	}
	
	public override bool isMyHero(Heros hero)
	{
		return hero.hunterPlayerIndex == myPlayerIndex;
	}
	
	/// <summary>
	/// Magic circles are shown only to the player whose turn it is.
	/// </summary>
	protected override void EndSetUpMonsters()
	{
		showMagicCircle(isSelfRound);
		EndSetUpMonsters_UpdateBattleStates();
	}

	/// <summary>
	/// Map 1 uses the stage's own prefab; later maps use the prefab from the portal table. For
	/// example map 3 reads the entry keyed by the string of 3.
	/// </summary>
	protected override bool loadPrefab(bool showDownloadPopup, string mapPrefabName)
	{
		if (hunterGameData.currentMap > 1)
		{
			Dictionary<string, object> portalData = hunterGameData.hunterPortal[hunterGameData.currentMap + string.Empty] as Dictionary<string, object>;
			mapPrefabName = (string)portalData["prefab"];
		}
		return StageDataLoader.GetInstance().LoadPrefab(showDownloadPopup, mapPrefabName);
	}
	
	public override string getCurrentMapPrefabName()
	{
		if (hunterGameData.currentMap > 1)
		{
			Dictionary<string, object> portalData = hunterGameData.hunterPortal[hunterGameData.currentMap + string.Empty] as Dictionary<string, object>;
			return (string)portalData["prefab"];
		}
		return base.getCurrentMapPrefabName();
	}

	/// <summary>
	/// Map n is wave n - 1, with map 1 as wave 0.
	/// </summary>
	protected override void SetUpBattleSceneData_wave()
	{
		if (hunterGameData.currentMap > 1)
		{
			mCurrentWave = hunterGameData.currentMap - 1;
		}
		else 
		{
			mCurrentWave = 0;
		}
	}

	public override TempSceneControllerData save()
	{
		TempSceneControllerData data = base.save();
		data.playerCurrentHeroIndex = playerCurrentHeroIndex;
		return data;
	}

	/// <summary>
	/// playerCurrentHeroIndex is assigned before base.load, so the saved indices are in place when
	/// load_heroList uses them to pick each player's active hero.
	/// </summary>
	public override void load(TempSceneControllerData data)
	{
		playerCurrentHeroIndex = data.playerCurrentHeroIndex;
		base.load(data);
	}

	/// <summary>
	/// Kinds of queued server events that runQueue replays.
	/// </summary>
	private enum HunterAction
	{
		Move,
		Action,
		HeroSkill,
		ChangeHero,
		BattleItem,
		ActionBreak,
		NextUserTurn,
		CheckReady,
	}

	/// <summary>
	/// At game over the leader saves and sends continue, while the others report ready. During play
	/// the mover, or the leader under leaderLogic, sends the monster result. Other clients end the
	/// round locally.
	/// </summary>
	protected override void _EndRound(bool passedTurn)
	{
		needToCheckSpawnMonster = true;
		if (hunterGameData.gameOver)
		{
			if(isLeader)
			{
				addSyncData("save");
				// Sent through SocketController directly, not through emit, so currentMap is not
				// added and syncData is not cleared here.
				SocketController.instance.emit(SocketRequest.@continue, syncData);
			}
			else 
			{
				checkNewPlayer();
			}
		}
		else if (isSelfRound || (hunterGameData.leaderLogic && isLeader))
		{
			submitMonster();
		}
		else 
		{
			base._EndRound(hunterGameData.resetTurn);
		}
		readyNext = true;
	}

	/// <summary>
	/// Sends a full snapshot with the monster result.
	/// </summary>
	private void submitMonster()
	{
		addSyncData("save");
		emit(SocketRequest.monster, syncData);
	}

	/// <summary>
	/// Each round start first catches up with the latest server snapshot.
	/// </summary>
	protected override void StartRound()
	{
		StartCoroutine(syncBeforeStart());
	}
	
	protected IEnumerator syncBeforeStart()
	{
		yield return StartCoroutine(syncLatest());
		_StartRound();
	}
	
	/// <summary>
	/// At most one pending step runs per round start, in this order: first round, map change, extra
	/// move, then the ready check.
	/// </summary>
	protected void _StartRound()
	{
		if (startFlag)
		{
			startFlag = false;
			newRoundFlag = true;
			checkNewPlayer();
		}
		else if (changeMapFlag)
		{
			changeMapFlag = false;
			updateHeroZ();
			if (isSelfRound)
			{
				submitChangeMap(nextMap);
			}
			ToEndWave();
		}
		else if (moveAgainFlag)
		{
			moveAgainFlag = false;
			submitMove(true);
		}
		else if (checkReady)
		{
			checkNewPlayer();
			checkReady = false;
		}
	}
	
	/// <summary>
	/// Reports ready after the wait, after taking in any joined or departed players.
	/// </summary>
	private void checkNewPlayer()
	{
		StartCoroutine(check(() => {
			ready();
		}));
	}

	/// <summary>
	/// A messageID different from the last applied one means a newer full snapshot exists. It is
	/// loaded, and the queued events are dropped because the snapshot already contains their
	/// results.
	/// </summary>
	IEnumerator syncLatest(float delay = 0f, float delay2 = 0f)
	{
		yield return new WaitForSeconds(delay);
		if (messageID != hunterGameData.messageID)
		{
			applySyncData("save");
			actionQueue.Clear();
		}
		yield return new WaitForSeconds(delay2);
	}

	/// <summary>
	/// Counts down in one-second steps and stops early once allReady arrives. For example, a wait
	/// of 0.5 still waits one second unless all are ready, and a wait of 0 does not wait. The
	/// waiting text shows only for waits of one second or more.
	/// </summary>
	IEnumerator WaitDelayOrAllReady(float delay)
	{
		if (delay >= 1f)
		{
			showProgress(Translate.T("HUNTER_PROGRESS_WAITING_OTHER_REPLAY"), HudHuntingProgressType.NATURAL);
		}
		while (!allReady && delay > 0f)
		{
			yield return new WaitForSeconds(1f);
			delay -= 1f;
		}
	}
	
	/// <summary>
	/// A slot that became empty or now holds a different user loses all its heroes, and its active
	/// hero becomes null.
	/// </summary>
	void leavePlayerUpdate(List<HunterUserData> newUserDataList)
	{
		for (int i = 0; i < 4; i++)
		{
			if ((hunterGameData.users[i] != null && newUserDataList[i] == null) || 
				(hunterGameData.users[i] != null && newUserDataList[i] != null && hunterGameData.users[i].userID != newUserDataList[i].userID))
			{
				for (int j = hunterHeroList[i].Count - 1; j >= 0; j--)
				{
					hunterHeroList[i][j].safeDestroy();
					hunterHeroList[i].Remove(hunterHeroList[i][j]);
				}
				mHeroesList[i] = null;
				hunterHeroList[i].Clear();
				showSystemMessage(Translate.T("HUNTER_PROGRESS_PLAYER_LEAVED", new object[]{ i + 1}));
			}
		}
	}

	/// <summary>
	/// After the wait, a staged user list of four entries is applied. Departed players are removed,
	/// new or replacing users are collected, the users are replaced, and the download of the new
	/// heroes is started with the action stored for later. Without a staged list the action runs at
	/// once.
	/// </summary>
	IEnumerator check(Action action)
	{
		yield return StartCoroutine(WaitDelayOrAllReady(wait));
		if (newUserDataList != null && newUserDataList.Count == 4)
		{
			leavePlayerUpdate(newUserDataList);
			newPlayerList.Clear();
			checkNewPlayerCallback = action;
			List<BattleHeroServerData> battleHeroServerDataList = new List<BattleHeroServerData>();
			for (int i = 0; i < 4; i++)
			{
				if ((hunterGameData.users[i] == null && newUserDataList[i] != null) ||
					(hunterGameData.users[i] != null && newUserDataList[i] != null && hunterGameData.users[i].userID != newUserDataList[i].userID))
				{
					for (int j = 0; j < newUserDataList[i].stageHero.Count; j++)
					{
						battleHeroServerDataList.Add(newUserDataList[i].stageHero[j]);
					}
					newPlayerList.Add(i);
				}
			}
			hunterGameData.users = newUserDataList;
			newUserDataList = null;
			StageDataLoader.GetInstance().LoadHero(battleHeroServerDataList, checkNewPlayer_afterDownload, true);
		}
		else 
		{
			action();
		}
	}

	/// <summary>
	/// Tells the server this client is ready, with the messageID it has reached.
	/// </summary>
	void ready()
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("messageID", hunterGameData.messageID);
		emit(SocketRequest.ready, dict);
	}
	
	/// <summary>
	/// Stores the result locally, then sends the match result to the server.
	/// </summary>
	public void endBattle(bool isWin, bool isGiveUp)
	{
		submitToServer(isWin, isGiveUp);
		emit(SocketRequest.endBattle, ServerConnection.GetInstance().getSubmitMatchResult(GlobalData.GetInstance().matchResultServerData));
	}

	public override void GiveUp()
	{
		endBattle(false, true);
	}
	
	public override void submitUseBattleItem(Stage.RewardType type)
	{
		_submitUseBattleItem(type);
	}
	
	/// <summary>
	/// Only the local player announces the item. The reward type is mapped to the matching battle
	/// item, and other types map to NONE. The item is then used through the battle item popup.
	/// </summary>
	public void _submitUseBattleItem(Stage.RewardType type)
	{
		if (isSelfRound)
		{
			emitAction("battleItem");
		}
		UserAsset.Type itemType = UserAsset.Type.NONE;
		switch (type)
		{
		case global::Stage.RewardType.HP:
			itemType = UserAsset.Type.BATTLE_HP100;
			break;
		case global::Stage.RewardType.SP:
			itemType = UserAsset.Type.BATTLE_SP100;
			break;
		case global::Stage.RewardType.SHIELD:
			itemType = UserAsset.Type.BATTLE_SHIELD;
			break;
		case global::Stage.RewardType.BOMBTICKET:
			itemType = UserAsset.Type.BATTLE_BOMB;
			break;
		}
		battleUIController.battleItemPopup._useItemCallback(type, itemType);
		BattleUIController_Hunter.instance.hidePass(false);
	}	
	
	/// <summary>
	/// Treats the continue as a successful purchase without a server request.
	/// </summary>
	public override void submitContinue(int shopID, int shopItemID)
	{
		ServerEvent serverEvent = new ServerEvent(string.Empty, ServerEvent.ServerResultCode.SUCCESS, null);
		battleUIController.buyCallback(serverEvent);
	}
	
	/// <summary>
	/// Records the post-item snapshot, and on the local turn sends it with the item type before the
	/// end-game check.
	/// </summary>
	protected override void useItemEnd(Stage.RewardType type)
	{
		beforeUseItemEnd();
		if (isSelfRound)
		{
			syncData.Add("type", (int)type);
			emit(SocketRequest.useItem, syncData);
			BattleUIController_Hunter.instance.hidePass(false);
		}
		UpdateRoundStates((int)RoundStates.CHECKENDGAME);
		readyNext = true;
	}
	
	protected override ObscuredBool CheckLostGame()
	{
		return false;
	}

	/// <summary>
	/// A stunned or frozen current hero skips with an empty flick. Otherwise every hero is moved
	/// to the current hero's position, and the first hero that is alive and can act is chosen.
	/// </summary>
	protected override void HeroStart_nextHero(List<Heros> heroesList)
	{
		List<Heros> playerHeroList = hunterHeroList[(int)currentHeroID];
		// currentHeroID is the player slot here, and this is that player's active hero index.
		int currentHeroId = playerCurrentHeroIndex[(int)currentHeroID];
		if (playerHeroList[currentHeroId].surival)
		{
			if (playerHeroList[currentHeroId].CheckStatus(CoinsStatus.status.Stunned) ||
				playerHeroList[currentHeroId].CheckStatus(CoinsStatus.status.Frozen))
			{
				HeroStart_setIconNormal(playerHeroList[currentHeroId]);
				playerHeroList[currentHeroId].heroDisplayController.HideCanAttack();
				// skillHeroAction goes through GetFlick, which does nothing unless it is the local
				// player's turn.
				skillHeroAction();
				return;
			}
		}
		// All of the player's heroes are stacked on the current hero's spot.
		ResetHeroesPosition(playerHeroList, playerHeroList[currentHeroId]);
		for (int i = 0; i < playerHeroList.Count; i++)
		{
			if (playerHeroList[i] != null)
			{
				if (playerHeroList[i].surival)
				{
					if (!playerHeroList[i].CheckStatus(CoinsStatus.status.Stunned) &&
						!playerHeroList[i].CheckStatus(CoinsStatus.status.Frozen))
					{
						// The first usable hero in list order becomes the active one, even if it
						// is not the hero that was current.
						currentHeroId = i;
						HeroStart_setCurrentHeroID(currentHeroId);
						HeroStart();
						return;
					}
				}
			}
		}
		HeroStart_allHeroSkip();
	}
	
	/// <summary>
	/// Records the chosen hero as the active hero of the current player and refreshes the teammate
	/// display.
	/// </summary>
	protected override void HeroStart_setCurrentHeroID(int i)
	{
		playerCurrentHeroIndex[(int)currentHeroID] = i;
		heroesList[(int)currentHeroID] = hunterHeroList[(int)currentHeroID][i];
		BattleUIController_Hunter.instance.updateBattleUIHunterTeammate(heroesList);
	}

	/// <summary>
	/// An empty flick with zero direction and speed.
	/// </summary>
	protected void skillHeroAction()
	{
		GetFlick(new Vector2(0, 0), 0, 5f, false);
	}
	
	/// <summary>
	/// Heroes that have not acted are marked as skipped before the round moves to HEROEND.
	/// </summary>
	protected override void HeroStart_allHeroSkip()
	{
		List<Heros> hunterHeroList = this.hunterHeroList[(int)currentHeroID];
		for (int i = 0; i < hunterHeroList.Count; i++)
		{
			if (hunterHeroList[i] != null)
			{
				if (!hunterHeroList[i].actioned)
				{
					hunterHeroList[i].skipTurn();
				}
			}
		}
		UpdateRoundStates((int)RoundStates.HEROEND);
	}
	
	/// <summary>
	/// Only the leader is offered a continue, with the turn timer running.
	/// </summary>
	protected override IEnumerator _ShowLose()
	{
		if (hunterGameData.leader == (int)GlobalData.GetInstance().playerProfile.userId)
		{
			battleUIController.showContinue();
			StopCoroutine("timer");
			StartCoroutine("timer");
		}
		yield break;
	}
	
	/// <summary>
	/// Continuing revives every NPC, house and hero and resumes the round loop; declining submits
	/// the end of the game.
	/// </summary>
	public override void Continue(bool yes)
	{
		if (yes)
		{
			StopCoroutine("timer");
			mBattleState = BattleStates.ROUNDLOOP;
			ReviveAllHeroNpc();
			ReviveAllHeroHouse();
			ReviveAllHeroes();
			AudioController.PlayBGM(gameData.stageInfo, false, true);
		}
		else
		{
			StopCoroutine("timer");
			submitEndGame();
		}
	}
	
	/// <summary>
	/// The match is marked finished before the result is sent.
	/// </summary>
	private void submitEndGame()
	{
		GlobalData.GetInstance().finishedMatch = true;
		endBattle(true, false);
	}
	
	/// <summary>
	/// Moves every hero of the list to the given hero's position and gives them the same death
	/// spot; an empty list or a null hero is ignored.
	/// </summary>
	private void ResetHeroesPosition(List<Heros> list, Heros hero)
	{
		if (list.Count == 0 || hero == null)
		{
			return;
		}
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] != null)
			{
				list[i].setPosition(hero.transform.position.x, hero.transform.position.y);
				list[i].mWhereIDied = hero.mWhereIDied;
			}
		}
	}
	
	/// <summary>
	/// Each player's heroes are gathered at their active hero and revived. Active heroes are healed
	/// to full, and the local icons are reset. afterReviveAllHeroes runs one second later.
	/// </summary>
	public override void ReviveAllHeroes()
	{
		for (int i = 0; i < hunterGameData.users.Count; i++)
		{
			if (hunterGameData.users[i] != null)
			{
				ResetHeroesPosition(hunterHeroList[i], heroesList[i]);
				ReviveAllHeroes(hunterHeroList[i]);
			}
		}
		for (int i = 0; i < heroesList.Count; i++)
		{
			if (heroesList[i] != null)
			{
				heroesList[i].Heal(heroesList[i].maxHP, false);
			}
		}
		for (int i = 0; i < hunterHeroList[myPlayerIndex].Count; i++)
		{
			if (hunterHeroList[myPlayerIndex][i] != null)
			{
				battleUIController.setIconNormal(hunterHeroList[myPlayerIndex][i]);
			}
		}
		TimerController.getInstance().StartCoroutine(TimerController.getInstance().setCallbackInSecond(1f, new TimerController.TimerTimesUpCallback(afterReviveAllHeroes)));
	}
	
	/// <summary>
	/// True for the active hero of any player.
	/// </summary>
	public override bool isCurrentHero(Heros hero)
	{
		return heroesList.Contains(hero);
	}
	
	/// <summary>
	/// Only the local player announces the item; the revive itself is shown on every client that
	/// calls this.
	/// </summary>
	public override void submitReviveOne(int reviveId)
	{
		if (isSelfRound)
		{
			emitAction("battleItem");
		}
		battleUIController.setBattleUIFlow(BattleUIController.BattleUIFlow.NORMAL, true);
		battleUIController.reviveOneCallback(heroesList[(int)currentHeroID], hunterHeroList[(int)currentHeroID][reviveId]);
	}
	
	/// <summary>
	/// Records the post-item snapshot. On the local turn it sends REBIRTH with the revived hero's
	/// team index, which other clients read in useItem.
	/// </summary>
	public override void afterReviveOne(int reviveId)
	{
		beforeUseItemEnd();
		if (isSelfRound)
		{
			syncData.Add("type", (int)Stage.RewardType.REBIRTH);
			syncData.Add("teamId", reviveId);
			emit(SocketRequest.useItem, syncData);
			BattleUIController_Hunter.instance.hidePass(false);
		}
		UpdateRoundStates((int)RoundStates.CHECKENDGAME);
	}
	
	/// <summary>
	/// Flicks from input or the timer apply only on the local turn; other players' flicks are
	/// replayed through _move.
	/// </summary>
	public override void GetFlick(ObscuredVector2 dir, ObscuredFloat speed, ObscuredFloat flickTime, ObscuredBool leftUp, bool holdFlick = false)
	{
		if (canAction())
		{
			base.GetFlick(dir, speed, flickTime, leftUp, holdFlick);
		}
	}
	
	public void onClickMark()
	{
		marking = true;
	}
	
	public void disableMark()
	{
		marking = false;
	}
	
	public bool canMark()
	{
		return battleState == BattleStates.ROUNDLOOP && roundState == RoundStates.HEROSTART;
	}
	
	/// <summary>
	/// Places the local mark only when marking was armed, disarms it, and sends the position.
	/// </summary>
	private void mark(Vector2 pos)
	{
		if (marking)
		{
			disableMark();
			mark(myPlayerIndex, pos);
			submitMark(pos);
		}
	}
	
	/// <summary>
	/// Creates the slot's mark object from Resources on first use and shows it at the position.
	/// </summary>
	private void mark(int playerId, Vector2 pos)
	{
		if (markList[playerId] == null)
		{
			markList[playerId] = Instantiate(Resources.Load<HunterMark>("Prefabs/UI/BattleUI/HunterMark"));
		}
		markList[playerId].show(playerId, pos);
	}
	
	private void hideAllMark()
	{
		for (int i = 0; i < markList.Count; i++)
		{
			if (markList[i] != null)
			{
				markList[i].hide();
			}
		}
	}
	
	/// <summary>
	/// Other players' marks are shown only while heroes are starting a round; marks from the local
	/// user are ignored.
	/// </summary>
	private void onMessage_mark(string data)
	{
		if (canMark())
		{
			Dictionary<string, object> dict = Json.Deserialize(data) as Dictionary<string, object>;
			Dictionary<string, object> mark = dict["mark"] as Dictionary<string, object>;
			int userId = (int)mark["userID"];
			if (userId != (int)GlobalData.GetInstance().playerProfile.userId)
			{
				float x = Convert.ToSingle(mark["x"]);
				float y = Convert.ToSingle(mark["y"]);
				this.mark(getPlayerIndexFromUserID(userId), new Vector2(x, y));
			}
		}
	}
	
	private void submitMark(Vector2 pos)
	{
		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("x", pos.x);
		dict.Add("y", pos.y);
		emit(SocketRequest.mark, dict);
	}
	
	/// <summary>
	/// The passed position is replaced by the world position of the first touch.
	/// </summary>
	public override void onPlayTapEffect(Vector2 pos)
	{
		pos = BattleFieldCamera.getInstance().battleFieldCamera.ScreenToWorldPoint(Common.GetTouchPosition(0));
		mark(pos);
	}
	
	/// <summary>
	/// Remaining uses of an item: the limit minus the server's count for that reward type, which is
	/// keyed by the type number as a string. For example, a limit of 3 with one HP item used gives
	/// 2. Bombs and a limit of 0 or less give 0.
	/// </summary>
	public override int canUseItemTime(UserAsset.Type type)
	{
		if (type == UserAsset.Type.BATTLE_BOMB)
		{
			return 0;
		}
		if (itemLimitedUseTime <= 0)
		{
			return 0;
		}
		int _itemUse = 0;
		switch (type)
		{
		case UserAsset.Type.BATTLE_HP100:
			if (hunterGameData.itemUse.ContainsKey((int)Stage.RewardType.HP + string.Empty))
			{
				_itemUse = (int)hunterGameData.itemUse[(int)Stage.RewardType.HP + string.Empty];
			}
			break;
		case UserAsset.Type.BATTLE_SP100:
			if (hunterGameData.itemUse.ContainsKey((int)Stage.RewardType.SP + string.Empty))
			{
				_itemUse = (int)hunterGameData.itemUse[(int)Stage.RewardType.SP + string.Empty];
			}
			break;
		case UserAsset.Type.BATTLE_SHIELD:
			if (hunterGameData.itemUse.ContainsKey((int)Stage.RewardType.SHIELD + string.Empty))
			{
				_itemUse = (int)hunterGameData.itemUse[(int)Stage.RewardType.SHIELD + string.Empty];
			}
			break;
		case UserAsset.Type.BATTLE_BOMB:
			if (hunterGameData.itemUse.ContainsKey((int)Stage.RewardType.BOMBTICKET + string.Empty))
			{
				_itemUse = (int)hunterGameData.itemUse[(int)Stage.RewardType.BOMBTICKET + string.Empty];
			}
			break;
		}
		return itemLimitedUseTime - _itemUse;
	}
	
	public override bool canUseItem()
	{
		return base.canUseItem();
	}

	/// <summary>
	/// The prefab is loaded once and kept, and setup runs on it before each copy is made.
	/// </summary>
	public override GameObject getHeroRedArrow(int i)
	{
		if (heroRedArrow == null)
		{
			heroRedArrow = Resources.Load<GameObject>("EffectsFX/Prefabs/BattleAttack/HunterHeroRedArrow");
		}
		heroRedArrow.GetComponent<HunterHeroRedArrow>().setup(i);
		GameObject heroPointer = Instantiate(heroRedArrow);
		return heroPointer;
	}

	public override bool canUseBomb()
	{
		return false;
	}

	/// <summary>
	/// Shows the local player's points and the team total from the last reply.
	/// </summary>
	private void updateScore()
	{
		battleUIController.hud.SetPersonalPoint(hunterGameData.users[myPlayerIndex].point);
		battleUIController.hud.SetTeamPoint(hunterGameData.totalPoint);
	}

	/// <summary>
	/// A non-empty text also hides the force bar.
	/// </summary>
	protected void showProgress(string text, HudHuntingProgressType type = HudHuntingProgressType.NATURAL)
	{
		BattleUIController_Hunter.instance.ShowProgressText(text, type);
		if (text != string.Empty)
		{
			battleUIController.showForceBar(false);
		}
	}

	protected void showSystemMessage(string text)
	{
		battleUIController.ShowSystemMessage(text);
	}

	/// <summary>
	/// This mode turns the spawn check off here; _EndRound turns it back on.
	/// </summary>
	protected override void setNeedToCheckSpawnMonster()
	{
		needToCheckSpawnMonster = false;
	}

	public override List<Heros> getHeroList(int userIndex)
	{
		return hunterHeroList[userIndex];
	}

	/// <summary>
	/// Combo damage of the player whose turn it is.
	/// </summary>
	public override float getComboDamage()
	{
		return comboDamage[(int)currentHeroID];
	}

	public void UpdateSP(Heros hero)
	{
		BattleUIController_Hunter.instance.UpdateSP(hero);
	}

	/// <summary>
	/// Hit count plus kill points, times 1.2 when no hero died. For example, 50 hits, two kill1 and
	/// one kill2 give (50 + 20 + 100) × 1.2 = 204; with one death the result is 170.
	/// </summary>
	public int getCurrentScore()
	{
		float bonus = 1f;
		if(die == 0)
		{
			bonus += 0.2f;
		}
		return (int)(((float)hitCount + kill1 * killScore1+ kill2 * killScore2 + kill3 * killScore3 + kill4 * killScore4) * bonus);
	}

	/// <summary>
	/// Statistics of the local player's heroes, sent in the user entry of addServerNeedData.
	/// </summary>
	public int hitCount;
	public int kill1;
	public int kill2;
	public int kill3;
	public int kill4;
	public int damage;
	public int hurt;
	public int die;
	/// <summary>
	/// Counts a kill by monster rarity: 1 and 2 go to kill1, 3 and 4 to kill2, 5 to kill3 and 6 to
	/// kill4. Other rarities and objects that are not Monster instances add nothing.
	/// </summary>
	public override void hunterScore_kill(BattleObject battleObject)
	{
		if (battleObject.battleObjectType == BattleObject.BattleObjectType.BOSS ||
		    battleObject.battleObjectType == BattleObject.BattleObjectType.MONSTER ||
		    battleObject.battleObjectType == BattleObject.BattleObjectType.PROPS)
		{
			if (battleObject is Monster)
			{
				switch ((battleObject as Monster).rarity)
				{
				case 1:
				case 2:
					kill1++;
					break;
				case 3:
				case 4:
					kill2++;
					break;
				case 5:
					kill3++;
					break;
				case 6:
					kill4++;
					break;
				}
			}
		}
	}

	/// <summary>
	/// These hooks count only heroes of the local player, so each client reports its own
	/// statistics.
	/// </summary>
	public override void hunterScore_kill(Heros hero, Monster monster)
	{
		if ((hero.battleObjectType == BattleObject.BattleObjectType.HERO) &&
			hero.hunterPlayerIndex == myPlayerIndex)
		{
			hunterScore_kill(monster);
		}
	}

	/// <summary>
	/// Combo damage is added to the same damage total as direct attacks.
	/// </summary>
	public override void hunterScore_combo(Heros hero, int damage)
	{
		if ((hero.battleObjectType == BattleObject.BattleObjectType.HERO) &&
		    hero.hunterPlayerIndex == myPlayerIndex)
		{
			this.damage += damage;
		}
	}

	public override void hunterScore_onAttack(Heros hero, int damage)
	{
		if ((hero.battleObjectType == BattleObject.BattleObjectType.HERO) &&
		    hero.hunterPlayerIndex == myPlayerIndex)
		{
			this.damage += damage;
		}
	}

	public override void hunterScore_onHurt(Heros hero, int hurt)
	{
		if ((hero.battleObjectType == BattleObject.BattleObjectType.HERO) &&
		    hero.hunterPlayerIndex == myPlayerIndex)
		{
			this.hurt += hurt;
		}
	}

	public override void hunterScore_onDie(Heros hero)
	{
		if ((hero.battleObjectType == BattleObject.BattleObjectType.HERO) &&
		    hero.hunterPlayerIndex == myPlayerIndex)
		{
			die++;
		}
	}

	public override void hunterScore_onAddHitCount(Heros hero, int hitCount)
	{
		if ((hero.battleObjectType == BattleObject.BattleObjectType.HERO) &&
		    hero.hunterPlayerIndex == myPlayerIndex)
		{
			this.hitCount += hitCount;
		}
	}
}
