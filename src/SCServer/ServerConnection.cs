/*
 * Gives the ServerConnection MonoBehaviour its local-data getters, its reply handlers and its
 * video result dispatchers, sitting between game screens, the DB singleton and EventManager. Most
 * public getters forward to DB.GetInstance(); some replace a null result with an empty list or
 * project records to id lists, and none keep a copy. HeroBreakHandler and VideoHandler take a
 * ServerRequest and check its parsed reply in a fixed order: unparsed, then error code, then
 * missing result. Each of those checks ends in exactly one ServerEvent sent through EventManager.
 * The Play…Video methods dispatch a success event built from a fixed JSON literal, with no request
 * involved. The SCServer namespace holds string constants for request actions, URL path segments
 * and stored key names.
 */
using System;
using System.Collections.Generic;
using SCServer;
using UnityEngine;

public partial class ServerConnection : MonoBehaviour
{
    /// <summary>
    /// Connection phases numbered 0 to 3 in the order written; the explicit values let a status be
    /// stored or compared as an int.
    /// </summary>
    public enum ServerStatus
    {
        DISCONNECTED    = 0,
        CONNECTING      = 1,
        WAITING_FOR_SERVER  = 2,
        CONNECTED       = 3
    };

    /// <summary>
    /// Callback signature that receives a single token string.
    /// </summary>
    public delegate void SinaCallbackDelegate(string token);

    /// <summary>
    /// Turns the reply to a hero break request into one HERO_BREAK ServerEvent. If there is no
    /// parsed reply, the event carries JSON_PARSING_ERROR. A non-zero error code gives that mapped
    /// code with the server's message. A present result gives SUCCESS with the parsed progression
    /// data under "result", and anything else gives DATA_NOT_FOUND. Only the success path calls
    /// DestroyRequest; the error paths return and leave the request as it is.
    /// </summary>
    protected virtual void HeroBreakHandler(ServerRequest request)
    {
        // A null here means the reply could not be parsed, which is reported apart from a reply
        // that parsed but has no result.
        ServerReturnData serverReturn = request.jsonObj;
        if (serverReturn == null)
        {
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.HERO_BREAK,
                ServerEvent.ServerResultCode.ERROR,
                null);
            sEvent.error = ErrorHandler.ErrorHandling(ERROR.JSON_PARSING_ERROR);
            EventManager.GetInstance().dispatchEvent(sEvent);
            return;
        }
        // An error object whose code is 0 is not treated as a failure, so such a reply falls
        // through to the result check.
        if (serverReturn.error != null && serverReturn.error.code != 0)
        {
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.HERO_BREAK,
                ServerEvent.ServerResultCode.ERROR,
                null);
            // The message is set after ErrorHandling so the server's text replaces whatever text
            // the mapped error carried.
            sEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(serverReturn.error.code));
            sEvent.error.message = serverReturn.error.message;
            EventManager.GetInstance().dispatchEvent(sEvent);
            return;
        }

        if (serverReturn.result != null)
        {
            // Parsed before DestroyRequest so the data is taken from the reply while the request
            // is still intact.
            ProgressionResultServerData data = ProgressionResultServerData.Parse(serverReturn.result);
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.HERO_BREAK,
                ServerEvent.ServerResultCode.SUCCESS,
                null);

            // The request is released before dispatch; listeners get the parsed data through
            // arguments, not through the request.
            DestroyRequest(request);

            sEvent.arguments["result"] = data;
            EventManager.GetInstance().dispatchEvent(sEvent);
        }
        else
        {
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.HERO_BREAK,
                ServerEvent.ServerResultCode.ERROR,
                null);
            sEvent.error = ErrorHandler.ErrorHandling(ERROR.DATA_NOT_FOUND);
            EventManager.GetInstance().dispatchEvent(sEvent);
            return;
        }
    }

    /// <summary>
    /// Private enum with one member, TEAM_CHANGED, equal to 1.
    /// </summary>
    private enum SET_TEAM_MESSAGE : int
    {
        TEAM_CHANGED = 1,
    }

    /// <summary>
    /// Bundles a request path, its JSON body as a key-value map and the ServerRequest object into
    /// one value.
    /// </summary>
    public struct ServerNextRequest
    {
        public string thePath;
        public Dictionary<string, object> theJson;
        public ServerRequest theRequest;
    }

    /// <summary>
    /// Concatenates the DB content records of each pack id, in the given order, into a single
    /// ResourceData. Packs that return null are skipped, and a repeated id adds its records again.
    /// An empty id list yields a ResourceData over an empty list.
    /// </summary>
    public ResourceData GetResourcesByPack(List<int> packIds)
    {
        List<ResourceContentData> fileList = new List<ResourceContentData>();
        foreach (int packid in packIds)
        {
            List<ResourceContentData> data = DB.GetInstance().getDLContentByPack(packid);
            if (data != null)
            {
                fileList.AddRange(data); 
            }
        }

        ResourceData ret = new ResourceData(fileList);
        return ret;
    }

    /// <summary>
    /// Projects the new-hero records to their bagID values, keeping their order. GetNewHeroesList
    /// must return a list, since a null one would throw in the foreach.
    /// </summary>
    public List<int> GetNewHerosBagIdList()
    {
        List<BagHeroes> list = GetNewHeroesList();
        List<int> bagIdList = new List<int>();
        foreach (BagHeroes heroes in list) {
            bagIdList.Add(heroes.bagID);
        }

        return bagIdList;
    }

    /// <summary>
    /// Same projection as GetNewHerosBagIdList, taking equipBagID from each new-equipment record.
    /// </summary>
    public List<int> GetNewEquipmentBagIdList()
    {
        List<EquipBagSyncData> list = GetNewEquipsList();
        List<int> bagIdList = new List<int>();
        foreach (EquipBagSyncData equipData in list) {
            bagIdList.Add(equipData.equipBagID);
        }

        return bagIdList;
    }

    #region Game Util function

    /// <summary>
    /// Each getter in this region forwards to the DB singleton and returns its value unchanged,
    /// null included, unless a fallback is written out in the method.
    /// </summary>
    public List<BagHeroes> GetNewHeroesList()
    {
        return DB.GetInstance().GetNewHeroesList();
    }

    public List<EquipBagSyncData> GetNewEquipsList()
    {
        return DB.GetInstance().GetNewEquipsList();
    }

    public int GetNumberOfNewHeroes()
    {
        return DB.GetInstance().GetNumberOfNewHeroes();
    }

    public int GetNumberOfNewEquips()
    {
        return DB.GetInstance().GetNumberOfNewEquips();
    }

    /// <summary>
    /// Counterpart of GetNumberOfNewHeroes; the reset is done in the DB, and this class keeps no
    /// count of its own.
    /// </summary>
    public void ClearNumberOfNewHeroes()
    {
        DB.GetInstance().ClearNumberOfNewHeroes();
    }

    public void ClearNumberOfNewEquips()
    {
        DB.GetInstance().ClearNumberOfNewEquips();
    }

    public UserAccountData GetUserAccount()
    {
        return DB.GetInstance().GetUserAccount();
    }

    public List<TitleData> GetTitleList()
    {
        return DB.GetInstance().GetTitleList();
    }

    public List<TitleData> GetAllTitleList()
    {
        return DB.GetInstance().GetAllTitleList();
    }

    public List<BaseData> GetBaseList()
    {
        return DB.GetInstance().GetBaseList();
    }
    
    public List<BaseData> GetAllBaseList()
    {
        return DB.GetInstance().GetAllBaseList();
    }

    public TitleData GetTitleDataByTitle(string title)
    {
        return DB.GetInstance().GetTitle(title);
    }

    /// <summary>
    /// Returns 0 when no title matches, so a caller cannot tell a missing title from one whose
    /// titleID is 0.
    /// </summary>
    public int GetTitleIdByTitle(string title)
    {
        TitleData titleData = DB.GetInstance().GetTitle(title);
        if (titleData != null)
        {
            return titleData.titleID;
        }

        return 0;
    }

    /// <summary>
    /// Same lookup rule as GetTitleIdByTitle: the baseID of the match, or 0 when no base matches.
    /// </summary>
    public int GetBaseIdByBase(string _base)
    {
        BaseData baseData = DB.GetInstance().GetBase(_base);
        if (baseData != null) 
        {
            return baseData.baseID;
        }

        return 0;
    }

    /// <summary>
    /// Unlike GetBaseIdByBase, this passes a null result straight through.
    /// </summary>
    public BaseData GetBaseByBase(string _base) 
    {
        BaseData baseData = DB.GetInstance().GetBase(_base);
        return baseData;
    }

    public ResourceContentData GetResourceByFile(string file)
    {
        return DB.GetInstance().getDLContentByFile(file);
    }

    /// <summary>
    /// Walks every downloaded-content record. For each one whose file is missing from
    /// persistentDataPath, or whose length differs from the recorded size, it asks
    /// AssetBundleController to load it. Returns false at once if the DB gives no list. Otherwise
    /// it returns true when the controller's assetStack holds any entry after the loop, which also
    /// counts entries queued before this call.
    /// </summary>
    public bool RecoverAllContent() {
        List<DlcSyncData> dlc = DB.GetInstance().GetAllDLC();
        List<ResourceContentData> contentList = DB.GetInstance().getAllDLContent();
        if (contentList == null) {
            return false;
        }

        foreach (ResourceContentData content in contentList)
        {
            string file = content.file;
            long requiredSize = content.size;

            // The local file name is getMd5Sum of the content's file name, not the name itself,
            // joined to Unity's persistentDataPath.
            string fullFilePath = System.IO.Path.Combine(Application.persistentDataPath, DB.GetInstance().getMd5Sum(file));

            if (System.IO.File.Exists (fullFilePath))
            {
                // check its size
                System.IO.FileInfo fi = new System.IO.FileInfo (fullFilePath);
                // Only length is compared. With a recorded size of 2048, a file of length 2048 is
                // left alone, while a length of 0 or 1024 triggers LoadAsset.
                if (fi.Length != requiredSize) 
                {
                    // The same arguments, 0 and null, are passed here and in the missing-file
                    // branch below.
                    AssetBundleController.GetInstance().LoadAsset(file, 0, null);
                }
            }
            else
            {
                AssetBundleController.GetInstance().LoadAsset(file, 0, null);
            }
        }

        // Any entry in the stack makes this true, e.g. two stale files queued in this loop, or one
        // left from an earlier call.
        return AssetBundleController.GetInstance().assetStack.Count > 0;
    }

    public virtual List<ExchangeData> GetExchangeList()
    {
        return DB.GetInstance().GetExchangeList();
    }

    public virtual List<WorldStaticInfo> GetWorldByType(World.WorldType type)
    {
        return DB.GetInstance().getWorldByType(type);
    }

    public List<WorldStaticInfo> GetAllWorlds()
    {
        return DB.GetInstance().getAllWorlds();
    }

    public List<ChapterStaticInfo> GetAllChapters()
    {
        return DB.GetInstance().getAllChapters();
    }

    public List<StageStaticInfo> GetAllStages()
    {
        return DB.GetInstance().getAllStages();
    }

    /// <summary>
    /// Returns the equipment ids marked favourite for the card; a null DB result gives an empty
    /// list, so callers never get null.
    /// </summary>
    public virtual List<int> GetFavouriteEquipmentByCardID(int cardID)
    {
        List<int> list = new List<int>();
        List<EquipmentFavouriteSyncData> resultSet =
            DB.GetInstance().getEquipmentFavouriteByCardID(cardID);

        if (resultSet != null)
        {
            foreach (EquipmentFavouriteSyncData equip in resultSet)
            {
                list.Add(equip.equipmentID);
            }
        }

        return list;
    }

    /// <summary>
    /// Reverse of GetFavouriteEquipmentByCardID: the card ids that list this equipment, empty
    /// rather than null when there are none.
    /// </summary>
    public virtual List<int> GetFavouriteCardByEquipmentID(int equipmentID)
    {
        List<int> list = new List<int>();
        List<EquipmentFavouriteSyncData> resultSet =
            DB.GetInstance().getEquipmentFavouriteByEquipID(equipmentID);

        if (resultSet != null)
        {
            foreach (EquipmentFavouriteSyncData equip in resultSet)
            {
                list.Add(equip.cardID);
            }
        }

        return list;
    }

    /// <summary>
    /// GlobalData holds the two friend buff counts for mUserId as of the last call to this method;
    /// call it again to refresh them from the DB.
    /// </summary>
    public virtual void UpdateFriendBuff()
    {
        int totalBuffed = DB.GetInstance().GetFriendBuffCount(mUserId);
        GlobalData.GetInstance().totalBuffed = totalBuffed;

        int totalBeBuffed = DB.GetInstance().GetFriendBeBuffCount(mUserId);
        GlobalData.GetInstance().totalBeBuffed = totalBeBuffed;
    }

    public virtual List<MysteryBagData> GetMysteryBagList()
    {
        return DB.GetInstance().GetMysteryBagList();
    }

    /// <summary>
    /// Wraps each mystery bag item in a RewardServerData; a null DB result gives an empty list
    /// rather than null.
    /// </summary>
    public virtual List<RewardServerData> GetMysteryBagItemList(int mysteryBagId)
    {
        List<RewardServerData> list = new List<RewardServerData>();

        List<MysteryBagItemSyncData> resultSet =
            DB.GetInstance().GetMysteryBagItemByMysteryBagID(mysteryBagId);

        if (resultSet != null)
        {
            foreach (MysteryBagItemSyncData item in resultSet)
            {
                list.Add(new RewardServerData(item));
            }
        }

        return list;
    }

    public virtual void ReportAddStage(List<object> stageInfos)
    {
    }

    public virtual void ReportDeleteStage(List<object> stageInfos)
    {
    }

    public virtual void ReportUpdateStage(List<object> stageInfos)
    {
    }

    public virtual void SetNewWorld(List<object> worldInfos)
    {
    }

    /// <summary>
    /// Returns an empty list in place of null so callers can iterate without a check.
    /// </summary>
    public virtual List<GiftData> GetGiftList()
    {
        List<GiftData> temp = DB.GetInstance().getGifts();
        if (temp == null)
        {
            temp = new List<GiftData>();
        }

        return temp;
    }

    /// <summary>
    /// Same null-to-empty rule as GetGiftList, applied to messages.
    /// </summary>
    public virtual List<MessageData> GetMessageList()
    {
        List<MessageData> temp = DB.GetInstance().getMessages();
        if (temp == null)
        {
            temp = new List<MessageData>();
        }

        return temp;
    }

    /// <summary>
    /// Counts for the current mUserId; NumberOfFriendRequest is the only one of these four that
    /// passes no user id.
    /// </summary>
    public virtual int NumberOfHeroes()
    {
        return DB.GetInstance().totalNumberOfHeroes(mUserId);
    }

    public virtual int NumberOfEquips()
    {
        return DB.GetInstance().totalNumberOfEquip(mUserId);
    }

    public virtual int NumberOfFriends()
    {
        return DB.GetInstance().totalNumberOfFriend(mUserId);
    }

    public virtual int NumberOfFriendRequest()
    {
        return DB.GetInstance().totalNumberOfRequest();
    }

    /// <summary>
    /// True while the stored dailyGiftDate is at or after the current timer time, and false once
    /// the timer passes it. For example, a date of 1000 with a current time of 1000 gives true, and
    /// a current time of 1001 gives false.
    /// </summary>
    public virtual bool IsShowDailyGift()
    {
        return GlobalData.GetInstance().dailyGiftDate >= TimerController.getInstance().getCurrentTime();
    }

    public IAPBonusDataContent GetFirstIAPBonus()
    {
        return DB.GetInstance().FirstIAPBonus();
    }

    public List<IAPBonusDataContent> GetPeriodIAPBonus()
    {
        return DB.GetInstance().PeriodIAPBonus();
    }

    public List<StageMonsterDisplayData> GetStageMonsterDisplay(int stageID)
    {
        return DB.GetInstance().getStageMonsterDisplay(stageID);
    }

    #endregion

    #region Settings function

    /// <summary>
    /// Accepts only languages in mLanguageList; any other value logs an error and leaves the
    /// current setting as it was. The new language is stored and saved first, and only then are the
    /// cached strings in StringDefine cleared and the game restarted, so the saved value is in
    /// place before the restart begins.
    /// </summary>
    public void SwitchLanguage(string language)
    {
        if (!mLanguageList.Contains(language))
        {
            Debug.LogError("We don't have this language: " + language);
            return;
        }

        GlobalData.GetInstance().gameSetting.currentLanguage = language;
        GlobalData.GetInstance().SaveGameSetting();

        // Clear the StringDefine
        StringDefine.Clear();

        // Restart game
        UIController.getInstance().restartGame();
   }

    /// <summary>
    /// Both item-usage queries take the reward type and answer from the DB's record for today.
    /// </summary>
    public bool IsItemUsedToday(Stage.RewardType theType)
    {
        return DB.GetInstance().isItemUsedToday(theType);
    }

    public int NumOfItemUsedToday(Stage.RewardType theType)
    {
        return DB.GetInstance().numOfItemUsedToday(theType);
    }

    #endregion

    public virtual List<FriendData> GetPartnerList()
    {
        return DB.GetInstance().partnerList();
    }

    public virtual List<FriendData> GetMorePartnerList()
    {
        return DB.GetInstance().morePartnerList();
    }

    /// <summary>
    /// Passes the current mUserId and true to getBag.
    /// </summary>
    public virtual List<BagHeroes> GetHeroesList()
    {
        return DB.GetInstance().getBag(mUserId, true);
    }

    public virtual List<BagHeroes> GetHeroesListForHeroSkillUp()
    {
        return DB.GetInstance().getBagForHeroSkillUp(mUserId);
    }

    public List<EquipBagSyncData> getAllEquipment()
    {
        List<EquipBagSyncData> equipments = DB.GetInstance().GetAllEquipments();

        return equipments;
    }

    /// <summary>
    /// Builds the skill-up info for one hero. The DB row for its bagID supplies the attempt count,
    /// and the cost comes from GetSkillUpCost on that count. The chance table comes from the DB,
    /// using the hero's rarity, the max chance, the chance step and the count. The hero must not be
    /// null, since bagID is read first.
    /// </summary>
    public HeroSkillUpData GetHeroSkillUpRate(BagHeroes hero)
    {
        HeroSkillUpData data = DB.GetInstance().getHeroSkillUpRate(hero.bagID);
        int times = data.times;
        // Called through GetInstance() rather than this instance; the cost depends only on the
        // cost fields of whichever instance that returns.
        data.requiredMoney = GetInstance().GetSkillUpCost(times);
        
        Dictionary<int, float> resultTable =
            DB.GetInstance().getHeroSkillUpTable(hero.rarity, mHeroSkillUpChanceMax, mHeroSkillChanceStep, times);
        data.percentage = resultTable;
        return data;
    }

    /// <summary>
    /// The cost doubles each time floor(times × mHeroSkillUpCostRate) steps up. Take a rate of 0.5
    /// and a base cost of 1000: times 0 or 1 gives 2^0, so 1000; times 2 or 3 gives 2^1, so 2000;
    /// times 4 gives 2^2, so 4000.
    /// </summary>
    public int GetSkillUpCost(int times)
    {
        float require = Mathf.Floor(times * mHeroSkillUpCostRate);
        // Mathf.Pow works in float, and RoundToInt then rounds that product to the nearest int.
        return Mathf.RoundToInt(mHeroSkillUpCost * Mathf.Pow(2, require));
    }

    public List<StageObjectiveSyncData> GetStageObjectives(int stageID)
    {
        return DB.GetInstance().getStageObjective(stageID);
    }

    public List<LoginRewardData> GetLoginRewardList()
    {
        return DB.GetInstance().getLoginRewardList();
    }

    public List<MissionData> GetMissionList()
    {
        return DB.GetInstance().getMissionList();
    }

    public List<MissionHelpData> GetFriendMissionList()
    {
        return DB.GetInstance().getFriendMissionList();
    }

    public virtual void ReportAddChapter(List<ChapterStaticInfo> chapterInfos)
    {
    }

    public virtual void ReportDeleteChapter(List<object> chapterInfos)
    {
    }

    public virtual void ReportUpdateChapter(List<object> chapterInfos)
    {
    }

    public virtual ShopData GetShopByID(int shopID)
    {
        return DB.GetInstance().getShopByID(shopID);
    }

    public virtual GachaCategory GetGachaCategoryByID(int gachaCatID)
    {
        return DB.GetInstance().gachaCatById(gachaCatID);
    }

    public virtual List<FacebookInviteData> GetFacebookInviteData()
    {
        return DB.GetInstance().getFacebookInviteData();
    }

    public EquipBagSyncData GetEquipLevel(int equipmentNo, int level)
    {
        return DB.GetInstance().getEquipLevel(equipmentNo, level);
    }

    /// <summary>
    /// Cancels every pending local notification through the UM_NotificationController singleton.
    /// </summary>
    public void ClearAllNotification()
    {
        SA_Singleton<UM_NotificationController>.instance.CancelAllLocalNotifications();
    }

    public List<IapRecordData> GetIAPPurchaseHistory()
    {
        return DB.GetInstance().IAPPurchaseHistory();
    }

    /// <summary>
    /// Reports no video for any type.
    /// </summary>
    public bool HasVideo(JalnorexConfig.VideoType type)
    {
        return false;
    }

    /// <summary>
    /// Parses a fixed JSON literal into ServerReturnResultData and dispatches it under "result" as
    /// a SUCCESS USE_BOMB_TICKET event, with no request sent. Listeners for that event receive it
    /// in the same shape as a server result.
    /// </summary>
    public void PlayBattleItemVideo(Stage.RewardType itemType)
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
       ServerEvent sEvent = new ServerEvent(
            ServerEvent.USE_BOMB_TICKET, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    /// <summary>
    /// Dispatches the same USE_BOMB_TICKET success event, with the same literal, as
    /// PlayBattleItemVideo.
    /// </summary>
    protected virtual void UserBattleItemVideo(bool success)
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
       ServerEvent sEvent = new ServerEvent(
            ServerEvent.USE_BOMB_TICKET, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);
       
        return;
    }

    /// <summary>
    /// Like PlayBattleItemVideo, but the success event is USE_REBIRTH_TICKET.
    /// </summary>
    public void PlayRebirthVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
       ServerEvent sEvent = new ServerEvent(
            ServerEvent.USE_REBIRTH_TICKET, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    /// <summary>
    /// Same USE_REBIRTH_TICKET dispatch as PlayRebirthVideo.
    /// </summary>
    protected virtual void RebirthVideo(bool success)
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
       ServerEvent sEvent = new ServerEvent(
            ServerEvent.USE_REBIRTH_TICKET, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);
       
        return;
    }

    /// <summary>
    /// Dispatches the shared literal as a SUCCESS SHOP_BUY event, so listeners for SHOP_BUY receive
    /// it the same way as a purchase result.
    /// </summary>
    public void PlayContinueVideo()
    {
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
       ServerEvent sEvent = new ServerEvent(
            ServerEvent.SHOP_BUY, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    /// <summary>
    /// Same SHOP_BUY dispatch as PlayContinueVideo.
    /// </summary>
    protected virtual void ContinueVideo(bool success)
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
       ServerEvent sEvent = new ServerEvent(
            ServerEvent.SHOP_BUY, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);
       
        return;
    }

    /// <summary>
    /// Also dispatches SHOP_BUY rather than VIDEO, with the same literal result.
    /// </summary>
    public void PlayExpandSlotVideo()
    {
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
        ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
        ServerEvent sEvent = new ServerEvent(
            ServerEvent.SHOP_BUY, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
        sEvent.arguments["result"] = result;
        EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    /// <summary>
    /// Same SHOP_BUY dispatch as PlayExpandSlotVideo.
    /// </summary>
    protected virtual void ExpandSlotVideo(bool success)
    {

        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
        ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
        ServerEvent sEvent = new ServerEvent(
            ServerEvent.SHOP_BUY, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
        sEvent.arguments["result"] = result;
        EventManager.GetInstance().dispatchEvent(sEvent);
        
        return;
    }

    /// <summary>
    /// Dispatches the shared literal under the VIDEO event id, the same id VideoHandler uses for
    /// replies from the server.
    /// </summary>
    public void  PlayFreeGemVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
       ServerEvent sEvent = new ServerEvent(
            ServerEvent.VIDEO, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    /// <summary>
    /// Builds a gacha result from a JSON literal of four cards with bag ids. It looks up each bag
    /// id with GetHeroById and sends the heroes as a list of GachaData in a SUCCESS GACHA event.
    /// This literal is read as a ServerReturnData with the cards nested inside "result", unlike the
    /// flat ServerReturnResultData literal the other Play methods use.
    /// </summary>
    public void PlayGachaVideo(int theCatID, bool isDiamondGacha)
    {
        // Fake server return
        string res = "{\"result\":{\"cards\":[{\"bagID\":22037,\"cardID\":178,\"level\":1},"+
                     "{\"bagID\":22038,\"cardID\":172,\"level\":1},{\"bagID\":22039,\"cardID\":239,"+
                     "\"level\":1},{\"bagID\":22040,\"cardID\":171,\"level\":1}]},"+
                     "\"clientVersion\":\"1300\"}";
       ServerReturnData result = JsonUtility.FromJson<ServerReturnData>(res);
       List<GachaData> cardList = new List<GachaData>();
       foreach (ServerCardResultData card in result.result.cards)
       {
            bool isNew = false;
            // A card counts as new only when its status is exactly "New". A missing or empty
            // status leaves it false, which holds for every card in this literal.
            if (!String.IsNullOrEmpty(card.status))
            {
                isNew = card.status == "New" ? true : false;
            }

            // The hero comes from the local bag via GetHeroById, not from the JSON; the JSON only
            // supplies the bagID to look up.
            BagHeroes hero = GetHeroById(card.bagID);
            cardList.Add(new GachaData(hero, isNew));          
       }

        ServerEvent sEvent = new ServerEvent(
            ServerEvent.GACHA, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
        // GACHA listeners get a List<GachaData> under "result", not a ServerReturnResultData as
        // the other Play methods send.
        sEvent.arguments["result"] = cardList;
        EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    protected virtual void GachaVideo(bool success)
    {
    }

    public void PlayDailyVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
        ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
        ServerEvent sEvent = new ServerEvent(
            ServerEvent.VIDEO, 
            ServerEvent.ServerResultCode.SUCCESS, null);         
        sEvent.arguments["result"] = result;
        EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    /// <summary>
    /// Handles the reply to a video request with the same ordered checks as HeroBreakHandler, under
    /// the VIDEO event id. On success it passes the raw result object rather than a parsed model
    /// and reports the reply's type as a Stage.RewardType to Analytics. It then dispatches, and
    /// only after that calls DestroyRequest.
    /// </summary>
    public virtual void VideoHandler(ServerRequest request)
    {
        ServerReturnData serverReturn = request.jsonObj;
        if (serverReturn == null)
        {
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.VIDEO,
                ServerEvent.ServerResultCode.ERROR,
                null);
            sEvent.error = ErrorHandler.ErrorHandling(ERROR.JSON_PARSING_ERROR);
            EventManager.GetInstance().dispatchEvent(sEvent);
            return;
        }
        if (serverReturn.error != null && serverReturn.error.code != 0)
        {
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.VIDEO,
                ServerEvent.ServerResultCode.ERROR,
                null);
            sEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(serverReturn.error.code));
            sEvent.error.message = serverReturn.error.message;
            EventManager.GetInstance().dispatchEvent(sEvent);
            return;
        }

        // Only a reply with no error, or with error code 0, reaches this branch.
        if (serverReturn.result != null)
        {
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.VIDEO,
                ServerEvent.ServerResultCode.SUCCESS,
                null);

            sEvent.arguments["result"] = serverReturn.result;
            // Read from request.jsonObj before DestroyRequest below. The numeric type is cast
            // directly, so any int becomes a RewardType value even if no named member has it.
            var assetType = (Stage.RewardType)request.jsonObj.type;
            Analytics.GetInstance().TrackItemUsed(assetType);
            EventManager.GetInstance().dispatchEvent(sEvent);

            // Unlike HeroBreakHandler, the request is released after dispatch, so listeners run
            // while it is still in place.
            DestroyRequest(request);
        }
        else
        {
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.VIDEO,
                ServerEvent.ServerResultCode.ERROR,
                null);
            sEvent.error = ErrorHandler.ErrorHandling(ERROR.DATA_NOT_FOUND);
            EventManager.GetInstance().dispatchEvent(sEvent);
            return;
        }
    }
    
    /// <summary>
    /// Stage completion, GenericVideo, chapter completion, both gem shops, the mystery bag and the
    /// main screen all dispatch this same literal as a SUCCESS VIDEO event.
    /// </summary>
    public void PlayStageCompletedVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.VIDEO,
                ServerEvent.ServerResultCode.SUCCESS,
                null);

       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);
       
        return;
    }

    /// <summary>
    /// Same VIDEO dispatch as PlayStageCompletedVideo.
    /// </summary>
    protected virtual void GenericVideo(bool success)
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.VIDEO,
                ServerEvent.ServerResultCode.SUCCESS,
                null);

       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);
       
        return;
    }

    /// <summary>
    /// Same VIDEO dispatch and literal as PlayStageCompletedVideo.
    /// </summary>
    public void PlayChapterCompletedVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";

       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
            ServerEvent sEvent = new ServerEvent(
                ServerEvent.VIDEO,
                ServerEvent.ServerResultCode.SUCCESS,
                null);

       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    /// <summary>
    /// Same VIDEO dispatch and literal as PlayStageCompletedVideo.
    /// </summary>
    public void PlayNewUserGemShopVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
       ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
        ServerEvent sEvent = new ServerEvent(
            ServerEvent.VIDEO,
            ServerEvent.ServerResultCode.SUCCESS,
            null);

       sEvent.arguments["result"] = result;
       EventManager.GetInstance().dispatchEvent(sEvent);
       
        return;
    }

    public void PlayGemShopVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
         ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
         ServerEvent sEvent = new ServerEvent(
             ServerEvent.VIDEO,
             ServerEvent.ServerResultCode.SUCCESS,
             null);

         sEvent.arguments["result"] = result;
         EventManager.GetInstance().dispatchEvent(sEvent);

        return;
    }

    public void PlayMysteryBagVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
         ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
         ServerEvent sEvent = new ServerEvent(
             ServerEvent.VIDEO,
             ServerEvent.ServerResultCode.SUCCESS,
             null);

         sEvent.arguments["result"] = result;
         EventManager.GetInstance().dispatchEvent(sEvent);
        
        return;
    }

    public void PlayMainScreenVideo()
    {
        // Fake server return
        string res = "{\"status\":1,\"sp\":3,\"cards\":["+
                     "{\"level\":1,\"cardID\":230}],"+   
                     "\"money\":400,\"exp\":42,\"palGain\":10}";
         ServerReturnResultData result = JsonUtility.FromJson<ServerReturnResultData>(res);
        ServerEvent sEvent = new ServerEvent(
             ServerEvent.VIDEO,
             ServerEvent.ServerResultCode.SUCCESS,
             null);

         sEvent.arguments["result"] = result;
         EventManager.GetInstance().dispatchEvent(sEvent);
        
        return;
    }
}

namespace SCServer
{
    /// <summary>
    /// Action name strings for server requests. Some share a value: END and STAGE_END are both
    /// "end", and GACHA equals ServerPath.GACHA. So a value on its own does not tell which constant
    /// produced it.
    /// </summary>
    public class ServerRequestType
    {
        public const string AUTH            = "authorization";
        public const string TOKEN           = "token";
        public const string STAGE_START     = "start";
        public const string TEAM_LIST       = "list";
        public const string GACHA           = "draw";
        public const string FOARMATION      = "formation";
        public const string PROGRESSION     = "progression";
        public const string UPGRADE         = "upgrade";
        public const string EVOLUTION       = "evolution";
        public const string SELL            = "sell";
        public const string EQUIPMENT       = "equip";
        public const string UNEQUIPMENT     = "unequip";
        public const string LEADER          = "leader";
        public const string STAGE_END       = "end";
        public const string FAVOURITE       = "favourite";
        public const string REQUEST         = "request";
        public const string ACCEPT          = "accept";
        public const string REJECT          = "reject";
        public const string SEARCH          = "search";
        public const string DELETE          = "delete";
        public const string CANCEL          = "cancel";
        public const string SEND            = "send";
        public const string REMOVE          = "remove";
        public const string OPEN            = "open";
        public const string BUY             = "buy";
        public const string LOGIN           = "login";
        public const string FB_LOGIN        = "fbLogin";
        public const string GOOGLE_LOGIN    = "googleLogin";
        public const string SINA_LOGIN      = "sinaLogin";
        public const string LINKAGE         = "link";
        public const string FB_LINKAGE      = "fbLink";
        public const string SINA_LINKAGE    = "sinaLink";
        public const string GOOGLE_LINKAGE  = "googleLink";
        public const string LOG             = "log";
        public const string END             = "end";
        public const string COLLECT         = "collect";
        public const string EXTRA           = "extra";
        public const string REDEEM          = "redeem";
        public const string REFER           = "refer";
        public const string OPEN_ALL        = "openAll";
        public const string COLLECT_ALL     = "collectAll";
        public const string RENAME          = "rename";
        public const string REGISTER        = "register";
        public const string BUFF            = "buff";
        public const string CHANGE_BASE     = "base";
        public const string USE             = "use";
        public const string EXCHANGE        = "exchange";
        public const string END_ALL         = "endAll";
        public const string CLEAN           = "clean";
        public const string SKILL_UP        = "skillUp";
        public const string BRISAVIO_LOGIN  = "brisavioLogin";
        public const string RECHECK         = "recheck";
        public const string ASK_HELP        = "askHelp";
        public const string CANCEL_ASK_HELP = "cancelAskHelp";
        public const string HELP            = "help";
        public const string CANCEL_HELP     = "cancelHelp";
        public const string INVITE          = "invite";
        public const string FUSE            = "fuse";
        public const string BREAK           = "break";
        public const string VIDEO           = "video";
    }       

    /// <summary>
    /// URL path segments, one per server area. GACHA and EQUIPMENT here hold the same strings as
    /// ServerRequestType's GACHA and EQUIPMENT.
    /// </summary>
    public class ServerPath
    {
        public const string REGISTER        = "reg";
        public const string AUTH            = "auth";
        public const string GACHA           = "draw";
        public const string TEAM            = "team";
        public const string FAKE_BATTLE     = "ii";
        public const string BATTLE          = "stage";
        public const string HERO            = "hero";
        public const string EQUIPMENT       = "equip";
        public const string FRIEND          = "friend";
        public const string MESSAGE         = "message";
        public const string GIFT            = "gift";
        public const string SHOP            = "shop";
        public const string SYNC            = "sync";
        public const string ACCOUNT         = "acc";
        public const string LOG             = "log";
        public const string COLLECTION      = "collect";
        public const string MYSTERY         = "mystery";
        public const string EXPLORER        = "explorer";
        public const string DOWNLOAD        = "dl";
        public const string REDEEM          = "redeem";
        public const string REFER           = "refer";
        public const string IAP             = "iap";
        public const string ACHIEVEMENT     = "ach";
        public const string DLC             = "dlc";
        public const string NOTIFICATION    = "push";
        public const string RANK            = "rank";
        public const string ITEM            = "item";
        public const string EXCHANGE        = "exchange";
        public const string DAILY_GIFT      = "dailyGift";
        public const string LOGIN_REWARD    = "loginReward";
        public const string MISSION         = "mission";
        public const string FACEBOOK_INVITE = "fbInvite";
        public const string VIDEO           = "video";

        public const string SERVER_URL_1    = "";
        public const string SERVER_URL_3    = "";
    }

    /// <summary>
    /// Key names under which the user id, user name, secret, last shop time and last login date are
    /// stored.
    /// </summary>
    public class ServerPrefsName
    {
        public const string USERID          = "UserId";
        public const string USERNAME        = "UserName";
        public const string SECRET          = "Secret";
        public const string LASTSHOPTIME    = "LastShopTime";
        public const string LASTLOGINDATE   = "LastLoginDate";
    }
}
