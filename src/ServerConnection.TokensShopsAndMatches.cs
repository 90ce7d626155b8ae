/*
 * Sends the game's account, gacha, favourite and stage requests to the server and turns each JSON
 * reply into a ServerEvent dispatched through EventManager. Each request method builds a parameter
 * dictionary with an "action" key, pairs it with a handler through ServerRequest.Create and hands
 * both to SendRequest; the handler later reads request.jsonObj. Login is a chain: registration
 * stores the user ID and secret, MemberLogin trades them for mAuth, and RequestToken trades mAuth
 * for mToken and mExpireDate. The fields mUserId, mSecret, mAuth, mToken and mNextRequest carry
 * state between these steps, so the calls must happen in that order.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MiniJSON;

public partial class ServerConnection : MonoBehaviour
{
    /// <summary>
    /// Handles the shop refresh reply with the pattern most handlers here share. A null reply
    /// becomes error 1005. A non-zero server error code is mapped through ErrorHandler, and the
    /// server's own message is copied over. A reply without the expected payload becomes error
    /// 1002. Only the success path destroys the request.
    /// </summary>
    protected void RefreshShopItemHandler(ServerRequest request)
    {
        ServerReturnData jsonObj = request.jsonObj;

        if (jsonObj == null)
        {
            ServerEvent s1 = new ServerEvent(ServerEvent.SHOP_REFRESH, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s1);
            return;
        }

        // An error object whose code is 0 is not a failure, so such a reply falls through to the
        // payload check.
        if (jsonObj.error != null && jsonObj.error.code != 0)
        {
            ServerEvent s1 = new ServerEvent(ServerEvent.SHOP_REFRESH, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
            s1.error.message = jsonObj.error.message;
            EventManager.GetInstance().dispatchEvent(s1);
            return;
        }

        if (jsonObj.result != null)
		{
			ServerEvent s = new ServerEvent(ServerEvent.SHOP_REFRESH, ServerEvent.ServerResultCode.SUCCESS);
			DestroyRequest(request);

			EventManager.GetInstance().dispatchEvent(s);
		}
		else
		{
			ServerEvent s = new ServerEvent(ServerEvent.SHOP_REFRESH, ServerEvent.ServerResultCode.ERROR);
			s.error = ErrorHandler.ErrorHandling(1002);
			EventManager.GetInstance().dispatchEvent(s);
		}
	}

	#region Login
	/// <summary>
	/// Starts the first login. Without a user ID of at least 1 and a non-empty secret, no request
	/// is sent and listeners get SECRET_ERROR rather than ERROR.
	/// </summary>
	public virtual void MemberLogin()
	{
		if (mUserId < 1 || mSecret == string.Empty)
		{
            ServerEvent s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.SECRET_ERROR);
            EventManager.GetInstance().dispatchEvent(s);
		}
		else
		{
            UIController.getInstance().showLoading();
			Analytics.GetInstance().TrackStartLogin();
			Dictionary<string,object> param = new Dictionary<string, object>();
			param["action"] = "authorization";
			param["userID"] = mUserId.ToString ();
			param["userSecret"] = mSecret;
			// The device string joins model and name, e.g. model "A" and name "B" give "A (B)".
			param["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName +")";

            // The reply goes to LoginHandler, which continues the chain with RequestToken on
            // success.
            ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(LoginHandler), "MemberLogin");

            SendRequest("auth", param, req, true, true);
        }
	}

	/// <summary>
	/// On success this stores the authorization string in mAuth and requests a token at once. No
	/// LOGIN success event is sent here; that event comes from GetTokenHandler.
	/// </summary>
	public void LoginHandler(ServerRequest request)
	{
		ServerReturnData jsonObj = request.jsonObj;

		if (jsonObj == null)
		{
            ServerEvent s1 = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s1);
            return;
		}

		if (jsonObj.error != null && jsonObj.error.code != 0)
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
			// The code is passed to ErrorHandler without Parser.JsonParse. The request is attached
			// to the event, as RegisterHandler also does.
			s1.error = ErrorHandler.ErrorHandling(jsonObj.error.code);
			s1.error.message = jsonObj.error.message;
            s1.request = request;
			EventManager.GetInstance().dispatchEvent(s1);
            return;
        }

		if (!string.IsNullOrEmpty(jsonObj.authorization))
		{
			mAuth = jsonObj.authorization;
			DestroyRequest(request);
			RequestToken();
		}
		else
		{
			ServerEvent s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
			s.error = ErrorHandler.ErrorHandling(1002);
			EventManager.GetInstance().dispatchEvent(s);
		}
	}

	/// <summary>
	/// Runs the same credential check and auth call as MemberLogin, but the reply goes to
	/// RenewLoginHandler, which continues with RenewToken instead of RequestToken.
	/// RequestAfterToken starts this path.
	/// </summary>
	public virtual void RenewMemberLogin()
	{
		if (mUserId < 1 || mSecret == string.Empty)
		{
            ServerEvent s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.SECRET_ERROR);
            EventManager.GetInstance().dispatchEvent(s);
		}
		else
		{
            UIController.getInstance().showLoading();
			Analytics.GetInstance().TrackStartRenewToken();

			Dictionary<string,object> param = new Dictionary<string, object>();
			param["action"] = "authorization";
			param["userID"] = mUserId.ToString ();
			param["userSecret"] = mSecret;
			param["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName +")";

            ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(RenewLoginHandler), "RenewMemberLogin");
            SendRequest("auth", param, req, true, true);
        }
	}

	/// <summary>
	/// Mirrors LoginHandler, except that it chains into RenewToken so that the request parked in
	/// mNextRequest is sent once the token arrives.
	/// </summary>
	public void RenewLoginHandler(ServerRequest request)
	{
		ServerReturnData jsonObj = request.jsonObj;

		if (jsonObj == null)
		{
            ServerEvent s1 = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s1);
            return;
		}

		if (jsonObj.error != null && jsonObj.error.code != 0)
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
			s1.error.message = jsonObj.error.message;
			EventManager.GetInstance().dispatchEvent(s1);
			return;
		}

		if (!string.IsNullOrEmpty(jsonObj.authorization))
		{
			mAuth = jsonObj.authorization;
			DestroyRequest(request);
			RenewToken();
		}
		else
		{
			ServerEvent s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
			s.error = ErrorHandler.ErrorHandling(1002);
			EventManager.GetInstance().dispatchEvent(s);
		}
	}

	/// <summary>
	/// Second step of the first login. If mAuth is still empty, it falls back to MemberLogin, whose
	/// handler calls this method again once mAuth is set. The chain therefore restarts rather than
	/// asking for a token without authorization.
	/// </summary>
	public virtual void RequestToken()
	{
		UIController.getInstance().showLoading();
		if (mUserId < 1 || mSecret == string.Empty)
		{
            ServerEvent s0 = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s0.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(s0);
            return;
		}
			
		if (mAuth == string.Empty)
		{
			MemberLogin();
            return;
		}
			
		Dictionary<string,object> param = new Dictionary<string, object>();

		param["action"] = "token";
		// userID is sent as an int here, while the authorization action sends it as a string. The
		// version fields are added only when they are non-empty.
		param["userID"] = mUserId;
		if (mVersion != string.Empty) param["version"] = mVersion;
		if (mDbVersion != string.Empty) param["dbVersion"] = mDbVersion;

        ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(GetTokenHandler), "RequestToken");
        SendRequest("auth", param, req, true, false);
    }

    /// <summary>
    /// Same checks and token action as RequestToken, but the reply goes to GetRenewTokenHandler,
    /// which resends the parked request instead of reporting a first login.
    /// </summary>
    public virtual void RenewToken()
    {
        UIController.getInstance().showLoading();
        if (mUserId < 1 || mSecret == string.Empty)
        {
            ServerEvent s0 = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s0.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(s0);
            return;
        }

        if (mAuth == string.Empty)
        {
            MemberLogin();
            return;
        }

        Dictionary<string, object> param = new Dictionary<string, object>();

        param["action"] = "token";
        param["userID"] = mUserId;
        if (mVersion != string.Empty) param["version"] = mVersion;
        if (mDbVersion != string.Empty) param["dbVersion"] = mDbVersion;

        ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(GetRenewTokenHandler), "RequestRenewToken");
        SendRequest("auth", param, req, true, false);
    }

    /// <summary>
    /// Finishes a renewal. It stores the new token and expiry, applies any team help, DLC and
    /// unfinished stage data in the reply, and then resends the request that RequestAfterToken
    /// parked in mNextRequest.
    /// </summary>
    public void GetRenewTokenHandler(ServerRequest request)
    {
        ServerReturnData jsonObj = request.jsonObj;
        ServerEvent s = null;

        if (jsonObj == null)
        {
            s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s);
            return;
        }

        if (jsonObj.error != null && jsonObj.error.code != 0)
        {
            s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
            s.error.message = jsonObj.error.message;
            EventManager.GetInstance().dispatchEvent(s);
            return;
        }

        // A reply with an empty token is refused with code 1002. Otherwise the token and its
        // parsed expiry replace the current ones, and the login notification is reset.
        if (jsonObj.token != string.Empty)
        {
            ResetLoginNotification();

            mToken = jsonObj.token;
            mExpireDate = jsonObj.expire.GetConvertFromString();
        }
        else
        {
            s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(s);
            return;
        }

        s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.SUCCESS);
        if (jsonObj.teamHelp != null)
        {
            GlobalData.GetInstance().loginHelpedUsers = jsonObj.teamHelp.users;
            GlobalData.GetInstance().loginPalPoint = jsonObj.teamHelp.palGain;
            GlobalData.GetInstance().hasPal = true;
        }

        if (jsonObj.dlc != null && jsonObj.dlc.Count > 0)
        {
            ResourceData dlc = GetResourcesByPack(jsonObj.dlc);
            GlobalData.GetInstance().loginDLC = dlc;
        }

        // Stage restoring is skipped when there is no last result or its userStageID is 0.
        if (jsonObj.lastResult != null && jsonObj.lastResult.stage != null && jsonObj.lastResult.stage.userStageID != 0)
        {
            // lastResult is written out with Unity's JsonUtility and read back with MiniJSON so
            // that StageDataLoader can take it as a dictionary. The reads below need at least one
            // hero in the game data, because the team ID comes from heroesList[0].
            StageDataLoader.GetInstance().Parse(Json.Deserialize(JsonUtility.ToJson(jsonObj.lastResult)) as Dictionary<string, object>, false);
            GlobalData.GetInstance().currentChapter = StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().currentTeamId = (ObscuredInt)(StageDataLoader.GetInstance().GetGameData().heroesList[0].teamID);
            GlobalData.GetInstance().partnerTeamId = (ObscuredInt)(StageDataLoader.GetInstance().GetGameData().friendTeamID);
            GlobalData.GetInstance().currentStage = StageDataLoader.GetInstance().GetGameData().stageInfo.stageID;
            GlobalData.GetInstance().currentWorld = StageDataLoader.GetInstance().GetGameData().stageInfo.worldID;
            GlobalData.GetInstance().partnerUserId = StageDataLoader.GetInstance().GetGameData().friendUserID;
            GlobalData.GetInstance().readingStoryChapter = StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().stageTitle = StageDataLoader.GetInstance().GetGameData().stageInfo.stageName;
            StageDataLoader.SaveStageData();
        }

        DestroyRequest(request);
        
        // The parked request is sent with both flags false. The three fields are cleared
        // afterwards so that a later renewal does not send it again.
        SendRequest(mNextRequest.thePath, mNextRequest.theJson, mNextRequest.theRequest, false, false); //send previous
        
        mNextRequest.thePath = string.Empty;
        mNextRequest.theJson = null;
        mNextRequest.theRequest = null;

        Analytics.GetInstance().TrackFinishedLogin();
	}

	/// <summary>
	/// Looks up the category so its name can be recorded for analytics before the draw request is
	/// sent. theTimes is passed to the server unchanged.
	/// </summary>
	public virtual void Gacha(int theCatID, int theTimes)
	{
        UIController.getInstance().showLoading();
        GachaCategory gachaCat = this.GetGachaCategoryByID(theCatID);

        Analytics.GetInstance().TrackFinishedGacha(gachaCat.origName);

        Dictionary<string,object> param = new Dictionary<string, object>();

		param["action"] = "draw";
        param["drawCatID"] = theCatID;
        param["times"] = theTimes;
        ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(GachaHandler), "request");
        SendRequest("draw", param, req, false, false);
    }

    /// <summary>
    /// Parks one request to be sent after a fresh token is obtained, then starts the renewal login.
    /// Only one request is held, so a second call made before the renewal finishes replaces the
    /// first.
    /// </summary>
    public void RequestAfterToken(string ext, Dictionary<string, object> param, ServerRequest request)
    {
        mNextRequest.thePath = ext;
        mNextRequest.theJson = param;
        mNextRequest.theRequest = request;
        RenewMemberLogin();
    }

	/// <summary>
	/// Turns the draw reply into a list of GachaData for the GACHA event's "result" argument.
	/// </summary>
	public void GachaHandler(ServerRequest request)
	{
		ServerReturnData jsonObj = request.jsonObj;
		
		if (jsonObj == null)
		{
            ServerEvent s1 = new ServerEvent(ServerEvent.GACHA, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s1);
			return;
		}

		if (jsonObj.error != null && jsonObj.error.code != 0)
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.GACHA, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
			s1.error.message = jsonObj.error.message;
			EventManager.GetInstance().dispatchEvent(s1);
			return;
		}

        // DLC is stored before the result check, so it is kept even when the reply is then
        // rejected with 1002.
        if (jsonObj.dlc != null && jsonObj.dlc.Count > 0)
        {
            ResourceData dlc = GetResourcesByPack(jsonObj.dlc);
            GlobalData.GetInstance().loginDLC = dlc;
        }

        if (jsonObj.result != null)
		{
			List<GachaData> lg = new List<GachaData>();
			// Adds one GachaData per returned card, in the server's order. Each hero is looked up
			// locally from the card's bagID.
			foreach (ServerCardResultData dt in jsonObj.result.cards)
			{
				bool isNew = false;
				if (!string.IsNullOrEmpty(dt.status))
				{
					// The comparison is case-sensitive. Only the exact status "New" marks a card
					// as new; a null or empty status leaves it false.
					isNew = dt.status == "New";
				}

				BagHeroes g = GetHeroById(dt.bagID);
				
				lg.Add(new GachaData
				       (
						g,
						isNew
				));
                

            }

			ServerEvent s = new ServerEvent(ServerEvent.GACHA, ServerEvent.ServerResultCode.SUCCESS);
			DestroyRequest(request);
			s.arguments["result"] = lg as object;
			EventManager.GetInstance().dispatchEvent(s);
		} 
		else
		{
			ServerEvent s = new ServerEvent(ServerEvent.GACHA, ServerEvent.ServerResultCode.ERROR);
			s.error = ErrorHandler.ErrorHandling(1002);
			EventManager.GetInstance().dispatchEvent(s);
		}
	}

	public virtual List<GachaCategory> GetGachaCategory()
	{
		return DB.GetInstance().gachaCat();
	}
	
	public virtual List<BagHeroes> GetGachaCard(int drawCatID)
	{
		return DB.GetInstance().gachaCard(drawCatID);
	}

	/// <summary>
	/// Returns null when mDoAnnoucement is set and the call is not from a menu. A menu call always
	/// reads the list from DB.
	/// </summary>
	public virtual List<AnnouncementData> GetAnnouncement(bool menuCall = false) {
		if (mDoAnnoucement && !menuCall) return null;
		return DB.GetInstance ().GetAnnoucement ();
	}
    #endregion

    #region User CardFavorite
    /// <summary>
    /// Converts heroes to their bagIDs and delegates to the int overload, so both overloads send
    /// the same request.
    /// </summary>
    public virtual void SetFavourite(List<BagHeroes> heroes)
	{
        List<int> ids = new List<int>();
        foreach (BagHeroes h in heroes)
        {
            ids.Add(h.bagID);
        }

        SetFavourite(ids);

    }

    public virtual void SetFavourite(List<int> heroes)
	{
        UIController.getInstance().showLoading();

        // The IDs are copied into a new list, so later changes to the caller's list do not alter
        // the sent parameters.
        List<int> ids = new List<int>();
        foreach (int h in heroes)
        {
            ids.Add(h);
        }

        Dictionary<string,object> param = new Dictionary<string, object>();
        param["action"] = "favourite";
        param["list"] = ids;
        ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SetFavouriteHandler), "request");
        SendRequest("hero", param, req);

    }


    /// <summary>
    /// Reports the hero favourite update as SET_FAV, using the shared null, error and
    /// missing-result checks.
    /// </summary>
    public virtual void SetFavouriteHandler(ServerRequest request)
	{
		ServerReturnData jsonObj = request.jsonObj;

		if (jsonObj == null)
		{
            ServerEvent s1 = new ServerEvent(ServerEvent.SET_FAV, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s1);
			return;
		}
		
		if (jsonObj.error != null && jsonObj.error.code != 0)
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.SET_FAV, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
			s1.error.message = jsonObj.error.message;
			EventManager.GetInstance().dispatchEvent(s1);
			return;
		}

		if (jsonObj.result != null)
		{
			ServerEvent s = new ServerEvent(ServerEvent.SET_FAV, ServerEvent.ServerResultCode.SUCCESS);
			DestroyRequest(request);
			EventManager.GetInstance().dispatchEvent(s);
		}
		else
		{
			ServerEvent s = new ServerEvent(ServerEvent.SET_FAV, ServerEvent.ServerResultCode.ERROR);
			s.error = ErrorHandler.ErrorHandling(1002);
			EventManager.GetInstance().dispatchEvent(s);
		}
	}
    #endregion

    #region Equipment
    /// <summary>
    /// Sends the same "favourite" action as the hero version, but to the equip path.
    /// </summary>
    public virtual void SetEquipFavourite(List<int> heroes)
    {
        UIController.getInstance().showLoading();

        List<int> ids = new List<int>();
        foreach (int h in heroes)
        {
            ids.Add(h);
        }

        Dictionary<string, object> param = new Dictionary<string, object>();
        param["action"] = "favourite";
        param["list"] = ids;

        ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SetEquipFavouriteHandler), "request");
        SendRequest("equip", param, req);

    }


    /// <summary>
    /// Dispatches SET_FAV, the same event type as hero favourites, so SET_FAV listeners receive
    /// both kinds of update.
    /// </summary>
    public virtual void SetEquipFavouriteHandler(ServerRequest request)
    {
        ServerReturnData jsonObj = request.jsonObj;

        if (jsonObj == null)
        {
            ServerEvent s1 = new ServerEvent(ServerEvent.SET_FAV, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s1);
            return;
        }

        if (jsonObj.error != null && jsonObj.error.code != 0)
        {
            ServerEvent s1 = new ServerEvent(ServerEvent.SET_FAV, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
            s1.error.message = jsonObj.error.message;
            EventManager.GetInstance().dispatchEvent(s1);
            return;
        }

        if (jsonObj.result != null)
        {
            ServerEvent s = new ServerEvent(ServerEvent.SET_FAV, ServerEvent.ServerResultCode.SUCCESS);
            DestroyRequest(request);
            EventManager.GetInstance().dispatchEvent(s);
        }
        else
        {
            ServerEvent s = new ServerEvent(ServerEvent.SET_FAV, ServerEvent.ServerResultCode.ERROR);
            s.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(s);
        }
    }
    #endregion
    #region Hero Card
    /// <summary>
    /// Reads the card at the given level from the local DB; no server call is made.
    /// </summary>
    public virtual BagHeroes GetHeroCard(int cardID, int level = 1)
	{
		return DB.GetInstance().GetCardLevel(cardID, level);
	}

    /// <summary>
    /// Completes the first login. It updates the loading text, stores the token, applies team help,
    /// DLC and unfinished stage data, and then dispatches LOGIN success only after tracking
    /// analytics and destroying the request.
    /// </summary>
    public void GetTokenHandler(ServerRequest request)
    {
        UIController.getInstance().setLoadingProgressText("Received Token");
        ServerReturnData jsonObj = request.jsonObj;
        ServerEvent s = null;

        if (jsonObj == null)
        {
            s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s);
            return;
        }

        if (jsonObj.error != null && jsonObj.error.code != 0)
        {
            s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
            s.error.message = jsonObj.error.message;
            EventManager.GetInstance().dispatchEvent(s);
            return;
        }

        if (jsonObj.token != string.Empty)
        {
            ResetLoginNotification();

            mToken = jsonObj.token;
            mExpireDate = jsonObj.expire.GetConvertFromString();
        }
        else
        {
            s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            s.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(s);
            return;
        }

        s = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.SUCCESS);
        if (jsonObj.teamHelp != null)
        {
            GlobalData.GetInstance().hasPal = true;
            GlobalData.GetInstance().loginPalPoint = jsonObj.teamHelp.palGain;
            GlobalData.GetInstance().loginHelpedUsers = jsonObj.teamHelp.users;
        }

        if (jsonObj.dlc != null && jsonObj.dlc.Count > 0)
        {
            ResourceData dlc = GetResourcesByPack(jsonObj.dlc);

            GlobalData.GetInstance().loginDLC = dlc;
        }

        // The same stage restore as the renewal path; heroesList must not be empty here either.
        if (jsonObj.lastResult != null && jsonObj.lastResult.stage != null && jsonObj.lastResult.stage.userStageID != 0)
        {
            StageDataLoader.GetInstance().Parse(Json.Deserialize(JsonUtility.ToJson(jsonObj.lastResult)) as Dictionary<string, object>, false);
            GlobalData.GetInstance().currentChapter = StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().currentTeamId = StageDataLoader.GetInstance().GetGameData().heroesList[0].teamID;
            GlobalData.GetInstance().currentStage = StageDataLoader.GetInstance().GetGameData().stageInfo.stageID;
            GlobalData.GetInstance().currentWorld = StageDataLoader.GetInstance().GetGameData().stageInfo.worldID;
            GlobalData.GetInstance().partnerUserId = StageDataLoader.GetInstance().GetGameData().friendUserID;
            GlobalData.GetInstance().readingStoryChapter = StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().stageTitle = StageDataLoader.GetInstance().GetGameData().stageInfo.stageName;
            GlobalData.GetInstance().partnerTeamId = StageDataLoader.GetInstance().GetGameData().friendTeamID;
            StageDataLoader.SaveStageData();
        }

		Analytics.GetInstance().TrackFinishedLogin();
        DestroyRequest(request);
        EventManager.GetInstance().dispatchEvent(s);
    }
    #endregion

    #region Register
    /// <summary>
    /// Every failure event from this handler carries the request. On success the user ID and secret
    /// become the credentials MemberLogin checks, and the chain continues straight into login.
    /// </summary>
    public void RegisterHandler (ServerRequest request)
	{
		ServerReturnData jsonObj = request.jsonObj;

		if (jsonObj == null)
		{
            ServerEvent s1 = new ServerEvent(ServerEvent.REGISTER, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(1005);
            s1.request = request;
            EventManager.GetInstance().dispatchEvent(s1);
            return;
		}

		if (jsonObj.error != null && jsonObj.error.code != 0)
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.REGISTER, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
            s1.error.message = jsonObj.error.message;
            s1.request = request;
            EventManager.GetInstance().dispatchEvent(s1);
            return;
		}
		
		if (jsonObj.userID != 0)
		{
			mUserId = jsonObj.userID;
			// The user ID is persisted and saved immediately; the secret and user name are set
			// afterwards.
			PlayerPrefs.SetInt("UserId", mUserId);
			PlayerPrefs.Save();
		}
		else
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.REGISTER, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(1002);
            s1.request = request;
            EventManager.GetInstance().dispatchEvent(s1);
            return;
		}
		
		// If the secret is missing, the user ID checked above has already been stored by this
		// point.
		if (!string.IsNullOrEmpty(jsonObj.secret))
		{
            mSecret = jsonObj.secret;
            PlayerPrefs.SetString("Secret", mSecret);
        }
		else
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.REGISTER, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(1002);
            s1.request = request;
            EventManager.GetInstance().dispatchEvent(s1);
            return;
        }

		Analytics.GetInstance().TrackFirstLogin();

		// mUsername is written under "UserName" just before login starts.
		PlayerPrefs.SetString("UserName", mUsername);
		DestroyRequest(request);
		MemberLogin();
	}
    #endregion

    #region Match Result
    /// <summary>
    /// Builds the parameters with getSubmitMatchResult and sends them to the stage path;
    /// SubmitMatchResultHandler receives the reply.
    /// </summary>
    public virtual void SubmitMatchResult(MatchResultServerData result)
	{
        UIController.getInstance().showLoading();
        ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SubmitMatchResultHandler), "request");
        
        SendRequest("stage", getSubmitMatchResult(result), req);
    }

    /// <summary>
    /// Merges the match result fields, an "end" action and the battle statistics into one parameter
    /// dictionary.
    /// </summary>
    public Dictionary<string, object> getSubmitMatchResult(MatchResultServerData result)
    {
        Dictionary<string, object> param = MatchResultServerData.ParseToJson(result);
        param["action"] = "end";

        // Only circle stats with at least one key are added, each as its ToJson output under its
        // own key.
        Dictionary<string, CustomLandOnCircleStat> stat = StatisticController.GetInstance().GetBattleStatOnCircle();
        foreach (KeyValuePair<string, CustomLandOnCircleStat> kv in stat)
        {
            if (kv.Value.keys.Count > 0)
            {
                param[kv.Key] = kv.Value.ToJson();
            }
        }

        Dictionary<string, object> batStat = StatisticController.GetInstance().GetBattleStat();

        // Only values whose runtime type is exactly one of these seven types are copied. Obscured
        // values are unwrapped to plain int, float or bool. Stat keys are written after the base
        // fields and "action", so a stat with the same key replaces that earlier value.
        foreach (KeyValuePair<string, object> kv in batStat)
        {
            if (kv.Value.GetType() == typeof(string))
            {
                param[kv.Key] = kv.Value.ToString();
            }
            if (kv.Value.GetType() == typeof(int))
            {
                param[kv.Key] = (int)kv.Value;
            }
            if (kv.Value.GetType() == typeof(ObscuredInt))
            {
                param[kv.Key] = (int)(ObscuredInt)kv.Value;
            }
            if (kv.Value.GetType() == typeof(float))
            {
                param[kv.Key] = (float)kv.Value;
            }
            if (kv.Value.GetType() == typeof(ObscuredFloat))
            {
                param[kv.Key] = (float)(ObscuredFloat)kv.Value;
            }
            if (kv.Value.GetType() == typeof(bool))
            {
                param[kv.Key] = (bool)kv.Value;
            }
            if (kv.Value.GetType() == typeof(ObscuredBool))
            {
                param[kv.Key] = (bool)(ObscuredBool)kv.Value;
            }
        }

        return param;
    }

    /// <summary>
    /// Handles the END_GAME reply. It clears locally saved battle and stage data when the result is
    /// accepted, parses the match result and rewards, and tracks level changes.
    /// </summary>
    public virtual void SubmitMatchResultHandler(ServerRequest request)
	{
		ServerReturnData jsonObj = request.jsonObj;
		
		if (jsonObj == null)
		{
            ServerEvent s1 = new ServerEvent(ServerEvent.END_GAME, ServerEvent.ServerResultCode.ERROR);
            s1.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(s1);
			return;
		}

		if (jsonObj.error != null && jsonObj.error.code != 0)
		{
			ServerEvent s1 = new ServerEvent(ServerEvent.END_GAME, ServerEvent.ServerResultCode.ERROR);
			s1.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(jsonObj.error.code));
			s1.error.message = jsonObj.error.message;
            // For error codes 1003, 1005 and 2000, the locally saved battle and stage data are
            // removed; any other code leaves them in place.
            if (s1.error.errorCode == 1003 || s1.error.errorCode == 1005 || s1.error.errorCode == 2000)
            {
                LevelSerializer.RemoveBattleData();
                LevelSerializer.RemoveStageData();
            }

            EventManager.GetInstance().dispatchEvent(s1);
			return;
		}
		
		if (jsonObj.dlc != null && jsonObj.dlc.Count > 0)
		{
			ResourceData dlc = GetResourcesByPack(jsonObj.dlc);
						
			GlobalData.GetInstance().loginDLC = dlc;
		}

		if (jsonObj.result != null)
		{
			// The saved battle and stage data are removed once the server returns a result.
			LevelSerializer.RemoveBattleData();
            LevelSerializer.RemoveStageData();
            ServerEvent s = new ServerEvent(ServerEvent.END_GAME, ServerEvent.ServerResultCode.SUCCESS);
			DestroyRequest(request);
			
			StageDataLoader.GetInstance().ParseMatchResult(jsonObj.result);
			// stageReward arrives as a JSON string and is deserialized into a list for the rating
			// result. A null or empty string skips this step.
			if (!string.IsNullOrEmpty(jsonObj.stageReward))
			{
				StageDataLoader.GetInstance().SetBattleRatingResult((List < object > ) Json.Deserialize(jsonObj.stageReward));
			}

			int lvl = StageDataLoader.GetInstance().GetMatchResult().user.fromLevel;
			int toLvl = StageDataLoader.GetInstance().GetMatchResult().user.toLevel;
			// Compares the last digits of the two levels. For example, fromLevel 14 and toLevel 15
			// give 4 and 5, so a level-up is tracked with 5.
			if (lvl % 10 != toLvl % 10)
			{
				Analytics.GetInstance().TrackPlayerLevelUp(toLvl % 10);
			}
            
            
            // Listeners receive both the raw reply and the parsed match result.
            s.arguments["rawResult"] = jsonObj;
            s.arguments["result"] = StageDataLoader.GetInstance().GetMatchResult();
            EventManager.GetInstance().dispatchEvent(s);
		}
		else
		{
            ServerEvent s = new ServerEvent(ServerEvent.END_GAME, ServerEvent.ServerResultCode.ERROR);
            s.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(s);
		}
	}
	/// <summary>
	/// Sends a "clean" action for the given stage ID to the stage path; the reply goes to
	/// StageCleanHandler.
	/// </summary>
	public virtual void StageClean(int stageID)
	{
        UIController.getInstance().showLoading();
        Dictionary<string,object> param = new Dictionary<string, object>();
		param["action"] = "clean";
		param["stageID"] = stageID;
        ServerRequest req = ServerRequest.Create(new ServerRequest.ServerResponseHandler(StageCleanHandler), "request");
        SendRequest("stage", param, req);
        
    }
    #endregion
}
