/*
 * Holds one scene-persistent singleton store for a stage's data. Parse turns MiniJSON dictionaries
 * from the server into a GameData or HunterGameData holding waves, props, areas, heroes, cameras,
 * objectives, limits and rewards. It also keeps local lookup tables for tile friction and
 * functional areas. For worlds LevelSerializer accepts, Parse immediately snapshots the result
 * with SaveStageData, and LoadStageData restores such a snapshot into GlobalData and the live
 * instance. LoadPrefab then queues every asset the stage needs and starts a download whose
 * callback, setStagePrefab, fetches the map prefab and dispatches a DL_STAGE_ASSET event;
 * ReleaseCache, called by DestroyMe, releases those assets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

/// <summary>
/// 這是從Server取回Stage的Data，並且存取，所有Logic的地方都從這裡拿取資料使用
/// Skill和Coin等等的System從這裡取出Info
/// </summary>
public class StageDataLoader : MonoBehaviour
{
	/// <summary>
	/// Singleton reference set in Awake and by GetInstance; DestroyMe clears it, after which
	/// GetInstance builds a fresh loader.
	/// </summary>
	private static StageDataLoader mInstance = null;
	// 管理New StageList資料
	public GameData mGameData;
	// faInfo管理functionalArea
	private Dictionary<Stage.TileType, float> tileFriction = new Dictionary<Stage.TileType, float>();
	/// <summary>
	/// Filled only by LoadFunctionalAreaInfoFromServer and read by GetFunctionalAreaByType, just as
	/// tileFriction above is filled by LoadTileInfoFromServer and read by GetFrictionByTileType.
	/// </summary>
	private Dictionary<Stage.FunctionalAreaType, FunctionalAreaTypeServerData> faInfo = new Dictionary<Stage.FunctionalAreaType, FunctionalAreaTypeServerData>();
	private Dictionary<Stage.PropsType, PropsTypeServerData> propsList = new Dictionary<Stage.PropsType, PropsTypeServerData>();
	// 隊伍list
	public List<Team> teams = new List<Team>();

	// Stage有沒有取回資料
	public ObscuredBool isLoadData = false;
	// Achievement protobuf拿取
	private List<AutoRewardPopupData> mAchievement = new List<AutoRewardPopupData>();
	// allday Reward Stagedata拿回結果
	private List<AutoRewardPopupData> mAllDayReward = new List<AutoRewardPopupData>();
	// StageData最後拿到的LinkDataProtocal
	private MatchResultReturnServerData mMatchReturnResult;
	
    /// <summary>
    /// Asset names queued by LoadPrefab and LoadHero in addition to the map prefab; ReleaseCache
    /// releases each of them.
    /// </summary>
    private List<string> prefabNeedToRelease = new List<string>();
	/// <summary>
	/// Super-skill effect prefabs found through Resources.Load, keyed by their Resources path;
	/// created lazily by LoadPrefab or LoadHero and read by getSuperSKillEffect.
	/// </summary>
	private System.Collections.Generic.Dictionary<string, Object> skillEffectList;

	public bool canSelfDestroy = true;
	
	/// <summary>
	/// Map prefab set by setStagePrefab or setPracticeModePrefab; ReleaseCache releases assets only
	/// when it is non-null.
	/// </summary>
	private GameObject stagePrefab;

	/// <summary>
	/// 判斷是不是有ＳＤＬ
	/// </summary>
	public static bool HasStageDataLoader()
	{
		// Tests the static reference only, so it reports false after DestroyMe and never creates
		// an instance, unlike GetInstance.
		return (mInstance != null);
	}

	void Awake()
	{
		// Registers whichever component wakes, so a loader made by GetInstance or placed in a
		// scene becomes the singleton, and a later one replaces the earlier reference.
		// DontDestroyOnLoad keeps the parsed stage data alive across scene changes.
		mInstance = this;
		DontDestroyOnLoad( gameObject );
	}
	/// <summary>
	/// Raw response text from the last getResult request.
	/// </summary>
	string retTxt = string.Empty;

	/// <summary>
	/// Coroutine that downloads a stage response with WWW and feeds it through Parse; it has to be
	/// started with StartCoroutine.
	/// </summary>
	IEnumerator getResult(string url)
	{
		WWW w = new WWW(url);
		yield return w;
		if( w.isDone ){
			string txt = w.text;
			retTxt = txt;
		
			// JsonUtility maps the response into ServerReturnData; its stage member is treated as
			// already-serialized JSON text and spliced into a wrapper object below.
			ServerReturnData returnData = JsonUtility.FromJson< ServerReturnData >(txt);
			
			// Wrapping gives Parse the {"stage": ...} shape it expects; since only that key is
			// present, Parse finds no stageArea, stageMonster or other list keys and builds those
			// parts empty.
			string jsonStr = "{\"stage\":" + returnData.stage + "}";
			
			myJson = (Dictionary<string, object>)Json.Deserialize(jsonStr);
			
			
			// The return value is not kept here because Parse itself stores the result in
			// mGameData.
			Parse(myJson);
		}
	}
	
	
	/// <summary>
	/// 刪除所有的ＳＤＬ
	/// </summary>
	public static void DestroyMe()
	{
		if (mInstance != null)
		{
            // Assets are released before the GameObject goes, because ReleaseCache reads mGameData
            // and stagePrefab from this instance.
            mInstance.ReleaseCache();
            Destroy (mInstance.gameObject);
			// Clearing the reference makes HasStageDataLoader report false and makes the next
			// GetInstance build a new loader.
			mInstance = null;
		}
	}

	/// <summary>
	/// 取回當前的ＳＤＬ
	/// </summary>
	public static StageDataLoader GetInstance()
	{
		if (mInstance == null) {
			// AddComponent runs Awake immediately, which already stores the new component in
			// mInstance, so this assignment keeps the same reference.
			mInstance = new GameObject ("StageDataLoader").AddComponent<StageDataLoader> ();
		}
		return mInstance;
	}

	/// <summary>
	/// Stage一開始要把Server相關的data先拿回來
	/// </summary>
	public void LoadFromServer()
	{
		// Only tile friction is set up here; the functional-area table needs a separate call to
		// LoadFunctionalAreaInfoFromServer.
		LoadTileInfoFromServer();
	}
	
    /// <summary>
    /// 拿TileInfo回來，裡面記錄著TIle的參數資料
    /// </summary>
	public void LoadTileInfoFromServer()
	{
		// EMPTY, GRASS, SAND, WOOD_PLANK, LINOLEUM, SLATE, SEA, CAVE, LAVA, UWANT, ICE,
        tileFriction.Clear();
		// Clearing first lets this run more than once, since Dictionary.Add throws on an existing
		// key. The values are filled locally; GetFrictionByTileType reads them, so for example
		// SAND returns 13.5.
		tileFriction.Add (Stage.TileType.EMPTY, 0.0f);
		tileFriction.Add (Stage.TileType.GRASS, 3.5f);
		tileFriction.Add (Stage.TileType.SAND, 13.5f);
		tileFriction.Add (Stage.TileType.WOOD_PLANK, 3.5f);
		tileFriction.Add (Stage.TileType.LINOLEUM, 10.5f);
		tileFriction.Add (Stage.TileType.SLATE, 3.5f);
		tileFriction.Add (Stage.TileType.SEA, 7.5f);
		tileFriction.Add (Stage.TileType.CAVE, 3.5f);
		tileFriction.Add (Stage.TileType.LAVA, 7.5f);
		tileFriction.Add (Stage.TileType.UWANT, 2.0f);
		tileFriction.Add (Stage.TileType.ICE, 1.0f);
	}

    /// <summary>
    /// 拿PropsInfo回來，裡面記著Props的參數
    /// </summary>
    public void LoadPropsFromServer()
	{
	}


	/// <summary>
	/// 把Stage內容整理回來
	/// </summary>
	public void LoadStage( int worldId, int stageId, ObscuredInt teamId, ObscuredInt partnerUserId, ObscuredInt partnerTeamId )
	{
		// With no teams, because GetTeam has not run or returned an empty list, the request is
		// silently skipped.
		if (teams != null && teams.Count > 0) {
			// The request runs through ServerConnection, and this method returns nothing itself.
			ServerConnection.GetInstance().LoadStage(worldId, stageId, teamId, partnerUserId, partnerTeamId);
		}
	}

	/// <summary>
	/// Static snapshot of the current GameData plus the GlobalData stage selection, written through
	/// LevelSerializer. It does nothing when no loader exists, when no GameData has been parsed, or
	/// when the stage's world type is not savable.
	/// </summary>
	public static void SaveStageData()
	{
		if (mInstance == null)
			return;
		if (mInstance.GetGameData() == null)
			return;
		// WriteData has to run before the world check because the world ID comes from the written
		// snapshot.
		GameDataData gameDataData = mInstance.GetGameData().WriteData();
        if (!LevelSerializer.IsCanSave(ServerConnection.GetInstance().GetWorld(gameDataData.mStageInfo.worldID).type))
            return;

        // Copies the GlobalData selection fields so LoadStageData can restore the same chapter,
        // stage, team and partner.
        GlobalDataSerializeData globalData = new GlobalDataSerializeData();
        globalData.mCurrentChapter = GlobalData.GetInstance().currentChapter;
        globalData.mCurrentHardChapter = GlobalData.GetInstance().currentHardChapter;
        globalData.mCurrentIsHard = GlobalData.GetInstance().currentIsHard;
        globalData.mCurrentTeamId = GlobalData.GetInstance().currentTeamId;
        globalData.mCurrentStage = GlobalData.GetInstance().currentStage;
        globalData.mCurrentWorld = GlobalData.GetInstance().currentWorld;
        globalData.mPartnerUserId = GlobalData.GetInstance().partnerUserId;
        globalData.mPartnerTeamId = GlobalData.GetInstance().partnerTeamId;
        globalData.mReadingStoryChapter = GlobalData.GetInstance().readingStoryChapter;
        globalData.mStageTitle = GlobalData.GetInstance().stageTitle;
        gameDataData.mGlobalData = globalData;

        LevelSerializer.SaveStageData(gameDataData);
	}

    /// <summary>
    /// Reverse of SaveStageData: restores GlobalData from the snapshot and, only if a loader
    /// exists, rebuilds its GameData. With no loader the GlobalData fields are still restored, but
    /// the stage data itself is not kept anywhere.
    /// </summary>
    public static void LoadStageData()
	{
        GameDataData data = LevelSerializer.LoadStageData();
        if (data == null)
            return;
        if (data.mStageInfo == null)
            return;
        // A snapshot whose world type is not savable is ignored entirely, including its GlobalData
        // part.
        if (!LevelSerializer.IsCanSave(ServerConnection.GetInstance().GetWorld(data.mStageInfo.worldID).type))
            return;

        // Snapshots without global data still restore the stage data below.
        if(data.mGlobalData != null)
        {
            GlobalData.GetInstance().currentChapter = data.mGlobalData.mCurrentChapter;
            GlobalData.GetInstance().currentHardChapter = data.mGlobalData.mCurrentHardChapter;
            GlobalData.GetInstance().currentIsHard = data.mGlobalData.mCurrentIsHard;
            GlobalData.GetInstance().currentTeamId = data.mGlobalData.mCurrentTeamId;
            GlobalData.GetInstance().currentStage = data.mGlobalData.mCurrentStage;
            GlobalData.GetInstance().currentWorld = data.mGlobalData.mCurrentWorld;
            GlobalData.GetInstance().partnerUserId = data.mGlobalData.mPartnerUserId;
            GlobalData.GetInstance().partnerTeamId = data.mGlobalData.mPartnerTeamId;
            GlobalData.GetInstance().readingStoryChapter = data.mGlobalData.mReadingStoryChapter;
            GlobalData.GetInstance().stageTitle = data.mGlobalData.mStageTitle;
        }

        if (mInstance != null)
        {
            // SetGameData replaces any GameData parsed earlier on this loader.
            mInstance.SetGameData(data);
        }

    
	}
	
	/// <summary>
	/// 把隊伍拿回來
	/// </summary>
	public void GetTeam()
	{
		// Replaces the list with ServerConnection's team list; LoadStage needs it to be non-empty.
		teams = ServerConnection.GetInstance().GetTeamList();
	}
	
	/// <summary>
	/// Builds hunter-mode data. The shared stage parsing runs first through Parse with isHunter
	/// true, and then turn, seed, user and action fields from the same object are layered on top.
	/// Boolean flags absent from the message are reset to false rather than kept from an earlier
	/// turn.
	/// </summary>
	public HunterGameData Parse_Hunter(Dictionary<string, object> obj){
		// Parse runs on the singleton, whose mGameData becomes the HunterGameData created there;
		// the as-cast hands it back as that type.
		HunterGameData data = GetInstance().Parse(obj, true) as HunterGameData;
		if (obj.ContainsKey("users")){
			 List<HunterUserData> list = new List<HunterUserData>();
			List<object> users = (List<object>)obj["users"];
			// Null user slots are added as null entries so each user keeps its index from the
			// message, e.g. [u0, null, u2] gives three entries.
			for (int i = 0; i < users.Count; i++){
				if (users[i] != null){
					list.Add(new HunterUserData((Dictionary<string, object>)users[i]));
				}else{
					list.Add(null);
				}
			}
			data.users = list;
		}
		if (obj.ContainsKey("newSeed")){
			List<object> seed = (List<object>)obj["newSeed"];
			List<int> newSeed = new List<int>();
			// Each element is unboxed straight to int, so the seed lists must hold boxed int
			// values.
			foreach (int item in seed){
				newSeed.Add(item);
			}
			data.newSeed = newSeed;
		}
		if (obj.ContainsKey("seed")){
			List<object> seed = (List<object>)obj["seed"];
			List<int> data_seed = new List<int>();
			foreach (int item in seed){
				data_seed.Add(item);
			}
			data.seed = data_seed;
		}
		// userTurn and userMove are read without a key check, so both must be present in every
		// hunter message.
		data.userTurn = (int)obj["userTurn"];
		data.userMove = (int)obj["userMove"];
		if (obj.ContainsKey("lastAction")){
			Dictionary<string, object> lastAction = (Dictionary<string, object>)obj["lastAction"];
			if (lastAction.ContainsKey("currentMap")){
				data.currentMap = (int)lastAction["currentMap"];
			}
		}
		if (obj.ContainsKey("currentType")){
			data.currentType = (string)obj["currentType"];
		}
		if (obj.ContainsKey("currentAction")){
			data.currentAction = (string)obj["currentAction"];
		}
		// The stage param is a JSON string nested inside the stage object. It is deserialized
		// again here to pick out the HunterPortal and Boss maps, which LoadPrefab later walks for
		// prefab names.
		if (obj.ContainsKey("stage")){
			var validParam = obj["stage"] as Dictionary<string, object>;
			if (validParam.ContainsKey("param")){
				Dictionary<string, object> param = (Dictionary<string, object>)Json.Deserialize((string)validParam["param"]);
				if (param.ContainsKey("HunterPortal")){
					data.hunterPortal = (Dictionary<string, object>)param["HunterPortal"];
				}
				if (param.ContainsKey("Boss")){
					data.boss = (Dictionary<string, object>)param["Boss"];
				}
			}
		}
		if (obj.ContainsKey("resetTurn")){
			data.resetTurn = (bool)obj["resetTurn"];
		}else{
			data.resetTurn = false;
		}
		if (obj.ContainsKey("leader")){
			data.leader = (int)obj["leader"];
		}
		if (obj.ContainsKey("gameOver")){
			data.gameOver = (bool)obj["gameOver"];
		}else{
			data.gameOver = false;
		}
		if (obj.ContainsKey("itemUse")){
			if (data.itemUse == null){
				data.itemUse = new Dictionary<string, object>();
			}else{
				data.itemUse.Clear();
			}
			data.itemUse = (Dictionary<string, object>)obj["itemUse"];
		}else{
			data.itemUse.Clear();
		}
		if (obj.ContainsKey("midJoin")){
			data.midJoin = (bool)obj["midJoin"];
		}else{
			data.midJoin = false;
		}
		if (obj.ContainsKey("updateInfo")){
			data.updateInfo = (bool)obj["updateInfo"];
		}else{
			data.updateInfo = false;
		}
		// A userLeave action forces updateInfo on, even when the message sets it false.
		if (data.currentAction == "userLeave"){
			data.updateInfo = true;
		}
		if (obj.ContainsKey("canPass")){
			data.canPass = (bool)obj["canPass"];
		}else{
			data.canPass = false;
		}
		return data;
	}
	
	Dictionary<string, object> myJson = null;
	/// <summary>
	/// 把從Server取回的Stage data分析，並把結果傳進去大Stage裡面
	/// </summary>
	public GameData Parse(Dictionary<string, object> obj, bool isHunter = false)
	{
		// Keeps the last parsed object in myJson. Every top-level list key is optional and a
		// missing key leaves an empty list. Each entry is then turned into a typed server-data
		// object before a single GameData or HunterGameData is built from them.
		myJson = obj;
		var stage = obj["stage"] as Dictionary<string, object>;

		// Without a stage object nothing is built, and mGameData keeps its previous value.
		if (stage == null)
			return null;

		// 以下都是用來存object的變數(object是使用MiniJson的)，之後再Parse
		// areaList
		List<object> areaList = new List<object>();
		if (obj.ContainsKey("stageArea"))
		{
			// Only non-empty lists are copied into areaList; the same pattern repeats below for
			// cameras, limits, heroes, props, objectives, rewards and monsters.
			List<object> idList = Parser.JsonParse<List<object>>(obj.ContainsKey("stageArea") ? obj["stageArea"] : null);
			if (idList.Count > 0)
			{
				areaList.AddRange(idList);
			}
		}
		
		// cameralList
		List<object>        cameraList = new List<object>();
		if (obj.ContainsKey("stageCamera"))
		{
			List<object> idList = Parser.JsonParse<List<object>>(obj.ContainsKey("stageCamera") ? obj["stageCamera"] : null);
			if (idList.Count > 0)
			{
				cameraList.AddRange(idList);
			}
		}
	
		// LimitList
			List<object>        limitList = new List<object>();
		if (obj.ContainsKey("stageLimit"))
		{
			List<object> idList = Parser.JsonParse<List<object>>(obj.ContainsKey("stageLimit") ? obj["stageLimit"] : null);
			if (idList.Count > 0)
			{
				limitList.AddRange(idList);
			}
		}

		// heroList
		List<object>        heroList = new List<object>();
		if (obj.ContainsKey("stageHero"))
		{
			List<object> idList = Parser.JsonParse<List<object>>(obj.ContainsKey("stageHero") ? obj["stageHero"] : null);
			if (idList.Count > 0)
			{
				heroList.AddRange(idList);
			}
		}

		// propsList
		List<object> propsList = new List<object>();
		if (obj.ContainsKey("stageProps"))
		{
			var idList = Parser.JsonParse<List<object>>(obj.ContainsKey("stageProps") ? obj["stageProps"] : null);
			if (idList.Count > 0)
			{
				propsList.AddRange(idList);
			}
		}
		
		// obtectiveList
		List<object>        objectiveList = new List<object>();
		if (obj.ContainsKey("stageObjective"))
		{
			List<object> idList = Parser.JsonParse<List<object>>(obj.ContainsKey("stageObjective") ? obj["stageObjective"] : null);
			if (idList.Count > 0)
			{
				objectiveList.AddRange(idList);
			}
		}
		// rewardList
		List<object>        rewardList = new List<object>();
		if (obj.ContainsKey("stageGameReward"))
		{
			List<object> idList = Parser.JsonParse<List<object>>(obj.ContainsKey("stageGameReward") ? obj["stageGameReward"] : null);
			if (idList.Count > 0)
			{
				rewardList.AddRange(idList);
			}
		}
		
		// enermyList
		List<object>        enermyList = new List<object>();
		if (obj.ContainsKey("stageMonster"))
		{
			List<object> idList = Parser.JsonParse<List<object>>(obj.ContainsKey("stageMonster") ? obj["stageMonster"] : null);
			if (idList.Count > 0)
			{
				enermyList.AddRange(idList);
			}
		}
	
		// stageinfo
		StageInfo stageInfo = new StageInfo();
		// variables from .stageInfo table in Client DB
		if (stage.ContainsKey("chapterID"))
        {
			// IDs and counts like this one are unboxed directly to int, so these keys must hold
			// boxed ints; other fields go through Parser.JsonParse.
			stageInfo.chapterID = (int)stage["chapterID"];
        }

		if (stage.ContainsKey("chapterName")){
			// Display strings such as the chapter, world and stage names and the description pass
			// through StringDefine.Translate before they are stored.
			stageInfo.chapterName = StringDefine.Translate(Parser.JsonParse<string>(stage["chapterName"]));
		}
		
		// variables from .worldInfo table in Client DB
		if (stage.ContainsKey("worldID"))
        {
			stageInfo.worldID = (int)stage["worldID"];
        }

		if (stage.ContainsKey("worldType"))
			stageInfo.worldType = (World.WorldType)Parser.JsonParse<int>( stage.ContainsKey("worldType") ? stage["worldType"] : null);

		if (stage.ContainsKey("worldName"))
			stageInfo.worldName = StringDefine.Translate(Parser.JsonParse<string>(stage["worldName"]));

		// variables from StageList table in Server DB
		if (stage.ContainsKey("stageID"))
        {
			stageInfo.stageID = (int)stage["stageID"];
        }

		if (stage.ContainsKey("stageNo"))
			stageInfo.stageNo = Parser.JsonParse<int>( stage.ContainsKey("stageNo") ? stage["stageNo"] : null);

		if (stage.ContainsKey("stageName"))
			stageInfo.stageName = StringDefine.Translate( Parser.JsonParse<string>(stage["stageName"]) );

		if( stage.ContainsKey("stageDesc") )
			stageInfo.stageDesc = StringDefine.Translate( Parser.JsonParse<string>(stage["stageDesc"]) );

		if( stage.ContainsKey("prefab") )
			stageInfo.prefabName = (string)stage["prefab"];

		if( stage.ContainsKey("userStageID") )
			stageInfo.userStageID = (int)stage["userStageID"];

		if( stage.ContainsKey("sizeX") && stage.ContainsKey("sizeY")){
			stageInfo.size = new Vector2((int)stage["sizeX"], (int)stage["sizeY"]);
        }


		// wave sets how many WaveServerData slots are created below; a missing or null wave leaves
		// the StageInfo default.
		if (stage.ContainsKey("wave") && stage["wave"] != null)
        {
			stageInfo.wave = (int)stage["wave"];
        }

        if (stage.ContainsKey("story"))
            stageInfo.story = Parser.JsonParse<string>(stage["story"]);

        if (stage.ContainsKey("money"))
            stageInfo.money = (int)stage["money"];

        if (stage.ContainsKey("exp"))
            stageInfo.exp = (int)stage["exp"];

        // Parse StageParamServerData
        if (stage.ContainsKey("param") && !string.IsNullOrEmpty((string)stage["param"])) {
            // The tutorial list is parsed inside its own try block, so a malformed param string is
            // logged with the stage ID instead of aborting Parse.
            string retMsg = string.Empty;

            try
            {
                var param = Json.Deserialize((string)stage["param"]) as Dictionary<string, object>;
                List<int> tutorialList = new List<int>();
                if (param != null && param.ContainsKey("tutorial"))
                {
                    var list = Parser.JsonParse<List<object>>(param["tutorial"]);
                    if (list != null)
                    {
                        // Each tutorial entry is unboxed to int; a non-int element throws and ends
                        // up in the catch below.
                        foreach (int val in list)
                        {
                            tutorialList.Add(val);
                        }
                    }

                }
                // Only reached when parsing succeeded; after an error, tutorials keeps whatever
                // StageInfo started with.
                stageInfo.tutorials = tutorialList;
            }
            catch (System.Exception ex)
            {
                retMsg = "Stage[stage#" + stageInfo.stageID + "] Param error : " + stage["param"] as string;
            }

            if (retMsg != string.Empty)
            {
                Debug.LogError(retMsg);
            }
        }

		// The same param string is parsed again by StageParamServerData.Parse for its other
		// settings; without a param key an empty StageParamServerData is used.
		StageParamServerData stageParam = stage.ContainsKey("param") ? StageParamServerData.Parse(stage["param"]) : new StageParamServerData();
		// *** StageInfo Parser End
		stageInfo.theParams = stageParam;

		// 把propsList的資料都塞進去porpsTempList
        List<PropsServerData> propsTempList = new List<PropsServerData>();

		// 記錄最多有幾波
        List<WaveServerData> wavesTempList = new List<WaveServerData>();
		
		// 記錄areaList
        List<FunctionalAreaServerData> functionalAreaTempList = new List<FunctionalAreaServerData>();
		
		// 記錄limitList
		List<StageLimitServerData> stageLimitList = new List<StageLimitServerData>();

		// 記錄cameraList
		Dictionary<int, StageCameraServerData> cameraTempList =
			new Dictionary<int, StageCameraServerData>();

		// OK 把cameraList都放入cameraTempList
		foreach (System.Collections.Generic.Dictionary<string, object> obj1 in cameraList) {
			StageCameraServerData data = StageCameraServerData.Parse(obj1);
			// Dictionary.Add throws on a repeated stageCameraID, so camera IDs must be unique
			// within a stage; monsters refer to them through stageCameraID.
			cameraTempList.Add(data.stageCameraID, data);
		}
		// --------------

		// 把areaList內容放入個別Parameter內，這樣內容比較明確
		if (areaList != null)
		{
			// Each area field falls back to zero, and param to null, when its key is missing. For
			// example, an entry with only stageAreaID and type becomes an area at the origin with
			// zero radius, turn and value.
			foreach (System.Collections.Generic.Dictionary<string, object> areaListObj in areaList) {
				int id = 0;
				float x = 0f;
				float y = 0f;
				float z = 0f;
				int type = 0;
				float radius = 0f;
				int turn = 0;
				float value = 0f;
				float range = 0f;
				int groupID = 0;
				int percentage = 0;
				string param = null;
				if(areaListObj.ContainsKey("stageAreaID")){
					id = (int)areaListObj["stageAreaID"];
				}
				if(areaListObj.ContainsKey("x")){
					x = Parser.JsonParse<float>( areaListObj.ContainsKey("x") ? areaListObj["x"] : null);
				}
				if(areaListObj.ContainsKey("y")){
					y = Parser.JsonParse<float>( areaListObj.ContainsKey("y") ? areaListObj["y"] : null);
				}
				if(areaListObj.ContainsKey("z")){
					z = Parser.JsonParse<float>( areaListObj.ContainsKey("z") ? areaListObj["z"] : null);
				}
				if(areaListObj.ContainsKey("type")){
					type = (int)areaListObj["type"];
				}
				if(areaListObj.ContainsKey("radius")){
					radius = Parser.JsonParse<float>( areaListObj.ContainsKey("radius") ? areaListObj["radius"] : null);
				}
				if(areaListObj.ContainsKey("turn")){
					turn = (int)areaListObj["turn"];
				}
				if(areaListObj.ContainsKey("value")){
					value = Parser.JsonParse<float>( areaListObj.ContainsKey("value") ? areaListObj["value"] : null);
				}
				if(areaListObj.ContainsKey("range")){
					range = Parser.JsonParse<float>( areaListObj.ContainsKey("range") ? areaListObj["range"] : null);
				}
				if( areaListObj.ContainsKey("groupID") ){
					groupID = (int)areaListObj["groupID"];
				}

				if( areaListObj.ContainsKey("percentage") ){
					percentage = (int)areaListObj["percentage"];
				}

				if( areaListObj.ContainsKey("param") ){
					param = (string)areaListObj["param"];
				}

				FunctionalAreaServerData fa = new FunctionalAreaServerData(id, new Vector3(x, y, z), (Stage.FunctionalAreaType)type, radius, turn, value, range, groupID, percentage, param);
				functionalAreaTempList.Add(fa);
			}
			
		}
		
		
		// 把props內容放入propsTempList，propsList之後將會放入StageGameData
		if (propsList != null)
		{
			// Props with no param, or an empty param string, get an empty dictionary, so
			// PropsServerData always receives a non-null param.
			foreach (System.Collections.Generic.Dictionary<string, object> propsListObj in propsList) {
				// rewardList
				List<RewardServerData> propsRewardList = null;
				if (propsListObj.ContainsKey("reward")) {
					propsRewardList = RewardServerData.Parse((List<object>)propsListObj["reward"]);
				}

				string prefab = string.Empty;
				Dictionary<string, System.Object> param = null;
				if (propsListObj.ContainsKey("prefab"))
				{
					prefab = (string)propsListObj["prefab"];
				}

				if (propsListObj.ContainsKey("param"))
				{
					string data = (string)propsListObj["param"];
					if (data != null && data != string.Empty)
					{
						param = Json.Deserialize(data) as Dictionary<string, System.Object>;
					}
				}
				if (param == null)
				{
					param = new Dictionary<string, System.Object>();
				}

                // type is required and unboxed directly, while the ID and coordinates default
                // through Parser.JsonParse when missing.
                PropsServerData mtd = new PropsServerData(Parser.JsonParse<int>(propsListObj.ContainsKey("stagePropsID") ? propsListObj["stagePropsID"] : null),
														  Parser.JsonParse<float>(propsListObj.ContainsKey("x") ? propsListObj["x"] : null ),
														  Parser.JsonParse<float>(propsListObj.ContainsKey("y") ? propsListObj["y"] : null ),
														  (Stage.PropsType)((int)propsListObj["type"]),
														  propsRewardList,
														  prefab,
														  param);

				//OK 
                propsTempList.Add(mtd);
			}
			
		}
		
		// update WaveList->waves
		for (int i = 0; i < stageInfo.wave; i++)
        {
            // One empty wave per stageInfo.wave is created first so that monsters can be dropped
            // into their wave by index; for example, wave 3 gives slots 0 to 2.
            List<EnermyServerData> enermyTempList = new List<EnermyServerData>();
			// 設計師給的波次把波次type以0入之，會造成之後update的時候會變成一直update一直update
			WaveServerData wsd = new WaveServerData(Stage.WaveType.BY_TURN, enermyTempList, 0);
			//OK 
			wavesTempList.Add(wsd);
		}

		/*
		* Below is logic for parsing Json Data from server to proper data structure 
		*/
		if (enermyList != null)
		{
			// waveNo, stageMonsterID, monsterID, aoeType, prefab and element are read without key
			// checks, so every monster entry must carry them.
			foreach (System.Collections.Generic.Dictionary<string, object> enermyListObj in enermyList) {
				
				int waveNo = (int)enermyListObj["waveNo"];
				int stageMonsterID = (int)enermyListObj["stageMonsterID"];
				int monsterID = (int)enermyListObj["monsterID"];
				int monsterNo = Parser.JsonParse<int>( enermyListObj.ContainsKey("monsterNo") ? enermyListObj["monsterNo"] : null);
				float maxCD = Parser.JsonParse<float>( enermyListObj.ContainsKey("maxCD") ? enermyListObj["maxCD"] : null);
				float hp = Parser.JsonParse<float>( enermyListObj.ContainsKey("hp") ? enermyListObj["hp"] : null);
				float atk = Parser.JsonParse<float>( enermyListObj.ContainsKey("atk") ? enermyListObj["atk"] : null);
				float def = Parser.JsonParse<float>( enermyListObj.ContainsKey("def") ? enermyListObj["def"] : null);
				float rcv = Parser.JsonParse<float>( enermyListObj.ContainsKey("rcv") ? enermyListObj["rcv"] : null);
				Coins.AttackType aoeType = (Coins.AttackType)(int)enermyListObj["aoeType"];
				string prefab = (string)enermyListObj["prefab"];
				
				Dictionary<string, System.Object> monsterParam = null;
				float aoeRange = 0.0f;
				float aoeRange2 = 0.0f;
				float detectRange = 0.0f;
				int aiType = 0;
				float skillCD = 0.0f;
				if (enermyListObj.ContainsKey("monsterParam"))
				{
					string retMsg = string.Empty;
					try
                    {
                        // An absent or empty monsterParam is passed on as empty text, and when no
                        // dictionary results every value below stays zero. Missing keys inside the
                        // dictionary default to 0; for example, {"AI":2} gives aiType 2 and zero
                        // ranges and skillCD.
                        monsterParam = (Dictionary<string, System.Object>)Json.Deserialize(string.IsNullOrEmpty(enermyListObj["monsterParam"] as string) ? string.Empty : enermyListObj["monsterParam"] as string);
						aoeRange = (monsterParam == null) ? 0.0f : Parser.JsonParse<float>(monsterParam.ContainsKey("aoeRange") ? monsterParam["aoeRange"] : 0);
						aoeRange2 = (monsterParam == null) ? 0.0f : Parser.JsonParse<float>(monsterParam.ContainsKey("aoeRange2") ? monsterParam["aoeRange2"] : 0);
						detectRange = (monsterParam == null) ? 0.0f : Parser.JsonParse<float>(monsterParam.ContainsKey("detectRange") ? monsterParam["detectRange"] : 0);
						aiType = (monsterParam == null) ? 0 : Parser.JsonParse<int>(monsterParam.ContainsKey("AI") ? monsterParam["AI"] : 0);
						skillCD = (monsterParam == null) ? 0.0f : Parser.JsonParse<float>(monsterParam.ContainsKey("skillCD") ? monsterParam["skillCD"] : 0) ;
					}catch(System.Exception ex){
						// After a param error the monster is still built, using the values read
						// before the exception and zero for the rest.
						retMsg = "Monster[" + monsterID + "] Param error : " + enermyListObj["monsterParam"] as string;
					}
					
					if (retMsg != string.Empty){
						Debug.LogError(retMsg);
					}
				}
				
				float movement = Parser.JsonParse<float>( enermyListObj.ContainsKey("movement") ? enermyListObj["movement"] : null);
				float size = Parser.JsonParse<float>( enermyListObj.ContainsKey("size") ? enermyListObj["size"] : null);
				bool isBoss = Parser.JsonParse<bool>( enermyListObj.ContainsKey("isBoss") ? enermyListObj["isBoss"] : null);
				// 取出怪物位置
				Vector3 position = new Vector3(
					Parser.JsonParse<float>( enermyListObj.ContainsKey("x") ? enermyListObj["x"] : null),
                    Parser.JsonParse<float>( enermyListObj.ContainsKey("y") ? enermyListObj["y"] : null),
                    Parser.JsonParse<float>( enermyListObj.ContainsKey("type") ? enermyListObj["type"] : null) );

				Nature.Element element = (Nature.Element)(int)enermyListObj["element"];
				
				// stageCameraID links the monster to an entry in cameraTempList, and a missing key
				// defaults through Parser.JsonParse.
				int stageCameraID = Parser.JsonParse<int>( enermyListObj.ContainsKey("stageCameraID") ? enermyListObj["stageCameraID"] : null);
				
				EnermyAttackRangeServerData attackRange = new EnermyAttackRangeServerData(aoeType, aoeRange, aoeRange2);
				
				// bind the rewardList to the monster
				List<RewardServerData> monsterRewardList = null;
				if (enermyListObj.ContainsKey("reward")) {
					monsterRewardList = RewardServerData.Parse((List<object>)enermyListObj["reward"]);
				}
				
				List<SkillServerData> enermySkill = new List<SkillServerData>();
				// Only SPECIAL_PASSIVE skills are kept for the monster; the switch discards every
				// other parsed skill type.
				if (enermyListObj.ContainsKey("skill")) {
					List<object> skillArray = (enermyListObj["skill"]) as List<object>;
					for (int sindex = 0; sindex < skillArray.Count; sindex++) {
						Dictionary<string, object> skill;
						skill = (skillArray[sindex]) as Dictionary<string, object>;
						SkillServerData skillData = SkillServerData.Parse(skill);
						//後端重構為了配合Android所以暫時後端canceled的必展技也被下下來，所以這邊要把他剃除
						switch (skillData.type){
						case SkillDefine.SkillTypeForPlayerInBattle.SPECIAL_PASSIVE: enermySkill.Add(skillData); break;
						}
					}
				}

				// rarity becomes the monster type argument, and name and description default to
				// empty strings.
				int monType = 0;
				if (enermyListObj.ContainsKey("rarity")){
					monType = (int)enermyListObj["rarity"];
				}
				string name = string.Empty;
				if (enermyListObj.ContainsKey("name")){
					name = (string)enermyListObj["name"];
				}
				string description = string.Empty;
				if (enermyListObj.ContainsKey("description")){
					description = (string)enermyListObj["description"];
				}
				// hp stays a float, while def, atk and rcv are truncated to int here; for example,
				// atk 12.9 becomes 12.
				EnermyServerData ond = new EnermyServerData(stageMonsterID,
                                                            monsterNo,
                                                            hp, (int)def, (int)atk, (int)rcv,
                                                            maxCD,
                                                            movement,
                                                            size,
                                                            prefab,
                                                            monsterID,

                                                            aoeType,
                                                            new SpawnpointServerData(position, Stage.SpawnType.DEFAULT),
                                                            attackRange,

                                                            detectRange,
                                                            skillCD,
                                                            aiType,
                                                            enermySkill,
                                                            monsterParam,
                                                            monType,
                                                            name,
                                                            description,
                                                            element,
                                                            stageCameraID,
                                                            isBoss,
                                                            monsterRewardList);
				
				// waveNo is 1-based: waveNo 1 goes into slot 0, and a waveNo of 0, or one above
				// stageInfo.wave, throws ArgumentOutOfRangeException.
				wavesTempList[waveNo-1].enermyList.Add(ond);
			}
		}
        List<BattleHeroServerData> heroesList = new List<BattleHeroServerData>();

        foreach (System.Collections.Generic.Dictionary<string, object> heroDict in heroList)
			heroesList.Add(BattleHeroServerData.Parse(heroDict));

        // Pads the team to four slots with placeholder heroes; for example, two parsed heroes gain
        // two placeholders, and a team already at four or more is left as is.
        while (heroesList.Count < 4)
			heroesList.Add (new BattleHeroServerData (0, 0, 0, false, 0, 0, Nature.Element.NO, string.Empty, string.Empty, 0, 0, 0, 0, 0, null,
                                                      0, 0, 0, 0, //cost ->bb
                                                      0,0,0,string.Empty,
                                                      new System.Collections.Generic.List<HeroPositionServerData>(), null, null,
                                                      new System.Collections.Generic.List<SkillServerData>(), new System.Collections.Generic.List<EquipmentsServerData>(), null, 0));

		int friendUserID = 0;
		int friendTeamID = 0;
		bool hasFriend = false;
        // The friend hero is appended after the padding, so it sits at index four or later.
        if (obj.ContainsKey("stageFriend"))
        {
			Dictionary<string,object> friend = (Dictionary<string,object>)obj["stageFriend"];
			BattleHeroServerData newHero = BattleHeroServerData.Parse(friend);
			heroesList.Add (newHero);
			// userID and isFriend are required. The team ID comes from the first card only when
			// that card has a teamID; otherwise friendTeamID stays 0.
			friendUserID = (int)friend["userID"];
			if (friend.ContainsKey("card") && ((List<System.Object>)friend["card"]).Count > 0 
			    && ((Dictionary<string, object>)((List<System.Object>)friend["card"])[0]).ContainsKey("teamID"))
				friendTeamID = (int)((Dictionary<string, object>)((List<System.Object>)friend["card"])[0])["teamID"];

			// Only an isFriend value of exactly 1 marks the helper as a friend.
			hasFriend = ((int)friend["isFriend"] == 1);
        }

		List<StageObjectiveServerData> objectiveTempList = new List<StageObjectiveServerData>();
		if (objectiveList != null)
		{
			foreach (System.Collections.Generic.Dictionary<string, object> obj1 in objectiveList) {
				StageObjectiveServerData data = StageObjectiveServerData.Parse(obj1);
				objectiveTempList.Add(data);
			}
			
		}
		
		List<StageGameRewardData> rewardTempList = new List<StageGameRewardData>();
		RewardSyncData rewardData;
	    StageGameRewardData stageRewardData;
		if (rewardList != null)
		{
			
			foreach (System.Collections.Generic.Dictionary<string, object> obj1 in rewardList) {
				// Each reward starts from the shared reward definition fetched by rewardID and
				// then takes point, totalPoint and isBonus from the stage's own entry; the other
				// fields of the parsed entry are not used.
				rewardData = ServerConnection.GetInstance().GetRewardSyncData( (int)obj1["rewardID"] );
				stageRewardData = new StageGameRewardData(rewardData);
				StageGameRewardData temp = StageGameRewardData.Parse(obj1);
				stageRewardData.point = temp.point;
				stageRewardData.totalPoint = temp.totalPoint;
				stageRewardData.isBonus = temp.isBonus;
				rewardTempList.Add(stageRewardData);
			}
		}
		
		if (limitList != null)
		{
			foreach (System.Collections.Generic.Dictionary<string, object> obj1 in limitList) {
				StageLimitServerData data = StageLimitServerData.Parse(obj1);
				stageLimitList.Add(data);
			}
		}
      
        // Create new GameData for battle   
        if (!isHunter)
        {
		    // Only the normal GameData receives the stage reward list; HunterGameData is built
		    // without it.
		    mGameData = new GameData(stageInfo, wavesTempList, propsTempList, functionalAreaTempList, 
		                             heroesList, cameraTempList, objectiveTempList, stageLimitList,
		                             (ObscuredInt)friendUserID, (ObscuredInt)friendTeamID, (ObscuredBool)hasFriend, rewardTempList);
        }
        else
        {
            mGameData = new HunterGameData(stageInfo, wavesTempList, propsTempList, functionalAreaTempList,
                                     heroesList, cameraTempList, objectiveTempList, stageLimitList,
                                     (ObscuredInt)friendUserID, (ObscuredInt)friendTeamID, (ObscuredBool)hasFriend);

        }
		    
		// 重新存檔
		if (LevelSerializer.IsCanSave(ServerConnection.GetInstance().GetWorld(stageInfo.worldID).type))
			SaveStageData();
	
		// By now the result is stored in mGameData and, for savable worlds, a snapshot has been
		// written through SaveStageData.
		return mGameData;
	}
	
	
	/// <summary>
	/// 用tileType拿到摩擦力
	/// </summary>
	public ObscuredFloat GetFrictionByTileType(Stage.TileType tileType)
	{
		// EMPTY returns 0 without a lookup. Every other type needs LoadTileInfoFromServer to have
		// run first, or the indexer throws KeyNotFoundException.
		if (tileType == Stage.TileType.EMPTY) {
			return 0f;
		}
		return (float)tileFriction [tileType];
	}
	
	/// <summary>
	/// 拿FA回來
	/// </summary>
	public void LoadFunctionalAreaInfoFromServer()
	{
		
		// Dictionary.Add throws on a key that is already present, so this can run only once per
		// loader unless faInfo is cleared. GetFunctionalAreaByType reads these entries.
		faInfo.Add(Stage.FunctionalAreaType.NONE, new FunctionalAreaTypeServerData(0, 0.0f, 0.0f));
		faInfo.Add(Stage.FunctionalAreaType.ATTACK_UP, new FunctionalAreaTypeServerData(0, 0.1f, 5.0f));
		faInfo.Add(Stage.FunctionalAreaType.DEFENSE_BUFF, new FunctionalAreaTypeServerData(0, 0.1f ,0.0f));
		faInfo.Add(Stage.FunctionalAreaType.HEALING, new FunctionalAreaTypeServerData(0, 100.0f, 0.0f));
		faInfo.Add(Stage.FunctionalAreaType.POISON, new FunctionalAreaTypeServerData(3, 10.0f, 0.0f));
	}

	
	/// <summary>
	/// 用FAtype裡面拿回FATypeInfo
	/// </summary>
	public FunctionalAreaTypeServerData GetFunctionalAreaByType(Stage.FunctionalAreaType faType)
	{
		// Throws KeyNotFoundException for a type that LoadFunctionalAreaInfoFromServer did not
		// add.
		return faInfo[faType];
	}


	/// <summary>
	/// 用PropsType拿PropsInfo
	/// </summary>
	public PropsTypeServerData GetBattlePropsByType(Stage.PropsType propsType)
	{
		// Throws KeyNotFoundException for any type missing from propsList.
		return propsList[propsType];
	}

	/// <summary>
	/// Rebuilds GameData from a serialized snapshot, as LoadStageData does.
	/// </summary>
	public void SetGameData(GameDataData data)
	{
		mGameData = new GameData();
		mGameData.LoadData(data);
	}

	public GameData GetGameData()
	{
		return mGameData;
	}
	
	/// <summary>
	/// Wraps a match result so GetMatchResult can hand it out later; each call replaces the
	/// previous result.
	/// </summary>
	public void ParseMatchResult(ServerReturnResultData jsObj)
	{
		mMatchReturnResult = new MatchResultReturnServerData(jsObj);
	}
	
	public MatchResultReturnServerData GetMatchResult()
	{
		return mMatchReturnResult;
	}
	
	/// <summary>
	/// Writes mGameData with BinaryFormatter into persistentDataPath. The file name is DB.getMd5Sum
	/// of "stage.bin", and FileMode.Create overwrites an earlier save.
	/// </summary>
	public void SaveGame()
	{
		System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
		string fileName = System.IO.Path.Combine( Application.persistentDataPath, DB.GetInstance().getMd5Sum("stage.bin") );
		
		System.IO.Stream stream = new System.IO.FileStream( fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
		formatter.Serialize(stream, mGameData);
		stream.Close();
	}
	
	public void setPracticeModePrefab(){
        // Practice mode uses a fixed bundled prefab instead of the stage's downloaded map.
        stagePrefab = AssetBundleController.GetInstance().GetAsset<GameObject>("PraticeStage", "PraticeStage");
	}

	/// <summary>
	/// Download callback passed in by LoadPrefab. A failed download and a map prefab missing from
	/// the bundles both dispatch DL_STAGE_ASSET with FAILED and error 7994; only a found prefab
	/// dispatches SUCCESS.
	/// </summary>
	public void setStagePrefab(bool success){
		if (success) {
			string prefabName = string.Empty;
			// When a TempSceneController exists, its current map name is used instead of the
			// stage's own prefabName.
			if (TempSceneController.GetInstance () != null) {
				prefabName = TempSceneController.GetInstance ().getCurrentMapPrefabName ();
			} else {
				prefabName = mGameData.stageInfo.prefabName;
			}
            stagePrefab = AssetBundleController.GetInstance().GetAsset<GameObject>(prefabName, prefabName);
            if (stagePrefab == null)
            {
                ServerEvent se = new ServerEvent(ServerEvent.DL_STAGE_ASSET, ServerEvent.ServerResultCode.FAILED, null);
                se.error = ErrorHandler.ErrorHandling(7994);
                EventManager.GetInstance().dispatchEvent(se);
            }
            else
            {
                EventManager.GetInstance().dispatchEvent(new ServerEvent(ServerEvent.DL_STAGE_ASSET, ServerEvent.ServerResultCode.SUCCESS, null));
            }
		} else {
			ServerEvent se = new ServerEvent (ServerEvent.DL_STAGE_ASSET, ServerEvent.ServerResultCode.FAILED, null);
			se.error = ErrorHandler.ErrorHandling(7994);
			EventManager.GetInstance().dispatchEvent(se);
		} 
	}

    public Object getStagePrefab()
    {
        return stagePrefab;
    }

	/// <summary>
	/// Finds only the effects LoadHero stored through Resources.Load; effects queued from asset
	/// bundles are not in the list and return null.
	/// </summary>
	public Object getSuperSKillEffect(string path){
		if (skillEffectList != null && skillEffectList.ContainsKey (path)) {
			return skillEffectList [path];
		}
		return null;
	}
	
	/// <summary>
	/// Queues every asset the current stage needs and starts a single download whose callback is
	/// setStagePrefab; mGameData must already be parsed. Returns whether anything was queued,
	/// checked before the download starts.
	/// </summary>
	public virtual bool LoadPrefab (bool showDownloadPopup, string mapPrefabName = ""){
		// An empty name falls back to the stage's own prefabName, though a TempSceneController may
		// still pick another map in setStagePrefab.
		if (mapPrefabName == string.Empty) {
			mapPrefabName = mGameData.stageInfo.prefabName;
		}
		
		// fetch map assets
		if (skillEffectList == null) {
			// The effect cache is emptied so effects from a previous stage are not reused.
			skillEffectList = new Dictionary<string, Object> ();
		} else {
			skillEffectList.Clear ();
		}
		AssetBundleController.GetInstance().LoadAsset(mapPrefabName, 0, null, false, true);
        // Hunter portals and bosses are maps whose entries each hold a prefab name; every one is
        // queued and recorded for release.
        if (mGameData is HunterGameData)
		{
			HunterGameData data = mGameData as HunterGameData;
			if ( data.hunterPortal != null ){
				foreach (System.Collections.Generic.KeyValuePair<string, object> item in data.hunterPortal) {
					string pName = (string)((Dictionary<string, object>)item.Value)["prefab"];
					AssetBundleController.GetInstance().LoadAsset( pName, 0, null, false, false);
					prefabNeedToRelease.Add( pName );
				}
			}
			if ( data.boss != null ){
				foreach (System.Collections.Generic.KeyValuePair<string, object> item in data.boss) {
					string bName = (string)((Dictionary<string, object>)item.Value)["prefab"];
					
					AssetBundleController.GetInstance().LoadAsset (bName, 0, null, false, true);
					prefabNeedToRelease.Add (bName);
				}
			}
		}
		
		// A boss named in the stage params is also queued and recorded for release, and an empty
		// string means there is none.
		if (mGameData.stageInfo.theParams.boss != string.Empty) {
			AssetBundleController.GetInstance().LoadAsset (mGameData.stageInfo.theParams.boss, 0, null, false, false);
			prefabNeedToRelease.Add (mGameData.stageInfo.theParams.boss);
		}
		
		// load hero assets
		LoadHero(mGameData.heroesList, null, false);
		
		// load enermy and props assets
		foreach (WaveServerData wave in mGameData.waves) {
			foreach (EnermyServerData enermy in wave.enermyList) {
	            // Monsters with monsterNo above 0 get four character bundles, with D4 padding the
	            // number; for example, 12 gives char_0012_icon.lz4, char_0012_normal.lz4,
	            // char_0012_hurt.lz4 and char_0012_profile.lz4.
	            if ((int)enermy.monsterNo > 0)
	            {
	                AssetBundleController.GetInstance().LoadAsset("char_" + enermy.monsterNo.ToString("D4") + "_icon.lz4");
	                AssetBundleController.GetInstance().LoadAsset("char_" + enermy.monsterNo.ToString("D4") + "_normal.lz4");
	                AssetBundleController.GetInstance().LoadAsset("char_" + enermy.monsterNo.ToString("D4") + "_hurt.lz4");
					AssetBundleController.GetInstance().LoadAsset("char_" + enermy.monsterNo.ToString("D4") + "_profile.lz4");
	            }
	        }
		}
		for (int i = 0; i < mGameData.propsSpawnpoint.Count; i++) {
			if (mGameData.propsSpawnpoint[i].param != null)
			{
				// Props carrying a charNo param load the same four character bundles, and -1 marks
				// the key as absent.
				int monsterNo = Common.getIntByKey(mGameData.propsSpawnpoint[i].param, "charNo", -1);
				if (monsterNo != -1)
	            {
					AssetBundleController.GetInstance().LoadAsset("char_" + monsterNo.ToString("D4") + "_icon.lz4");
					AssetBundleController.GetInstance().LoadAsset("char_" + monsterNo.ToString("D4") + "_normal.lz4");
					AssetBundleController.GetInstance().LoadAsset("char_" + monsterNo.ToString("D4") + "_hurt.lz4");
					AssetBundleController.GetInstance().LoadAsset("char_" + monsterNo.ToString("D4") + "_profile.lz4");
				}
			}
		}

		// Measured before StartDownload, so true means at least one asset was queued, including
		// the hero assets queued by LoadHero above.
		bool result = AssetBundleController.GetInstance().assetStack.Count > 0;

		AssetBundleController.GetInstance().StartDownload (showDownloadPopup, setStagePrefab);

		return result;
	}
	
    /// <summary>
    /// Queues character bundles, passive skill icons, super-skill effects and summoned characters
    /// for each hero. With startDownload false the queue is left for a later StartDownload, as
    /// LoadPrefab does. With true it downloads now or, when nothing is queued, calls callback(true)
    /// at once. Returns whether the queue is non-empty.
    /// </summary>
    public bool LoadHero(List<BattleHeroServerData> dataList, AssetBundleController.AssetBundleCallback callback, bool startDownload)
    {
		if (skillEffectList == null) {
			skillEffectList = new Dictionary<string, Object>();
		}
        for (int i = 0; i < dataList.Count; i++)
        {
            BattleHeroServerData hsd = dataList[i];
            // Heroes with a cardID of 0 or less load no character or skill assets, though their
            // super-skill param is still read below.
            if (hsd.cardID > 0)
            {
				AssetBundleController.GetInstance().LoadAsset("char_" + hsd.cardID.ToString("D4") + "_icon.lz4");
				AssetBundleController.GetInstance().LoadAsset("char_" + hsd.cardID.ToString("D4") + "_normal.lz4");
				AssetBundleController.GetInstance().LoadAsset("char_" + hsd.cardID.ToString("D4") + "_hurt.lz4");
				AssetBundleController.GetInstance().LoadAsset("char_" + hsd.cardID.ToString("D4") + "_profile.lz4");
                foreach (SkillServerData skill in hsd.passiveskill)
                    AssetBundleController.GetInstance().LoadAsset(UISkillData.GetIconSpriteName(skill.skillID) + ".png");
				// A null effectPrefab gives an empty name, an empty effectPrefab falls back to
				// skillLightCircle_M, and any other value is appended to the SuperSkillAttack
				// folder path.
				SuperSkillData superSkill = SuperSkillDefine.GetSuperSkillData(hsd.superskill);
				string prefabName = superSkill.effectPrefab == null? string.Empty : "EffectsFX/Prefabs/BattleAttack/SuperSkillAttack/" + (superSkill.effectPrefab.CompareTo(string.Empty) == 0? "skillLightCircle_M" : superSkill.effectPrefab);
				if (!skillEffectList.ContainsKey(prefabName)){
					// Effects bundled with the build are cached directly by their path. Otherwise
					// the name is cut to the part after the last slash, so for example
					// .../SuperSkillAttack/fxA becomes fxA, and it is loaded from asset bundles
					// and recorded for release.
					Object content = Resources.Load (prefabName);
					if (content == null) {
						
						// the effect path is wrong, remove the folder path
						int index = prefabName.LastIndexOf("/");
						if (index != -1){
							prefabName = prefabName.Substring(index + 1);
						}
						prefabNeedToRelease.Add(prefabName);
						AssetBundleController.GetInstance().LoadAsset(prefabName, 0, null, false, true);
					}
					else {
						skillEffectList.Add(prefabName, content);
					}
				}
            }

			if (hsd.superskill != null && hsd.superskill.param != string.Empty){
				
				string retMsg = string.Empty;
				try
				{
					// The super-skill param is a JSON array whose ninth element (index 8) lists
					// statuses as arrays headed by a type; arrays with fewer than nine elements
					// are ignored.
					List<object> paramObjs = Json.Deserialize(hsd.superskill.param) as List<object>;
					if (paramObjs != null && paramObjs.Count >= 9){
						var statusArray = ((List<object>)paramObjs[8]);
						foreach (List<object> singleStatus in statusArray){
							SuperSkillStatusType bt = (SuperSkillStatusType)Parser.JsonParse<int>(singleStatus[0]);
							// Only SUMMON and SIX_STAR_MOVEAGAIN statuses pull in the character
							// numbered by the status's second element, so that character's four
							// bundles are queued along with the hero's.
							if(bt == SuperSkillStatusType.SUMMON || bt == SuperSkillStatusType.SIX_STAR_MOVEAGAIN){
								AssetBundleController.GetInstance().LoadAsset("char_" + ((int)singleStatus[1]).ToString("D4") + "_icon.lz4");
								AssetBundleController.GetInstance().LoadAsset("char_" + ((int)singleStatus[1]).ToString("D4") + "_normal.lz4");
								AssetBundleController.GetInstance().LoadAsset("char_" + ((int)singleStatus[1]).ToString("D4") + "_hurt.lz4");
								AssetBundleController.GetInstance().LoadAsset("char_" + ((int)singleStatus[1]).ToString("D4") + "_profile.lz4");
							}
						}
					}
				}catch(System.Exception ex){
					// A malformed param is logged with the hero number and skipped, while statuses
					// queued before the failure stay queued.
					retMsg = "Skill[hero#" + hsd.heroNo + "] Param error : " + hsd.superskill.param;
				}
				
				if (retMsg != string.Empty){
					Debug.LogError(retMsg);
				}
			}
        }

		bool result = AssetBundleController.GetInstance().assetStack.Count > 0;

		if (startDownload)
        {
			if (result) {
				AssetBundleController.GetInstance().StartDownload(false, callback);
			} else {
				// With nothing to download, the callback still runs and reports success right
				// away.
				callback.Invoke(true);
			}
        }
		
		return result;
    }

    /// <summary>
    /// 離開的時候要消除前面抓的prefab
    /// </summary>
    public void ReleaseCache()
    {
        // Releases anything only after a map prefab was obtained; the map is released under
        // stageInfo.prefabName, followed by every recorded extra name.
        if (stagePrefab != null)
        {
            AssetBundleController.GetInstance().ReleaseAsset(mGameData.stageInfo.prefabName);

            for (int i = 0; i < prefabNeedToRelease.Count; i++)
            {
                AssetBundleController.GetInstance().ReleaseAsset(prefabNeedToRelease[i]);
            }
        }
    }

    /// <summary>
    /// Returns the live list, so callers see, and can change, the same entries that ReleaseCache
    /// uses.
    /// </summary>
    public List<string> getPrefabNeedToRelease(){
        return prefabNeedToRelease;
    }
	// AllDayReward的拿取
	public List<AutoRewardPopupData> GetRatingReward()
	{
		// Returns the list filled by SetBattleRatingResult, which stays empty until that runs.
		return mAllDayReward;
	}
	// AllDayReward的設定
	public void SetBattleRatingResult( List<object> obj )
	{
		// Each call replaces the whole list rather than appending to it.
		mAllDayReward = new List<AutoRewardPopupData>();
		for( int i = 0; i < obj.Count; i++ )
		{
			var item = (Dictionary<string,object>)obj[i];
			// rewardIDs must hold numeric strings, each parsed with int.Parse and looked up in DB;
			// for example, ["101","102"] becomes two reward dictionaries.
			if (item.ContainsKey("rewardIDs")) {
				List<object> rewardIds = item["rewardIDs"] as List<object>;
				List<object> rewards = new List<object>();
				// 对应cs表里相应reward的内容，并且把他们算在一起
				foreach(string rewardId in rewardIds)
				{
					Dictionary<string, object> reward = DB.GetInstance().getReward(int.Parse(rewardId));
					rewards.Add( reward );
				}
				// The rewards key is written into the caller's own dictionary before
				// AutoRewardPopupData.Parse reads it.
				item["rewards"] = rewards;
			}
			AutoRewardPopupData data = AutoRewardPopupData.Parse( item );
			mAllDayReward.Add(data);
		}
	}
}
