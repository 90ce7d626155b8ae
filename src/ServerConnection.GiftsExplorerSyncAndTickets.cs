/*
 * Sends account, gift, explorer, sync, item, push-registration and log requests to the server, and
 * turns each reply into a ServerEvent for the rest of the game. Most request methods show the
 * loading UI and build a JSON dictionary whose "action" key picks the operation. They then pair it
 * with a handler through ServerRequest.Create and post it with SendRequest under a path such as
 * "explorer", "acc" or "item". The result handlers read request.jsonObj and take the first
 * matching case in a fixed order: no reply, a non-zero error code, a present payload, and
 * otherwise a processing error. Each case dispatches one event type through EventManager. Logging
 * and token reset change the mToken, mRequest and mNextRequest state that the rest of the partial
 * class also uses.
 */
using System.Collections.Generic;
using MiniJSON;
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class ServerConnection : MonoBehaviour
{
    #region METHODS

	#region Server handler
	/// <summary>
	/// Handles the reply to a stage-clear request and always ends in one CLEAR_STAGE event, either
	/// SUCCESS carrying the parsed match result or ERROR carrying a mapped error.
	/// </summary>
	virtual public void StageCleanHandler (ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		// A null jsonObj means no usable reply arrived, so it is reported as a connection failure
		// rather than a server error.
		if (tData == null)
		{
			ServerEvent tCleanStageErrorEvent = new ServerEvent (ServerEvent.CLEAR_STAGE, ServerEvent.ServerResultCode.ERROR, null);
			tCleanStageErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance ().dispatchEvent (tCleanStageErrorEvent);
			return;
		}
		// Only a non-zero code counts as a server error. An error object with code 0 and no result
		// falls through to the final else and is reported as ERROR_PROCESSING_ERROR.
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tCleanStageErrorEvent = new ServerEvent (ServerEvent.CLEAR_STAGE, ServerEvent.ServerResultCode.ERROR, null);
            // The code is converted to int with Parser.JsonParse before ErrorHandler maps it. The
            // server's own message then replaces whatever message the mapping produced.
            tCleanStageErrorEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tCleanStageErrorEvent.error.message = tData.error.message;
            // For this one code the locally saved battle and stage data are discarded, so a clear
            // the server could not process is not kept for a later retry. Other error codes leave
            // the saved data in place.
            if (tCleanStageErrorEvent.error.errorCode == GameStringCode.ERROR_PROCESSING_ERROR)
            {
                LevelSerializer.RemoveBattleData();
                LevelSerializer.RemoveStageData();
            }

			EventManager.GetInstance().dispatchEvent (tCleanStageErrorEvent);
			return;
		}

        // The DLC pack list is read before the result check. A reply that carries DLC but no
        // result still overwrites GlobalData.loginDLC before the error event goes out.
        if (tData.dlc != null && tData.dlc.Count > 0)
        {
            ResourceData data = GetResourcesByPack(tData.dlc);
            GlobalData.GetInstance().loginDLC = data;
        }

		if (tData.result != null)
		{
            // The saved battle and stage data are removed as soon as the server confirms the
            // clear, before the result is parsed.
            LevelSerializer.RemoveBattleData();
            LevelSerializer.RemoveStageData();
            ServerEvent tCleanStageEvent = new ServerEvent (ServerEvent.CLEAR_STAGE, ServerEvent.ServerResultCode.SUCCESS, null);
			// DestroyRequest runs before ParseMatchResult here, so the parse works only on tData
			// and not on the request.
			DestroyRequest (request);
			StageDataLoader.GetInstance().ParseMatchResult(tData.result);
            // stageReward arrives as a JSON text inside the reply. It must decode to a JSON array,
            // because the cast to List<object> fails for an object or a scalar.
            if (!String.IsNullOrEmpty(tData.stageReward))
            {
                StageDataLoader.GetInstance().SetBattleRatingResult((List<object>)Json.Deserialize(tData.stageReward));
            }
			// The event carries StageDataLoader's view of the result after ParseMatchResult and
			// SetBattleRatingResult have run, not the raw tData.result.
			tCleanStageEvent.arguments["result"] = StageDataLoader.GetInstance().GetMatchResult();
			EventManager.GetInstance().dispatchEvent(tCleanStageEvent);
		}
		else
		{
			ServerEvent tCleanStageErrorEvent = new ServerEvent (ServerEvent.CLEAR_STAGE, ServerEvent.ServerResultCode.ERROR, null);
			tCleanStageErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tCleanStageErrorEvent);
			return;
		}
	}
	#endregion
	#region Others

	/// <summary>
	/// Clears the session token and resets the announcement and cheating flags together, so the
	/// next session starts with all three at their defaults.
	/// </summary>
	virtual public void RemoveToken()
	{
		mToken = string.Empty;
        mDoAnnoucement = false;
        isCheating = false;
    }

	/// <summary>
	/// Empties the queued follow-up request (path, body and request object) and destroys the
	/// request that is currently in flight, if there is one.
	/// </summary>
	virtual public void ResetRequest()
	{
		mNextRequest.thePath = string.Empty;
		mNextRequest.theJson = null;
		mNextRequest.theRequest = null;
		if (mRequest != null)
			DestroyRequest (mRequest);
    }

    /// <summary>
    /// Sends an error report to the "log" path. It first drops the session token and any queued or
    /// active request, so the report does not wait behind them.
    /// </summary>
    virtual public void Logger(string errorMessage)
    {
        // The token is cleared even on the early return below, so any call to Logger ends the
        // session.
        RemoveToken();
		// "Log" is the name given at ServerRequest.Create further down. If the request in flight
		// is itself a log report, the code shows ERROR_LOG_FAILED instead of starting a second
		// report on top of the first.
		if (mRequest != null && mRequest.name == "Log")
		{
			DebugLogger.GetInstance ().PromptError (0, GameStringCode.ERROR_LOG_FAILED);
			return;
		}
        ResetRequest();

        List<object> tbodies = new List<object>();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "log";
        // The device field joins model and name, for example model "ModelX" and name "Device1"
        // give "ModelX (Device1)".
        tJson["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName + ")";
		// Log reports send bundleVersion, while RegisterNotification sends mVersion in the same
		// field.
		tJson["version"] = bundleVersion;
        tJson["userID"] = mUserId;
        tJson["log"] = errorMessage;

		ServerRequest req = ServerRequest.Create(LoggerHandler, "Log");
		SendRequest ("log", tJson, req, true);
	}

    /// <summary>
    /// Handles the log reply and reports the outcome only through DebugLogger prompts. No
    /// ServerEvent is dispatched.
    /// </summary>
    virtual public void LoggerHandler(ServerRequest request)
    {
        ServerReturnData tData = request.jsonObj;
        int tLogID = 0;

        // The request is destroyed before any checks, so each branch below returns without holding
        // the request.
        DestroyRequest(request);
		if (tData == null) 
		{
			DebugLogger.GetInstance ().PromptError (99999, 999);
			return;
		}
		if (tData.error != null && tData.error.code != 0) 
		{
			DebugLogger.GetInstance ().PromptError (99999, 999);
			return;
		} 

        // tLogID stays 0 when the reply has no result.
        if (tData.result != null)
        { 
            tLogID = tData.result.logID;
        }

        #region test
        if (DebugLogger.GetInstance() != null)
        {
            // A log ID of 0 is shown with ERROR_LOG_FAILED. A non-zero ID is shown with the same
            // code the failure branches above use.
            DebugLogger.GetInstance ().PromptError(tLogID, tLogID==0?GameStringCode.ERROR_LOG_FAILED:999);
        }
        #endregion
    }

    /// <summary>
    /// Starts push registration. The handler is attached before RetrieveDevicePushId so a result
    /// raised during that call is not missed.
    /// </summary>
    public virtual void CreateNotification()
    {
        SA_Singleton<UM_NotificationController>.instance.OnPushIdLoaded += OnPushIdLoaded;
        SA_Singleton<UM_NotificationController>.instance.RetrieveDevicePushId();
    }

    /// <summary>
    /// One-shot callback: it registers the device ID only when retrieval succeeded and then
    /// unsubscribes itself, so a later push-ID result does not register again unless
    /// CreateNotification is called again.
    /// </summary>
    private void OnPushIdLoaded(UM_PushRegistrationResult res) 
    {
        if (res.IsSucceeded) 
        {
            RegisterNotification(res.deviceId);
        } 
        else 
        {

        }
        SA_Singleton<UM_NotificationController>.instance.OnPushIdLoaded -= OnPushIdLoaded;
    }

    /// <summary>
    /// Posts the push identifier to the "log" path with action "register". The platform type is
    /// fixed to "Android" whatever device runs the code.
    /// </summary>
    public virtual void RegisterNotification(string identifier)
    {
        List<object> tbodies = new List<object>();
        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "register";
        tJson["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName + ")";
        tJson["version"] = mVersion;
        tJson["userID"] = mUserId;
        tJson["type"] = "Android";
        tJson["identifier"] = identifier;

        ServerRequest req = ServerRequest.Create(RegisterNotificationHandler, "request");
        SendRequest("log", tJson, req);
    }

    /// <summary>
    /// The registration reply is not inspected. Success and failure both just destroy the request,
    /// and no event is raised.
    /// </summary>
    virtual public void RegisterNotificationHandler(ServerRequest request)
    {
        DestroyRequest(request);
    }

	/// <summary>
	/// Opens one gift by ID. The reply is handled by GetGiftHandler, the same handler GetAllGift
	/// uses.
	/// </summary>
	virtual public void GetGift(int giftID)
	{
		UIController.getInstance().showLoading();

        List<object> tbodies = new List<object>();
		Dictionary<string, object> tJson = new Dictionary<string, object>();
		tJson["action"] = "open";
		tJson["giftID"] = giftID;
		
		ServerRequest req = ServerRequest.Create(GetGiftHandler);
		SendRequest("gift", tJson, req);
	}
    
    /// <summary>
    /// Opens every gift with action "openAll". It shares GetGiftHandler, so GET_GIFT listeners
    /// cannot tell from the event whether one gift or all were opened.
    /// </summary>
    virtual public void GetAllGift()
    {
        UIController.getInstance().showLoading();

        List<object> tbodies = new List<object>();
        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "openAll";

        ServerRequest req = ServerRequest.Create(GetGiftHandler);
        SendRequest("gift", tJson, req);
    }

    /// <summary>
    /// Loads the localized text table once an asset download reports success. It prefers the "text"
    /// asset with this device's suffix and falls back to plain "text".
    /// </summary>
    public void SetupText(bool success)
    {
        if (success)
        {
            String jsContent = AssetBundleController.GetInstance().GetJSText("text" + GetSuffix());
            // With a suffix such as "_en", "text_en" is tried first. If it comes back empty, the
            // unsuffixed "text" is used instead.
            if (jsContent == String.Empty)
            {
                jsContent = AssetBundleController.GetInstance().GetJSText("text");
            }
            // When both lookups are empty nothing is parsed and StringDefine keeps its current
            // strings. A false success flag does the same.
            if (jsContent != String.Empty)
            {
                // actual text download is done. ready to parse.
                StringDefine.Parse((Dictionary<string, object>)Json.Deserialize(jsContent));
            }
        }
    }

    /// <summary>
    /// Turns a gift reply into a GET_GIFT event. On success the result is wrapped in
    /// MatchResultReturnServerData and passed under the "result" key.
    /// </summary>
    virtual protected void GetGiftHandler(ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
			ServerEvent tServerErrorEvent = new ServerEvent (ServerEvent.GET_GIFT, ServerEvent.ServerResultCode.ERROR, null);
			tServerErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance ().dispatchEvent (tServerErrorEvent);
			return;
		}
		// Unlike most handlers here, this branch keeps the mapped message instead of copying the
		// server's text, and it attaches the request to the event.
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tServerErrorEvent = new ServerEvent (ServerEvent.GET_GIFT, ServerEvent.ServerResultCode.ERROR, null);
			tServerErrorEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
            tServerErrorEvent.request = request;
			EventManager.GetInstance().dispatchEvent (tServerErrorEvent);
			return;
		}

		if (tData.result != null)
		{
            MatchResultReturnServerData getItemData = new MatchResultReturnServerData(tData.result);
			ServerEvent tChangeBaseEvent = new ServerEvent (ServerEvent.GET_GIFT, ServerEvent.ServerResultCode.SUCCESS, null);
			DestroyRequest (request);
            tChangeBaseEvent.arguments["result"] = getItemData;
			EventManager.GetInstance().dispatchEvent (tChangeBaseEvent);
		}
		else
		{
			ServerEvent tServerErrorEvent = new ServerEvent (ServerEvent.GET_GIFT, ServerEvent.ServerResultCode.ERROR, null);
			tServerErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tServerErrorEvent);
			return;
		}
	}
	#endregion

	/// <summary>
	/// Starts exploring the given chapter with action "start". The outcome arrives as an
	/// EXPLORER_START event.
	/// </summary>
	virtual public void StartExplorer(int chapterID)
	{
        UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "start";
		tJson["chapterID"] = chapterID;

		ServerRequest req = ServerRequest.Create(StartExplorerHandler);
		SendRequest ("explorer", tJson, req);
	}

	virtual protected void StartExplorerHandler (ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
			ServerEvent tExplorerStartErrorEvent = new ServerEvent (ServerEvent.EXPLORER_START, ServerEvent.ServerResultCode.ERROR, null);
			tExplorerStartErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tExplorerStartErrorEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tExplorerStartErrorEvent = new ServerEvent (ServerEvent.EXPLORER_START, ServerEvent.ServerResultCode.ERROR, null);
			tExplorerStartErrorEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tExplorerStartErrorEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tExplorerStartErrorEvent);
			return;
		}
		
		if (tData.result != null)
		{
		    // Explore notifications are reset before listeners hear of the start, so they see the
		    // updated notification state.
		    ResetExploreNotification();
			ServerEvent tExplorerStartEvent = new ServerEvent (ServerEvent.EXPLORER_START, ServerEvent.ServerResultCode.SUCCESS, null);
			DestroyRequest (request);
			EventManager.GetInstance().dispatchEvent (tExplorerStartEvent);
		}
		else
		{
			ServerEvent tExplorerStartErrorEvent = new ServerEvent (ServerEvent.EXPLORER_START, ServerEvent.ServerResultCode.ERROR, null);
			tExplorerStartErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tExplorerStartErrorEvent);
			return;
		}
	}

    /// <summary>
    /// Changes the account base with action "base" on the "acc" path. The reply goes through
    /// ChangeNameHandler, which raises CHANGE_BASE events.
    /// </summary>
    virtual public void ChangeBase(int baseId)
    {
        UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "base";
        tJson["baseID"] = baseId;

        ServerRequest req = ServerRequest.Create(ChangeNameHandler);
        SendRequest("acc", tJson, req);
    }

	/// <summary>
	/// Despite its name, this handler serves ChangeBase and only ever dispatches CHANGE_BASE. The
	/// success event carries no arguments.
	/// </summary>
	virtual protected void ChangeNameHandler (ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;

		if (tData == null)
		{
			ServerEvent tChangeBaseEvent = new ServerEvent (ServerEvent.CHANGE_BASE, ServerEvent.ServerResultCode.ERROR, null);
			tChangeBaseEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tChangeBaseEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tChangeBaseEvent = new ServerEvent (ServerEvent.CHANGE_BASE, ServerEvent.ServerResultCode.ERROR, null);
			tChangeBaseEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tChangeBaseEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tChangeBaseEvent);
			return;
		}
		
		if (tData.result != null)
		{
			ServerEvent tChangeBaseEvent = new ServerEvent (ServerEvent.CHANGE_BASE, ServerEvent.ServerResultCode.SUCCESS, null);
			DestroyRequest (request);
			EventManager.GetInstance().dispatchEvent (tChangeBaseEvent);
		}
		else
		{
			ServerEvent tChangeBaseEvent = new ServerEvent (ServerEvent.CHANGE_BASE, ServerEvent.ServerResultCode.ERROR, null);
			tChangeBaseEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tChangeBaseEvent);
			return;
		}
	}

	/// <summary>
	/// The new name passes through Common.Escape before it is placed in the JSON body.
	/// </summary>
	virtual public void Rename(string name)
	{
		name = Common.Escape(name);

		UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "rename";
		tJson["name"] = name;

		ServerRequest req = ServerRequest.Create(RenameHandler);
		SendRequest("acc", tJson, req);
	}

    /// <summary>
    /// Uses the same "rename" action and RenameHandler as Rename, but sends a titleID instead of a
    /// name, so listeners receive a RENAME event for a title change.
    /// </summary>
    virtual public void ChangeTitle(int titleID)
    {
        name = Common.Escape(name);

        UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "rename";
        tJson["titleID"] = titleID;

        ServerRequest req = ServerRequest.Create(RenameHandler);
        SendRequest("acc", tJson, req);
    }

	/// <summary>
	/// Every error branch here attaches the request to the RENAME event, so a listener can read the
	/// failed request from it.
	/// </summary>
	virtual protected void RenameHandler (ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
			ServerEvent tRenameEvent = new ServerEvent (ServerEvent.RENAME, ServerEvent.ServerResultCode.ERROR, null);
			tRenameEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
            tRenameEvent.request = request;
			EventManager.GetInstance().dispatchEvent (tRenameEvent);
			return;
		}
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tRenameEvent = new ServerEvent (ServerEvent.RENAME, ServerEvent.ServerResultCode.ERROR, null);
			tRenameEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tRenameEvent.error.message = tData.error.message;
            tRenameEvent.request = request;
			EventManager.GetInstance().dispatchEvent (tRenameEvent);
			return;
		}
		
		if (tData.result != null)
		{
			// A successful rename or title change also resets explore notifications before RENAME
			// is dispatched.
			ResetExploreNotification();
			ServerEvent tRenameEvent = new ServerEvent (ServerEvent.RENAME, ServerEvent.ServerResultCode.SUCCESS, null);
			DestroyRequest (request);
			EventManager.GetInstance().dispatchEvent (tRenameEvent);
		}
		else
		{
			ServerEvent tRenameEvent = new ServerEvent (ServerEvent.RENAME, ServerEvent.ServerResultCode.ERROR, null);
			tRenameEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
            tRenameEvent.request = request;
			EventManager.GetInstance().dispatchEvent (tRenameEvent);
			return;
		}
	}

	/// <summary>
	/// Asks the "sync" path for the stage ranking by listing the single item "stageRank". The
	/// outcome arrives as a RANKING_SYNC event with no arguments.
	/// </summary>
	virtual public void SyncRanking()
	{
		UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
		List<string> tSyncItems = new List<string>();
		tSyncItems.Add ("stageRank");

		tJson["items"] = tSyncItems;
		
		ServerRequest req = ServerRequest.Create(SyncRankingHandler);
		SendRequest("sync", tJson, req);
	}

	virtual protected void SyncRankingHandler (ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
			ServerEvent tRankingSyncEvent = new ServerEvent (ServerEvent.RANKING_SYNC, ServerEvent.ServerResultCode.ERROR, null);
			tRankingSyncEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tRankingSyncEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tRankingSyncEvent = new ServerEvent (ServerEvent.RANKING_SYNC, ServerEvent.ServerResultCode.ERROR, null);
			tRankingSyncEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tRankingSyncEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tRankingSyncEvent);
			return;
		}
		
		// A reply with neither an error nor a result is reported as a processing error, so a
		// listener waiting on RANKING_SYNC always gets an answer.
		if (tData.result != null)
		{
			ServerEvent tRankingSyncEvent = new ServerEvent (ServerEvent.RANKING_SYNC, ServerEvent.ServerResultCode.SUCCESS, null);
			DestroyRequest (request);
			EventManager.GetInstance().dispatchEvent (tRankingSyncEvent);
		}
		else
		{
			ServerEvent tRankingSyncEvent = new ServerEvent (ServerEvent.RANKING_SYNC, ServerEvent.ServerResultCode.ERROR, null);
			tRankingSyncEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tRankingSyncEvent);
			return;
		}
	}

	/// <summary>
	/// Requests the "friend" sync item. It shares SyncFriendListHandler and its "SyncFriendList"
	/// time-log label with SyncAllFriendList, which asks for "friendMore" instead.
	/// </summary>
	virtual public void SyncFriendList()
    {
        TimeLog.Add("SyncFriendList");

		UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
		List<string> tSyncItems = new List<string>();
		tSyncItems.Add ("friend");
		
		tJson["items"] = tSyncItems;
		
		ServerRequest req = ServerRequest.Create(SyncFriendListHandler);
		SendRequest("sync", tJson, req);
	}
    
    /// <summary>
    /// Same request as SyncFriendList except for the item name "friendMore". The reply raises the
    /// same FRIEND_LIST_SYNC event.
    /// </summary>
    virtual public void SyncAllFriendList()
    {
        TimeLog.Add("SyncFriendList");

        UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        List<string> tSyncItems = new List<string>();
        tSyncItems.Add("friendMore");

        tJson["items"] = tSyncItems;

        ServerRequest req = ServerRequest.Create(SyncFriendListHandler);
        SendRequest("sync", tJson, req);
    }

	/// <summary>
	/// Sync replies carry their payload in tData.sync rather than tData.result, so success is
	/// decided by that field.
	/// </summary>
	virtual protected void SyncFriendListHandler (ServerRequest request)
	{
        TimeLog.Add("SyncFriendListHandler");
        ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
			ServerEvent tFriendListSyncEvent = new ServerEvent (ServerEvent.FRIEND_LIST_SYNC, ServerEvent.ServerResultCode.ERROR, null);
			tFriendListSyncEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tFriendListSyncEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tFriendListSyncEvent = new ServerEvent (ServerEvent.FRIEND_LIST_SYNC, ServerEvent.ServerResultCode.ERROR, null);
			tFriendListSyncEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tFriendListSyncEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tFriendListSyncEvent);
			return;
		}
		
		// A reply with neither an error nor a sync payload is reported as a processing error.
		if (tData.sync != null)
		{
			ServerEvent tFriendListSyncEvent = new ServerEvent (ServerEvent.FRIEND_LIST_SYNC, ServerEvent.ServerResultCode.SUCCESS, null);
			DestroyRequest (request);
			EventManager.GetInstance().dispatchEvent (tFriendListSyncEvent);
		}
		else
		{
			ServerEvent tFriendListSyncEvent = new ServerEvent (ServerEvent.FRIEND_LIST_SYNC, ServerEvent.ServerResultCode.ERROR, null);
			tFriendListSyncEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tFriendListSyncEvent);
			return;
		}

        TimeLog.Check("SyncFriendListHandler");
    }

	/// <summary>
	/// Ends exploration of one chapter with action "end". EndAllExplorer sends "endAll" with no
	/// chapter ID, and both replies go to EndExplorerHandler.
	/// </summary>
	virtual public void EndExplorer(int chapterID)
	{
		UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "end";
		tJson["chapterID"] = chapterID;

		ServerRequest req = ServerRequest.Create(EndExplorerHandler);
		SendRequest ("explorer", tJson, req);
	}

    virtual public void EndAllExplorer()
    {
        UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "endAll";

        ServerRequest req = ServerRequest.Create(EndExplorerHandler);
        SendRequest("explorer", tJson, req);
    }

	/// <summary>
	/// Both end requests produce an EXPLORER_END event. On success the result is wrapped in
	/// MatchResultReturnServerData under "result".
	/// </summary>
	virtual protected void EndExplorerHandler(ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
			ServerEvent tExplorerStartErrorEvent = new ServerEvent (ServerEvent.EXPLORER_END, ServerEvent.ServerResultCode.ERROR, null);
			tExplorerStartErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tExplorerStartErrorEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tExplorerEndErrorEvent = new ServerEvent (ServerEvent.EXPLORER_END, ServerEvent.ServerResultCode.ERROR, null);
			tExplorerEndErrorEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tExplorerEndErrorEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tExplorerEndErrorEvent);
			return;
		}
		
		if (tData.result != null)
		{
            MatchResultReturnServerData tExplorerEndData = new MatchResultReturnServerData(tData.result); 
			ServerEvent tExplorerEndEvent = new ServerEvent (ServerEvent.EXPLORER_END, ServerEvent.ServerResultCode.SUCCESS, null);
            tExplorerEndEvent.arguments["result"] = tExplorerEndData;
			// Here the request is destroyed before dispatch, while the mystery bag and ticket
			// handlers below dispatch first and destroy afterwards.
			DestroyRequest (request);
			EventManager.GetInstance().dispatchEvent (tExplorerEndEvent);
		}
		else
		{
			ServerEvent tExplorerEndErrorEvent = new ServerEvent (ServerEvent.EXPLORER_END, ServerEvent.ServerResultCode.ERROR, null);
			tExplorerEndErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tExplorerEndErrorEvent);
			return;
		}
	}

    /// <summary>
    /// Requests the explorer extra item for a chapter with action "extra". The body sends the fixed
    /// value 1 for the "get" key.
    /// </summary>
    virtual public void GetExtraItemFromExplorer(int chapterID, bool isGot)
	{
		UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "extra";
		tJson["chapterID"] = chapterID;
		tJson["get"] = 1;
		
		ServerRequest req = ServerRequest.Create(GetExtraItemFromExplorerHandler);
		SendRequest ("explorer", tJson, req);
	}
	
	virtual protected void GetExtraItemFromExplorerHandler(ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
			ServerEvent tGetExtraItemErrorEvent = new ServerEvent (ServerEvent.EXTRA_EXPLORER_ITEM, ServerEvent.ServerResultCode.ERROR, null);
			tGetExtraItemErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tGetExtraItemErrorEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tExplorerStartErrorEvent = new ServerEvent (ServerEvent.EXTRA_EXPLORER_ITEM, ServerEvent.ServerResultCode.ERROR, null);
			tExplorerStartErrorEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tExplorerStartErrorEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tExplorerStartErrorEvent);
			return;
		}
		
		// Success raises EXTRA_EXPLORER_ITEM with no arguments, so listeners must fetch any item
		// changes elsewhere.
		if (tData.result != null)
		{
			ServerEvent tGetExtraItemEvent = new ServerEvent (ServerEvent.EXTRA_EXPLORER_ITEM, ServerEvent.ServerResultCode.SUCCESS, null);
			DestroyRequest (request);
			EventManager.GetInstance().dispatchEvent (tGetExtraItemEvent);
		}
		else
		{
			ServerEvent tGetExtraItemErrorEvent = new ServerEvent (ServerEvent.EXTRA_EXPLORER_ITEM, ServerEvent.ServerResultCode.ERROR, null);
			tGetExtraItemErrorEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tGetExtraItemErrorEvent);
			return;
		}
	}

	/// <summary>
	/// Opens a mystery bag on the "mystery" path. Called with no argument, it sends mysteryBagID 0.
	/// </summary>
	virtual public void OpenMysteryBag(int mysteryBagID = 0)
	{
		UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "open";
		tJson["mysteryBagID"] = mysteryBagID;

		ServerRequest req = ServerRequest.Create(OpenMysteryBagHandler);
		SendRequest("mystery", tJson, req);
	}

	virtual protected void OpenMysteryBagHandler(ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
            ServerEvent tOpenMysteryBagEvent = new ServerEvent(ServerEvent.MYSTERY_BAG, ServerEvent.ServerResultCode.ERROR, null);
			tOpenMysteryBagEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tOpenMysteryBagEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tOpenMysteryBagEvent = new ServerEvent (ServerEvent.MYSTERY_BAG, ServerEvent.ServerResultCode.ERROR, null);
			tOpenMysteryBagEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tOpenMysteryBagEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tOpenMysteryBagEvent);
			return;
		}
		
		// The result is wrapped in MatchResultReturnServerData and sent under "result". The
		// request stays alive until after listeners have run.
		if (tData.result != null)
		{
            MatchResultReturnServerData tExplorerEndData = new MatchResultReturnServerData(tData.result); 
			ServerEvent tOpenMysteryBagEvent = new ServerEvent (ServerEvent.MYSTERY_BAG, ServerEvent.ServerResultCode.SUCCESS, null);
			tOpenMysteryBagEvent.arguments["result"] = tExplorerEndData;
			EventManager.GetInstance().dispatchEvent (tOpenMysteryBagEvent);
			DestroyRequest (request);
		}
		else
		{
			ServerEvent tOpenMysteryBagEvent = new ServerEvent (ServerEvent.MYSTERY_BAG, ServerEvent.ServerResultCode.ERROR, null);
			tOpenMysteryBagEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tOpenMysteryBagEvent);
			return;
		}
	}

	/// <summary>
	/// Uses one times ticket. The item type goes into the JSON as the integer value of
	/// Stage.RewardType.TIMESTICKET on the "item" path.
	/// </summary>
	virtual public void UserTimesTicket()
	{
		UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "use";
		tJson["type"] = (int)Stage.RewardType.TIMESTICKET;
		
		ServerRequest req = ServerRequest.Create(UserTimesTicketHandler);
		SendRequest("item", tJson, req);
	}
	
	virtual protected void UserTimesTicketHandler(ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
            ServerEvent tUseTimesTicketEvent = new ServerEvent(ServerEvent.USE_TIMESTICKET_TICKET, ServerEvent.ServerResultCode.ERROR, null);
			tUseTimesTicketEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tUseTimesTicketEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tUseTimesTicketEvent = new ServerEvent (ServerEvent.USE_TIMESTICKET_TICKET, ServerEvent.ServerResultCode.ERROR, null);
			tUseTimesTicketEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tUseTimesTicketEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tUseTimesTicketEvent);
			return;
		}
		
		// On success the usage is tracked in Analytics before the event goes out, and only after
		// that is the request destroyed.
		if (tData.result != null)
		{
			MatchResultReturnServerData tUseTimesTicketData = new MatchResultReturnServerData(tData.result);
			ServerEvent tUseTimesTicketEvent = new ServerEvent (ServerEvent.USE_TIMESTICKET_TICKET, ServerEvent.ServerResultCode.SUCCESS, null);
			tUseTimesTicketEvent.arguments["result"] = tUseTimesTicketData; 
            Analytics.GetInstance().TrackItemUsed(Stage.RewardType.TIMESTICKET);
			EventManager.GetInstance().dispatchEvent (tUseTimesTicketEvent);
			DestroyRequest (request);
		}
		else
		{
			ServerEvent tUseTimesTicketEvent = new ServerEvent (ServerEvent.USE_TIMESTICKET_TICKET, ServerEvent.ServerResultCode.ERROR, null);
			tUseTimesTicketEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tUseTimesTicketEvent);
			return;
		}
	}

	/// <summary>
	/// Uses an energy ticket through the same "use" action, with Stage.RewardType.ENERGYTICKET as
	/// the integer type.
	/// </summary>
	virtual public void UserEnergyTicket()
	{
		UIController.getInstance().showLoading();

	    Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "use";
		tJson["type"] = (int)Stage.RewardType.ENERGYTICKET;
		
		ServerRequest req = ServerRequest.Create(UserEnergyTicketHandler);
		SendRequest("item", tJson, req);
	}
	
	virtual protected void UserEnergyTicketHandler(ServerRequest request)
	{
		ServerReturnData tData = request.jsonObj;
		
		if (tData == null)
		{
            ServerEvent tUseEnergyTicketEvent = new ServerEvent(ServerEvent.USE_ENERGY_TICKET, ServerEvent.ServerResultCode.ERROR, null);
			tUseEnergyTicketEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
			EventManager.GetInstance().dispatchEvent (tUseEnergyTicketEvent);
			return;
		}
		
		if (tData.error != null && tData.error.code != 0)
		{
			ServerEvent tUseEnergyTicketEvent = new ServerEvent (ServerEvent.USE_ENERGY_TICKET, ServerEvent.ServerResultCode.ERROR, null);
			tUseEnergyTicketEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
			tUseEnergyTicketEvent.error.message = tData.error.message;
			EventManager.GetInstance().dispatchEvent (tUseEnergyTicketEvent);
			return;
		}
		
		// The order matches the times ticket handler: wrap the result, track the item use,
		// dispatch USE_ENERGY_TICKET, then destroy the request.
		if (tData.result != null)
		{
			MatchResultReturnServerData tUseEnergyTicketData = new MatchResultReturnServerData(tData.result);
			ServerEvent tUseEnergyTicketEvent = new ServerEvent (ServerEvent.USE_ENERGY_TICKET, ServerEvent.ServerResultCode.SUCCESS, null);
			tUseEnergyTicketEvent.arguments["result"] = tUseEnergyTicketData; 
            Analytics.GetInstance().TrackItemUsed(Stage.RewardType.ENERGYTICKET);
			EventManager.GetInstance().dispatchEvent (tUseEnergyTicketEvent);
			DestroyRequest (request);
		}
		else
		{
			ServerEvent tUseEnergyTicketEvent = new ServerEvent (ServerEvent.USE_ENERGY_TICKET, ServerEvent.ServerResultCode.ERROR, null);
			tUseEnergyTicketEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
			EventManager.GetInstance().dispatchEvent (tUseEnergyTicketEvent);
			return;
		}
	}

    /// <summary>
    /// Uses a rebirth ticket, with Stage.RewardType.REBIRTH as the integer type on the "item" path.
    /// </summary>
    virtual public void UserRebirthTicket()
    {
        UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "use";
        tJson["type"] = (int)Stage.RewardType.REBIRTH;

        ServerRequest req = ServerRequest.Create(UserRebirthTicketHandler);
        SendRequest("item", tJson, req);
    }

    virtual protected void UserRebirthTicketHandler(ServerRequest request)
    {
        ServerReturnData tData = request.jsonObj;

        if (tData == null)
        {
            ServerEvent tEvent = new ServerEvent(ServerEvent.USE_REBIRTH_TICKET, ServerEvent.ServerResultCode.ERROR, null);
            tEvent.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_SERVER_CONNECTION_FAILED);
            EventManager.GetInstance().dispatchEvent(tEvent);
            return;
        }

        if (tData.error != null && tData.error.code != 0)
        {
            ServerEvent tEvent = new ServerEvent(ServerEvent.USE_REBIRTH_TICKET, ServerEvent.ServerResultCode.ERROR, null);
            tEvent.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(tData.error.code));
            tEvent.error.message = tData.error.message;
            EventManager.GetInstance().dispatchEvent(tEvent);
            return;
        }

        // Success follows the same order as the other ticket handlers, reporting through
        // USE_REBIRTH_TICKET with the wrapped result under "result".
        if (tData.result != null)
        {
            MatchResultReturnServerData resultData = new MatchResultReturnServerData(tData.result);
            ServerEvent tEvent = new ServerEvent(ServerEvent.USE_REBIRTH_TICKET, ServerEvent.ServerResultCode.SUCCESS, null);
            tEvent.arguments["result"] = resultData;
            Analytics.GetInstance().TrackItemUsed(Stage.RewardType.REBIRTH);
            EventManager.GetInstance().dispatchEvent(tEvent);
            DestroyRequest(request);
        }
        else
        {
            ServerEvent eventError = new ServerEvent(ServerEvent.USE_REBIRTH_TICKET, ServerEvent.ServerResultCode.ERROR, null);
            eventError.error = ErrorHandler.ErrorHandling(GameStringCode.ERROR_PROCESSING_ERROR);
            EventManager.GetInstance().dispatchEvent(eventError);
            return;
        }
    }

    /// <summary>
    /// Sends a generic "use" for any reward type the caller passes, cast to int. Whatever the type,
    /// the reply is routed to UseBombTicketHandler.
    /// </summary>
    public virtual void useBattleItem(Stage.RewardType type)
    {
        UIController.getInstance().showLoading();

        Dictionary<string, object> tJson = new Dictionary<string, object>();
        tJson["action"] = "use";
        tJson["type"] = (int)type;

        ServerRequest req = ServerRequest.Create(UseBombTicketHandler);
        SendRequest("item", tJson, req);
    }

    #endregion


}
