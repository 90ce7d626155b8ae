/*
 * Drives a test screen that sends account, hero, equipment, friend, shop and stage requests
 * through the ServerConnection singleton and appends the outcome to a text log. Start sets up the
 * connection, subscribes handler methods by name to server events through EventManager and, when
 * not logged in, locks every action except login. Most request methods read cached lists from
 * ServerConnection, pick a few items by simple rules, send the request and call HideAllButtons;
 * the matching handler later calls ShowButtons and logs success or shows an error popup. Stage
 * entry subscribes FinishedLoadStage to START_GAME, which then plays a story or goes straight to a
 * tutorial or battle scene.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


using UnityEngine.UI;

/// <summary>
/// mCamera and showErrorPopup are not declared here, so they come from UIController.
/// </summary>
public class DB_Test_Controller : UIController
{
    //Text
    public Text nameText;
    public Text secretText;
    /// <summary>
    /// Running log: each status line is appended after Environment.NewLine, so the text grows for
    /// as long as the screen is open.
    /// </summary>
    public Text comment;

    //Button
    public Button registerBtn;
    public Button loginBtn;
    
    /// <summary>
    /// Action buttons, locked by HideAllButtons while a request is pending and unlocked again by
    /// ShowButtons.
    /// </summary>
    public Button gachaBtn;
    public Button gotomainBtn;
    public Button sellheroBtn;
    public Button progressionBtn;
    public Button evolutionBtn;
    public Button sellequipBtn;
    public Button gotostageBtn;
    public Button setfavBtn;
    public Button submitteamBtn;
    public Button friendRequestBtn;
    public Button friendAcceptBtn;
    public Button friendDeleteBtn;
    public Button friendSearchBtn;
    public Button friendRejectBtn;
    public Button getGiftBtn;
    public Button cancelFrdReqBtn;

    public Button equipProgressionBtn;

    public Button buyItemBtn;
    public Button getShopBtn;
    public Button refreshShopBtn;
    public Toggle loginToggle;
    public Button loginButton;

    public Button linkageButton;
    public Button fblinkageButton;
    
    /// <summary>
    /// Read by LoginByEmail and AccountLinkage, which send nothing unless both fields are
    /// non-empty.
    /// </summary>
    public InputField emailInputField;
    public InputField PasswordInputField;
    
    // Use this for initialization
    void Start()
    {
        // Connection settings are set up before any listener or request below uses the singleton.
        ServerConnection.GetInstance().SetupConfig(); 

        //  修改相機大小


        mCamera.orthographicSize = BattleFieldCamera.Resize(mCamera.orthographicSize);


        //  EventListener
        EventManager.GetInstance().addEventListener(ServerEvent.LOGIN.ToString(), this.gameObject, "LoginEventHandler");
        // Handlers are named by string and looked up on this GameObject, so renaming a handler
        // method silently ends its subscription instead of failing to compile.
        EventManager.GetInstance().addEventListener(ServerEvent.GACHA.ToString(), this.gameObject, "GachaEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.FORMATION.ToString(), this.gameObject, "SubmitFormationEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.EVOLUTION.ToString(), this.gameObject, "EvolutionEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.POWERUP.ToString(), this.gameObject, "ProgressionEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.POWERUP_EQUIPMENT.ToString(), this.gameObject, "ProgressionEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.SELL_HERO.ToString(), this.gameObject, "SellHeroEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.SELL_EQUIPMENT.ToString(), this.gameObject, "SellEquipEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.SET_FAV.ToString(), this.gameObject, "SetFavEventHandler");

        // Friend, shop and linkage events reuse the generic handlers, which only unlock the
        // buttons and log success, or show an error popup on failure.
        EventManager.GetInstance().addEventListener(ServerEvent.FRIEND_ACCEPT.ToString(), this.gameObject, "SellHeroEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.FRIEND_REJECT.ToString(), this.gameObject, "SellEquipEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.FRIEND_DELETE.ToString(), this.gameObject, "SetFavEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.FRIEND_REQUEST.ToString(), this.gameObject, "SellHeroEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.FRIEND_SEARCH.ToString(), this.gameObject, "SellEquipEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.SYNC_SHOP.ToString(), this.gameObject, "SetFavEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.SHOP_BUY.ToString(), this.gameObject, "SellHeroEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.SHOP_REFRESH.ToString(), this.gameObject, "SellEquipEventHandler");

        EventManager.GetInstance().addEventListener(ServerEvent.LOGIN.ToString(), this.gameObject, "LoginEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.LINKAGE.ToString(), this.gameObject, "SellEquipEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.FB_LINKAGE.ToString(), this.gameObject, "SellEquipEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.GOOGLE_LINKAGE.ToString(), this.gameObject, "SellEquipEventHandler");
        EventManager.GetInstance().addEventListener(ServerEvent.SINA_LINKAGE.ToString(), this.gameObject, "SellEquipEventHandler");

        // Only the not-logged-in case changes buttons here; when a session already exists, each
        // button keeps the state set in the scene, and registerBtn is left as it is in both cases.
        if (!ServerConnection.GetInstance().isLogin())
        {
            gachaBtn.interactable = false;
            gotomainBtn.interactable = false;
            sellheroBtn.interactable = false;
            progressionBtn.interactable = false;
            evolutionBtn.interactable = false;
            sellequipBtn.interactable = false;
            gotostageBtn.interactable = false;
            setfavBtn.interactable = false;
            submitteamBtn.interactable = false;
            friendRequestBtn.interactable = false;
            friendAcceptBtn.interactable = false;
            friendDeleteBtn.interactable = false;
            friendSearchBtn.interactable = false;
            friendRejectBtn.interactable = false;
            getGiftBtn.interactable = false;
            cancelFrdReqBtn.interactable = false;
            equipProgressionBtn.interactable = false;
            buyItemBtn.interactable = false;
            getShopBtn.interactable = false;
            refreshShopBtn.interactable = false;
            loginBtn.interactable = true;
            linkageButton.interactable = false;
            fblinkageButton.interactable = false;
        }
    }

    /// <summary>
    /// Locks the screen while a request is in flight; the login button still ends up interactable
    /// because its final assignment sets it true.
    /// </summary>
    void HideAllButtons()
    {
        registerBtn.interactable = false;
        loginBtn.interactable = false;
        gachaBtn.interactable = false;
        gotomainBtn.interactable = false;
        sellheroBtn.interactable = false;
        progressionBtn.interactable = false;
        evolutionBtn.interactable = false;
        sellequipBtn.interactable = false;
        gotostageBtn.interactable = false;
        setfavBtn.interactable = false;
        submitteamBtn.interactable = false;
        friendRequestBtn.interactable = false;
        friendAcceptBtn.interactable = false;
        friendDeleteBtn.interactable = false;
        friendSearchBtn.interactable = false;
        friendRejectBtn.interactable = false;
        getGiftBtn.interactable = false;
        cancelFrdReqBtn.interactable = false;
        equipProgressionBtn.interactable = false;
        buyItemBtn.interactable = false;
        getShopBtn.interactable = false;
        refreshShopBtn.interactable = false;
        loginBtn.interactable = true;
        linkageButton.interactable = false;
        fblinkageButton.interactable = false;
    }

    /// <summary>
    /// Unlocks every action once a reply arrives and turns off login and register.
    /// </summary>
    void ShowButtons()
    {
        gachaBtn.interactable = true;
        gotomainBtn.interactable = true;
        sellheroBtn.interactable = true;
        progressionBtn.interactable = true;
        evolutionBtn.interactable = true;
        sellequipBtn.interactable = true;
        gotostageBtn.interactable = true;
        setfavBtn.interactable = true;
        submitteamBtn.interactable = true;
        friendRequestBtn.interactable = true;
        friendAcceptBtn.interactable = true;
        friendDeleteBtn.interactable = true;
        friendSearchBtn.interactable = true;
        friendRejectBtn.interactable = true;
        getGiftBtn.interactable = true;
        cancelFrdReqBtn.interactable = true;
        equipProgressionBtn.interactable = true;
        buyItemBtn.interactable = true;
        getShopBtn.interactable = true;
        refreshShopBtn.interactable = true;

        loginBtn.interactable = false;
        registerBtn.interactable = false;
        linkageButton.interactable = true;
        fblinkageButton.interactable = true;
    }

    /// <summary>
    /// Serves SET_FAV, FRIEND_DELETE and SYNC_SHOP; it unlocks the buttons whatever the result and,
    /// unlike most handlers, reports nothing on failure.
    /// </summary>
    void SetFavEventHandler(ServerEvent e)
    {
        ShowButtons();
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            comment.text = comment.text + Environment.NewLine + " Connection Success! You can go to main scene now.";
        }
    }
    /// <summary>
    /// Unlike the other handlers, leaves the buttons locked after a failed login, so only the login
    /// button stays usable.
    /// </summary>
    void LoginEventHandler(ServerEvent e)
    {
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            ShowButtons();
            comment.text = comment.text + Environment.NewLine + " Connection Success! You can go to main scene now.";
        }
        else
        {
            showErrorPopup(e.error,null,null);
        }
    }
    /// <summary>
    /// ShowButtons runs before the result check, so the screen is unlocked even when the popup
    /// reports an error; the handlers below follow the same order.
    /// </summary>
    void GachaEventHandler(ServerEvent e)
    {
        ShowButtons();
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            comment.text = comment.text + Environment.NewLine + " Connection Success!";
        }
        else
        {
            showErrorPopup(e.error, null, null);
        }
    }
    /// <summary>
    /// Shows no popup on failure.
    /// </summary>
    void SubmitFormationEventHandler(ServerEvent e)
    {
        ShowButtons();
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            comment.text = comment.text + Environment.NewLine + " Connection Success!";
        }
    }
    void EvolutionEventHandler(ServerEvent e)
    {
        ShowButtons();
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            comment.text = comment.text + Environment.NewLine + " Connection Success!";
        }
        else
        {
            showErrorPopup(e.error, null, null);
        }
    }

    void ProgressionEventHandler(ServerEvent e)
    {
        ShowButtons();
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            comment.text = comment.text + Environment.NewLine + " Connection Success!";
        }
        else
        {
            showErrorPopup(e.error, null, null);
        }
    }

    void SellHeroEventHandler(ServerEvent e)
    {
        ShowButtons();
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            comment.text = comment.text + Environment.NewLine + " Connection Success!";
        }
        else
        {
            showErrorPopup(e.error, null, null);
        }
    }

    void SellEquipEventHandler(ServerEvent e)
    {
        ShowButtons();
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            comment.text = comment.text + Environment.NewLine + " Connection Success!";
        }
        else
        {
            showErrorPopup(e.error, null, null);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Copied every frame, so the labels follow any change ServerConnection makes after login
        // or registration.
        nameText.text = ServerConnection.GetInstance().username;
        secretText.text = ServerConnection.GetInstance().secret;
    }

    /// <summary>
    /// Delegates to ServerConnection; the name and secret labels pick up the result on the next
    /// Update.
    /// </summary>
    public void ClearUserRecord()
    {
        ServerConnection.GetInstance().ClearUserRecord();
    }

    public void ClearVersion()
    {
        
    }

    public void Register()
    {
        // One entry is chosen at random and sent as the name for the new account.
        string[] names = {
"水泥精",
"阿爾卑先生",
"五丁肉香",
"Tammy",
"Karen",
"player0042",
"倫敦盾",
"船梨精",
"底袖衫",
"Street Fai-ter",
"送水阿輝",
"棺材貓",
"邪骨能勝正",
"愛我整榴槤",
"肩係膊頭",
"加德豉油公司",
"有D坦兩下就死",
"我係一個山牛座既男人",
"青山走犯",
"人類總是重複同樣的錯誤",
"Hi Auntie",
"小學雞",
"多卵魚",
"雕娜猩",
"花生魷",
"金翅仆街鳥",
"真參鮫",
"水果木光暗",
"GG左",
"真係OP",
"愛機司魔人",
"D富豪七百九十歲",
"愛基斯摩人",
"冤冤相似何時了",
"皮爾修先生",
"順手天鵝",
"過河拆羊",
"遊牧民眾",
"u2GetARoom",
"神奇傑克",
"我鐘意用力或者唔用力",
"近John者John",
"我知呀 我又唔知呀",
"你的外表如何，你的樣子也必如何",
"朗斯努基槍",
"菠蘿炒蛋",
"經濟据拮",
"通渠之前最緊要搵到屎渠位置",
"我伺機魔人",
"好心苦",
"三年又三年，人生有幾多個十年?",
"太鬼長",
"爛到救命",
"愛see gay魔人",
"智明城市",
"南華日報",
"百萬阿SAM王",
"Gundam Style",
"微熱生抽",
"條腸又痾又嘔",
"良知益友",
"諸葛薑",
"豬腳亮",
"骷髏炒蛋",
"繼兒動母",
"呢一拳，你99年後就會死",
"分別好大 實質唔多",
"愛的追捕",
"潛水電腦",
"十項鐵人",
"早上涼",
"中文名稱不可長於十一字",
"熱血滾騰",
"唔洗咁大笨象",
"戇兜兜",
"良家淑女",
"ON兜兜",
"留低既唔係一D既咩野，而係一種心意",
"一世人一世",
"賢良媳婦",
"真琴二秀",
"Locker床",
"十大哥",
"隨處不在",
"劣化人類",
"蝙蝠俠曬錢，蜘蛛俠執錢",
"沐浴宏",
"高峰潮",
"食人蜂",
"人一世物一世，買張匯豐$150紙最實際",
"割腹",
"集百佳之大成",
"人係最絕望既時候就係抽武器",
"屎忽John",
"屎忽瘡",
"殺人胸",
"感動到流眼淚，但唔係喊出黎",
"郡主掣",
"窮John John 富John John",
"sad's' story",
"雞bill",
"人生就係刷首抽",
"雞肉文",
        };
        int num = UnityEngine.Random.Range(0, names.Length - 1);
        ServerConnection.GetInstance().MemberRegister(names[num]);
        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
        // The buttons stay locked until ShowButtons runs from a handler.
        HideAllButtons();
    }

    public void Login()
    {
        // Takes no input from this screen; only ServerConnection decides which account logs in.
        ServerConnection.GetInstance().MemberLogin();
        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
        HideAllButtons();
    }

    public void Gacha(int type)
    {
        // Sends the gacha type chosen by the caller with a fixed second argument of 5.
        ServerConnection.GetInstance().Gacha(type, 5);
        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
        HideAllButtons();
    }

    public void Formation()
    {
        List<Team> m_teamInfo = ServerConnection.GetInstance().GetTeamList();

        foreach (Team team in m_teamInfo)
        {
            foreach (BagHeroes hero in team.heroes)
            {

            }
        }
    }

    public void GoToMain()
    {
        // Switches scene through the UIController singleton rather than through this instance.
        UIController.getInstance().GotoScene(ScreenId.MAIN_SCREEN);
        HideAllButtons();
    }

    /// <summary>
    /// Fills the first team from the end of the hero list, gives that team's first hero the first
    /// equipment piece, and sends every team. Needs a non-empty team list and enough heroes that
    /// m_heroesList.Count - (i + 1) stays at zero or above.
    /// </summary>
    public void SubmitFormation()
    {
        List<Team> m_teamInfo = ServerConnection.GetInstance().GetTeamList();
        List<EquipBagSyncData> m_equipList = ServerConnection.GetInstance().GetEquipmentList();

        List<BagHeroes> m_heroesList = ServerConnection.GetInstance().GetHeroesList();

        for (int i = 0; i < 3; i++)
        {
            if (m_teamInfo[0].heroes.Count > 3)
            {
                break;
            }
            // Example: a first team holding 2 heroes gains the last hero (count 3), then the
            // second to last (count 4), and the next pass breaks because 4 > 3.
            m_teamInfo[0].heroes.Add(m_heroesList[m_heroesList.Count - (i + 1)]);
        }
        if (m_equipList.Count > 0)
        {
            m_teamInfo[0].heroes[0].equips.Add(m_equipList[0]);
        }
        ServerConnection.GetInstance().SetTeam(m_teamInfo);

        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
    }

    /// <summary>
    /// Collects at most three heroes in list order; the break fires once the count passes 2. If
    /// none qualify, an empty list is still sent.
    /// </summary>
    public void SellHero()
    {
        List<BagHeroes> m_heroesList = ServerConnection.GetInstance().GetHeroesList();
        List<BagHeroes> sellHeroes = new List<BagHeroes>();
        foreach (BagHeroes hero in m_heroesList)
        {
            // An empty teamIDs list means the hero belongs to no team.
            if (hero.teamIDs.Count <= 0 && !hero.isFavourite)
            {
                sellHeroes.Add(hero);
                if (sellHeroes.Count > 2)
                {
                    break;
                }
            }
        }
        ServerConnection.GetInstance().SellHeroes(sellHeroes);
        HideAllButtons();
        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
    }

    /// <summary>
    /// Marks the first three heroes in the list, or all of them if there are fewer, without looking
    /// at team or favourite state.
    /// </summary>
    public void SetFavourite()
    {
        List<BagHeroes> m_heroesList = ServerConnection.GetInstance().GetHeroesList();
        List<BagHeroes> setFavList = new List<BagHeroes>();
        foreach (BagHeroes hero in m_heroesList)
        {
            setFavList.Add(hero);
            if (setFavList.Count > 2)
            {
                break;
            }
        }
        ServerConnection.GetInstance().SetFavourite(setFavList);
        HideAllButtons();
        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
    }

    public void EquipHero()
    {
        List<BagHeroes> m_heroesList = ServerConnection.GetInstance().GetHeroesList();
        List<EquipBagSyncData> m_equipList = ServerConnection.GetInstance().GetEquipmentList();

    }

    public void UnequipHero()
    {
        List<BagHeroes> m_heroesList = ServerConnection.GetInstance().GetHeroesList();
        List<EquipBagSyncData> m_equipList = ServerConnection.GetInstance().GetEquipmentList();

    }

    public void SellEquip()
    {
    }

    /// <summary>
    /// The first hero in no team becomes the single material; every later hero at its max level, in
    /// a team or not, overwrites masterId, so the last such hero is the target. Example: A (no
    /// team, 5/30), B (team, 30/30, bagID 12), C (no team, 30/30, bagID 17) gives materials [A] and
    /// masterId 17.
    /// </summary>
    public void Evolution()
    {
        List<BagHeroes> m_heroesList = ServerConnection.GetInstance().GetHeroesList();
        List<BagHeroes> evoHeroes = new List<BagHeroes>();
        int masterId = 0;
        foreach (BagHeroes hero in m_heroesList)
        {
            if (hero.teamIDs.Count <= 0)
            {
                if (evoHeroes.Count == 0)
                    evoHeroes.Add(hero);
                else if (hero.level == hero.maxLevel)
                    masterId = hero.bagID;
            }
            else
            {
                // Heroes in a team also write their level and maxLevel to the log, with no
                // separator between entries.
                comment.text += hero.level + "," + hero.maxLevel;
                if (hero.level == hero.maxLevel)
                    masterId = hero.bagID;
            }
        }
        // A masterId of 0 stands for no target found, so nothing is sent and the buttons are not
        // locked.
        if (masterId == 0)
        {
            comment.text += "There are no max level char";
            return;
        }
        ServerConnection.GetInstance().Evolution(masterId, evoHeroes);
        HideAllButtons();
        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
    }

    /// <summary>
    /// Takes up to two heroes in no team as materials and targets the last hero in the list by
    /// bagID; the list must be non-empty or the index at the call throws.
    /// </summary>
    public void Progression()
    {
        List<BagHeroes> m_heroesList = ServerConnection.GetInstance().GetHeroesList();
        List<BagHeroes> proHeroes = new List<BagHeroes>();
        foreach (BagHeroes hero in m_heroesList)
        {
            if (hero.teamIDs.Count <= 0)
            {
                proHeroes.Add(hero);
                if (proHeroes.Count > 1)
                {
                    break;
                }
            }
        }
        ServerConnection.GetInstance().Progression(m_heroesList[m_heroesList.Count-1].bagID, proHeroes);
        HideAllButtons();
        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
    }

    public void EquipmentProgression()
    {
        List<EquipBagSyncData> m_equipList = ServerConnection.GetInstance().GetEquipmentList();
        // Holds equipBagIDs rather than entries; the entries are found again with Find below.
        List<int> mergeEquips = new List<int>();

        if (m_equipList.Count < 1)
        {
            comment.text = comment.text + Environment.NewLine + "You don't have any equipment.";
            return;
        }

        // Gathers the first two pieces in list order that are neither favourite nor equipped,
        // stopping once the second is added.
        foreach (EquipBagSyncData e in m_equipList)
        {
            if (!e.isFavourite && !e.isEquipped)
            {
                mergeEquips.Add(e.equipBagID);
                if (mergeEquips.Count > 1)
                {
                    break;
                }
            }            
        }
        // The first piece collected is upgraded with the second as its material; without such a
        // pair nothing is sent.
        UIEquipFuseHistory history = mergeEquips.Count < 2 ? null : new UIEquipFuseHistory(new UIEquipmentData(m_equipList.Find(e => e.equipBagID == mergeEquips[0])));
        // The null check short-circuits, so mergeEquips[1] is only read when two IDs were found; a
        // false return from AddAnotherEquip also ends here without a request.
        if (history == null || !history.AddAnotherEquip(new UIEquipmentData(m_equipList.Find(e => e.equipBagID == mergeEquips[1]))))
        {
            comment.text = comment.text + Environment.NewLine + "You don't have two pieces of equipment that can fuse.";
            return;
        }
        // The server call takes a list of fuse histories; this sends one.
        ServerConnection.GetInstance().EquipmentProgression(new List<UIEquipFuseHistory> { history });
        HideAllButtons();
        comment.text = comment.text + Environment.NewLine + " Connecting To Server.";
    }

    public void EquipmentList()
    {
    }

    public void HeroList()
    {
    }

    public void FriendList()
    {
    }

    public void PartnerList()
    {
    }

    public void FriendRequestList()
    {
    }

    public void RequestFriend()
    {
        // Sends a fixed value as the request target.
        ServerConnection.GetInstance().RequestFriendRequest(68);
    }

    public void AcceptFriend()
    {
        // Uses the first entry of the list returned for ListOrder.NO and 0; nothing is sent when
        // that list is empty.
        List<FriendRequestData> m_requestList = ServerConnection.GetInstance().GetFriendRequest(UIDefine.ListOrder.NO, 0);

        if (m_requestList.Count > 0)
        {
            ServerConnection.GetInstance().AcceptFriendRequest(m_requestList[0].friendRequestID);
        }
    }

    public void RejectFriend()
    {
        // Same first-entry rule as AcceptFriend.
        List<FriendRequestData> m_requestList = ServerConnection.GetInstance().GetFriendRequest(UIDefine.ListOrder.NO, 0);

        if (m_requestList.Count > 0)
        {
            ServerConnection.GetInstance().RejectFriendRequest(m_requestList[0].friendRequestID);
        }
    }

    public void DeleteFriend()
    {
        // Removes the first friend in the cached list, identified by userID; nothing happens when
        // the list is empty.
        List<FriendData> m_friendList = ServerConnection.GetInstance().GetFriendList();

        if (m_friendList.Count > 0)
        {
            ServerConnection.GetInstance().DeleteFriend(m_friendList[0].userID);
        }
    }

    public void CancelFriendRequest()
    {
        // Same first-entry rule as AcceptFriend, cancelling instead of accepting.
        List<FriendRequestData> m_requestList = ServerConnection.GetInstance().GetFriendRequest(UIDefine.ListOrder.NO, 0);

        if (m_requestList.Count > 0)
        {
            ServerConnection.GetInstance().CancelFriendRequest(m_requestList[0].friendRequestID);
        }
    }

    public void SearchFriend()
    {
        ServerConnection.GetInstance().SearchFriendRequest(40);
    }

    public void EvoList()
    {
        List<string> targetHeroIds = new List<string>();
        targetHeroIds.Add(590.ToString());
        targetHeroIds.Add(591.ToString());
        targetHeroIds.Add(592.ToString());
    }

    public void GetDropItemListByStage()
    {
        // Uses the first chapter of world 2 and the first stage of that chapter, so both lists
        // must be non-empty.
        int chapterID = ServerConnection.GetInstance().GetWorld(2).chapters[0].id;

        int stageID = ServerConnection.GetInstance().GetChapterStages(chapterID, false).stage[0].id;

        //  Get Drop Item List
        List<StageDropSyncData> dropItemList = ServerConnection.GetInstance().GetDropItemlistByStage(
                                                                                    stageID
                                                                                    );
        foreach (StageDropSyncData dropItem in dropItemList)
        {

        }
    }

    public void GoToStage()
    {
        // Sets a fixed world, chapter and stage in GlobalData before loading the battle screen.
        GlobalData.GetInstance().currentWorld = 1;
        GlobalData.GetInstance().currentChapter = 2;
        GlobalData.GetInstance().currentStage = 6;
        AutoFade.LoadLevel(ScreenId.BATTLE_SCREEN, 0.0f, 0.0f, new Color(0, 0, 0));


        HideAllButtons();
    }

    public void GetCard()
    {
        BagHeroes hero = ServerConnection.GetInstance().GetHeroCard(1, 1);
    }

    public void GiftList()
    {
        List<GiftData> m_gift = ServerConnection.GetInstance().GetGiftList();
    }

    public void MessageList()
    {
        List<MessageData> m_message = ServerConnection.GetInstance().GetMessageList();
    }

    public void OpenGift()
    {
        List<GiftData> m_gift = ServerConnection.GetInstance().GetGiftList();

        // Claims only the first gift in the list; nothing is sent when it is empty.
        if (m_gift.Count > 0)
        {
            ServerConnection.GetInstance().GetGift(m_gift[0].giftID);
        }
    }

    public void GetShops()
    {
       ServerConnection.GetInstance().GetShops();
    }

    public void BuyItem()
    {
    }

    public void RefreshShop()
    {
    }

    public void SetReadMessage()
    {
    }

    void OnDestroy()
    {
        // Drops every listener this GameObject registered, including the START_GAME ones added by
        // the stage methods, so no handler is called on it after destruction.
        EventManager.RemoveAllEventListeners(this.gameObject);
    }

    public void LoginByEmail()
    {
        // Both fields must be non-empty; otherwise nothing is sent and no message appears.
        if (emailInputField.text != string.Empty && PasswordInputField.text != string.Empty)
        {
            ServerConnection.GetInstance().LoginByEmail(emailInputField.text, PasswordInputField.text);
        }
    }

    public void AccountLinkage()
    {
        // Same non-empty check as LoginByEmail.
        if (emailInputField.text != string.Empty && PasswordInputField.text != string.Empty)
        {
            ServerConnection.GetInstance().AccountLinkage(emailInputField.text, PasswordInputField.text);
        }
    }

    public void FBLinkage()
    {
        // Linkage replies for FB, Google and Sina are routed in Start to SellEquipEventHandler.
        ServerConnection.GetInstance().WebCallFBLinkage();
    }

    public void FBLogin()
    {
        ServerConnection.GetInstance().WebCallFBLogin();
    }

    public void SinaLinkage()
    {
        ServerConnection.GetInstance().WebCallSinaLinkage();
    }

    public void SinaLogin()
    {
        ServerConnection.GetInstance().WebCallSinaLogin();
    }

    public void GoogleLinkage()
    {
        ServerConnection.GetInstance().WebCallGoogleLinkage();
    }

    public void GoogleLogin()
    {
        ServerConnection.GetInstance().WebCallGoogleLogin();
    }

    public void ExplorerStart()
    {
        // Starts and ends exploration on the first chapter of world 2; the world must have at
        // least one chapter.
        WorldStaticInfo currentWorld = ServerConnection.GetInstance().GetWorld(2);
        int chapterID = currentWorld.chapters[0].id;

        ServerConnection.GetInstance().StartExplorer(chapterID);
    }

    public void ExplorerEnd()
    {
        WorldStaticInfo currentWorld = ServerConnection.GetInstance().GetWorld(2);
        int chapterID = currentWorld.chapters[0].id;

        ServerConnection.GetInstance().EndExplorer(chapterID);
    }

    public void MysteryBagOpen()
    {
        ServerConnection.GetInstance().OpenMysteryBag(0);
    }

    public void CardCollectionReward()
    {
        ServerConnection.GetInstance().CollectionCardSetReward(0);
    }
    #region tutorial
    /// <summary>
    /// tutorialID is an index into the stage array of the first chapter of world 3, not a stage id;
    /// the id found there goes into GlobalData, where GoToStory and GoToStage2 later map ids 1 to 5
    /// to tutorial scenes.
    /// </summary>
    public void GotoTutorial(int tutorialID)
    {
        WorldStaticInfo currentWorld = ServerConnection.GetInstance().GetWorld(3);
        int chapterID = currentWorld.chapters[0].id;

        GlobalData.GetInstance().currentWorld = currentWorld.id;
        GlobalData.GetInstance().currentStage = ServerConnection.GetInstance().GetChapterStages(chapterID, false).stage[tutorialID].id;
        // The first team in the list is used for the stage.
        GlobalData.GetInstance().currentTeamId = ServerConnection.GetInstance().GetTeamList()[0].teamId;
        // Subscribes FinishedLoadStage to START_GAME before any loader call runs, so a result
        // raised during loading is not missed.
        EventManager.GetInstance().addEventListener(ServerEvent.START_GAME, this.gameObject, "FinishedLoadStage");
        StageDataLoader.GetInstance().LoadFromServer();
        StageDataLoader.GetInstance().GetTeam();
        // partnerUserId and partnerTeamId are not set here, so they carry whatever GlobalData
        // already holds.
        StageDataLoader.GetInstance().LoadStage(
            (int)GlobalData.GetInstance().currentWorld,
            (int)GlobalData.GetInstance().currentStage,
            GlobalData.GetInstance().currentTeamId,
            GlobalData.GetInstance().partnerUserId,
            GlobalData.GetInstance().partnerTeamId);
        
    }
    #endregion
    /// <summary>
    /// Sets world 2, the given stage id, the first team and the first partner, so both the team and
    /// partner lists must be non-empty; unlike GotoTutorial it does not call LoadStage.
    /// </summary>
    public void GotoStageBtn(int stageID)
    {
        GlobalData.GetInstance().currentWorld = 2;
        GlobalData.GetInstance().currentStage = stageID;
        GlobalData.GetInstance().currentTeamId = ServerConnection.GetInstance().GetTeamList()[0].teamId;
        GlobalData.GetInstance().partnerUserId = ServerConnection.GetInstance().GetPartnerList()[0].userID;
        EventManager.GetInstance().addEventListener(ServerEvent.START_GAME, this.gameObject, "FinishedLoadStage");
        StageDataLoader.GetInstance().LoadFromServer();
        StageDataLoader.GetInstance().GetTeam();
    }

    /// <summary>
    /// On success, loads prefabs and then plays the stage's story if it has one, otherwise enters
    /// the stage scene; on failure it does nothing and the screen stays as it is.
    /// </summary>
    protected void FinishedLoadStage(ServerEvent e)
    {
        if (e.result == ServerEvent.ServerResultCode.SUCCESS)
        {
            GameData gameData = StageDataLoader.GetInstance().GetGameData();
            StageDataLoader.GetInstance().LoadPrefab(false, string.Empty);
            // A null or empty story name both mean the stage has no story.
            if (gameData.stageInfo.story == null || gameData.stageInfo.story == string.Empty)
            {
                GoToStage2();
            }
            else
            {
                GoToStory(gameData.stageInfo.story);
            }

        }
    }
    /// <summary>
    /// Tells the story scene which scene follows it: stage ids 1 to 5 lead to TUTORIAL1 to
    /// TUTORIAL5 and any other id to the battle screen. Example: currentStage 3 gives TUTORIAL3.
    /// </summary>
    protected void GoToStory(string storyName)
    {
        StorySceneParam storySceneParam = new StorySceneParam();
        switch ((int)GlobalData.GetInstance().currentStage)
        {
            case 1:
            storySceneParam.nextScene = ScreenId.TUTORIAL1;
                break;
            case 2:
                storySceneParam.nextScene = ScreenId.TUTORIAL2;
                break;
            case 3:
                storySceneParam.nextScene = ScreenId.TUTORIAL3;
                break;
            case 4:
                storySceneParam.nextScene = ScreenId.TUTORIAL4;
                break;
            case 5:
                storySceneParam.nextScene = ScreenId.TUTORIAL5;
                break;
            default:
                storySceneParam.nextScene = ScreenId.BATTLE_SCREEN;
                break;
        }
        // autoNextScript is off and scriptId 0 is used together with the story name taken from the
        // stage data.
        storySceneParam.autoNextScript = false;
        storySceneParam.scriptId = 0;
        storySceneParam.scriptName = storyName;
        AutoFade.LoadLevelAsync(ScreenId.STORY_SCENE, 0.0f, 0.0f, new Color(0, 0, 0), false, storySceneParam, true);
    }
    /// <summary>
    /// Same stage-to-scene mapping as GoToStory, used when the stage has no story; the scene is
    /// loaded directly.
    /// </summary>
    protected void GoToStage2()
    {
        string nextScene = ScreenId.BATTLE_SCREEN;
        switch ((int)GlobalData.GetInstance().currentStage)
        {
            case 1:
                nextScene = ScreenId.TUTORIAL1;
                break;
            case 2:
                nextScene = ScreenId.TUTORIAL2;
                break;
            case 3:
                nextScene = ScreenId.TUTORIAL3;
                break;
            case 4:
                nextScene = ScreenId.TUTORIAL4;
                break;
            case 5:
                nextScene = ScreenId.TUTORIAL5;
                break;
            default:
                nextScene = ScreenId.BATTLE_SCREEN;
                break;
        }
        AutoFade.LoadLevel(nextScene, 0.0f, 0.0f, new Color(0, 0, 0), false, null);
    }
}
