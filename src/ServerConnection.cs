/*
 * Client-side server calls on the shared ServerConnection component: social and email login,
 * account linking, and hero evolution and progression. The request builders show the loading UI
 * and build a Dictionary payload with an "action" key. They wrap a handler in ServerRequest.Create
 * and pass both to SendRequest under an endpoint name: auth, acc or hero. The handlers here read
 * request.jsonObj and finish by dispatching one ServerEvent through EventManager, either ERROR
 * with an ErrorHandler result or SUCCESS. Before reporting success, the login handlers store the
 * session token and expiry, user identity and last stage into fields, PlayerPrefs, GlobalData and
 * StageDataLoader.
 */
using System.Collections.Generic;
using System;
using MiniJSON;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;


public partial class ServerConnection : MonoBehaviour
{
    #region LogIn

    /// <summary>
    /// Handles an auth response by running fixed checks in order: missing body, server error,
    /// token, optional DLC, optional last stage, then user. A failed check dispatches a LOGIN ERROR
    /// event and returns without calling DestroyRequest. Only the full path destroys the request
    /// and dispatches LOGIN SUCCESS. LoginByGoogle also uses this method as its callback, so Google
    /// logins started there follow these exact steps.
    /// </summary>
    protected virtual void LoginByFBHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;

        // A null jsonObj is reported with code 1005, kept apart from the 1002 used further down
        // for a body that lacks a token or user.
        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        // An error code of 0 counts as no error. A nonzero code goes through Parser.JsonParse<int>
        // into ErrorHandler, then the server's own message replaces the message ErrorHandler
        // produced.
        if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        // A non-empty token starts the session. mToken and mExpireDate stay set even if the user
        // check further down fails and an ERROR is dispatched.
        if (result.token != string.Empty)
        {
            ResetLoginNotification();
            mToken = result.token;
            // expire arrives as a string and GetConvertFromString turns it into the stored expiry
            // value.
            mExpireDate = result.expire.GetConvertFromString();
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        // DLC is optional. Only a non-empty pack list is resolved through GetResourcesByPack and
        // kept on GlobalData as loginDLC; null or empty lists leave loginDLC untouched.
        if (result.dlc != null && result.dlc.Count > 0)
        {
            ResourceData dlc = GetResourcesByPack(result.dlc);
            GlobalData.GetInstance().loginDLC = dlc;
        }

        // All three conditions must hold to restore stage state. A missing lastResult, a missing
        // stage, or a userStageID of 0 skips the whole block.
        if (result.lastResult != null && result.lastResult.stage != null && result.lastResult.stage.userStageID != 0)
        {
            // lastResult is a typed object, so JsonUtility.ToJson followed by MiniJSON's
            // Json.Deserialize converts it into the Dictionary form that StageDataLoader.Parse
            // takes. Parse has to run before the GetGameData reads below, which depend on what it
            // loaded.
            StageDataLoader.GetInstance().Parse(Json.Deserialize(JsonUtility.ToJson(result.lastResult)) as Dictionary<string, System.Object>);

            GlobalData.GetInstance().currentChapter = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            // Takes the team from the first hero only, so heroesList needs at least one entry
            // whenever a stage is restored.
            GlobalData.GetInstance().currentTeamId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().heroesList[0].teamID;
            GlobalData.GetInstance().currentStage = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.stageID;
            GlobalData.GetInstance().currentWorld = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.worldID;
            GlobalData.GetInstance().partnerUserId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().friendUserID;
            GlobalData.GetInstance().partnerTeamId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().friendTeamID;
            // readingStoryChapter is seeded with the same chapterID as currentChapter.
            GlobalData.GetInstance().readingStoryChapter = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().stageTitle = (ObscuredString)StageDataLoader.GetInstance().GetGameData().stageInfo.stageName;

            // Persists the parsed stage data after GlobalData has been filled from it.
            StageDataLoader.SaveStageData();
        }

        // A missing user fails the login with 1002, even though the token, DLC and stage state
        // above were already applied.
        if (result.user != null)
        {
            mUserId = result.user.userID;
            mUsername = result.user.name;
            mSecret = result.user.secret;
            
            // Identity and secret go into PlayerPrefs under fixed keys; PlayerPrefs.Save further
            // down flushes them to disk.
            PlayerPrefs.SetInt("UserId", mUserId);
            PlayerPrefs.SetString("UserName", mUsername);
            PlayerPrefs.SetString("Secret", mSecret);

            // In this handler both analytics calls run before PlayerPrefs.Save. The other login
            // handlers save first, and the Google handler reports only TrackFirstLogin.
            Analytics.GetInstance().TrackFirstLogin();
            Analytics.GetInstance().TrackFinishedLogin();
            PlayerPrefs.Save();

        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        ServerEvent evt = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.SUCCESS);
        // DestroyRequest runs before the SUCCESS dispatch, so listeners receive the event after
        // the request has been passed to DestroyRequest.
        DestroyRequest(request);
        EventManager.GetInstance().dispatchEvent(evt);


    }

    //Google
    public virtual void LoginByGoogle(string token)
    {
        // Starts a Google sign-in on the auth endpoint with the given access token and a device
        // label.
        UIController.getInstance().showLoading();
        
        RemoveToken();
        Dictionary<string, System.Object> content = new Dictionary<string, System.Object>();
        content["action"] = "googleLogin";
        content["accessToken"] = token;
        // The device label is the model followed by the device name in parentheses. For example,
        // model "M1" and name "Phone" give "M1 (Phone)".
        content["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName + ")";

        // The callback registered here is LoginByFBHandler, so this request gets the FB handler's
        // checks and its analytics order.
        ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(LoginByFBHandler));
        // Login calls pass true for both trailing SendRequest flags, while the acc and hero calls
        // in this class pass false for both.
        SendRequest("auth", content, request, true, true);
    }

    /// <summary>
    /// Runs the same check sequence as LoginByFBHandler: null body gives 1005, then server error,
    /// empty token, optional DLC, optional stage, missing user. Error paths return without
    /// DestroyRequest.
    /// </summary>
    protected virtual void LoginByGoogleHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;

        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.token != string.Empty)
        {
            ResetLoginNotification();
            mToken = result.token;
            mExpireDate = result.expire.GetConvertFromString();
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }
        
        if (result.dlc != null && result.dlc.Count > 0)
        {
            ResourceData dlc = GetResourcesByPack(result.dlc);
            GlobalData.GetInstance().loginDLC = dlc;
        }

        if (result.lastResult != null && result.lastResult.stage != null && result.lastResult.stage.userStageID != 0)
        {
            StageDataLoader.GetInstance().Parse(Json.Deserialize(JsonUtility.ToJson(result.lastResult)) as Dictionary<string, System.Object>);
            GlobalData.GetInstance().currentChapter = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().currentTeamId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().heroesList[0].teamID;
            GlobalData.GetInstance().currentStage = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.stageID;
            GlobalData.GetInstance().currentWorld = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.worldID;
            GlobalData.GetInstance().partnerUserId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().friendUserID;
            GlobalData.GetInstance().partnerTeamId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().friendTeamID;
            GlobalData.GetInstance().readingStoryChapter = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().stageTitle = (ObscuredString)StageDataLoader.GetInstance().GetGameData().stageInfo.stageName;

            StageDataLoader.SaveStageData();
        }

        if (result.user != null)
        {
            mUserId = result.user.userID;
            mUsername = result.user.name;
            mSecret = result.user.secret;
            PlayerPrefs.SetInt("UserId", mUserId);
            PlayerPrefs.SetString("UserName", mUsername);
            PlayerPrefs.SetString("Secret", mSecret);
            // Here PlayerPrefs.Save runs before analytics, and only TrackFirstLogin is reported on
            // success.
            PlayerPrefs.Save();

            Analytics.GetInstance().TrackFirstLogin();
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        ServerEvent evt = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.SUCCESS);
        DestroyRequest(request);
        EventManager.GetInstance().dispatchEvent(evt);
    }

    //SINA
    public virtual void LoginBySina(string token)
    {
        // Starts a Sina sign-in on the auth endpoint with the same payload shape as LoginByGoogle.
        // Unlike LoginByGoogle, it registers its own LoginBySinaHandler as the callback.
        UIController.getInstance().showLoading();

		RemoveToken();
		Dictionary<string, System.Object> content = new Dictionary<string, System.Object>();
        content["action"] = "sinaLogin";
        content["accessToken"] = token;
        content["device"] = SystemInfo.deviceModel + " (" + SystemInfo.deviceName + ")";

        ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(LoginBySinaHandler));
        SendRequest("auth", content, request, true, true);
    }

    /// <summary>
    /// Follows the shared login sequence: null body 1005, server error, token, DLC, stage, user. On
    /// success it saves PlayerPrefs and then reports both TrackFirstLogin and TrackFinishedLogin.
    /// </summary>
    protected virtual void LoginBySinaHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;

        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.token != string.Empty)
        {
            ResetLoginNotification();
            mToken = result.token;
            mExpireDate = result.expire.GetConvertFromString();
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.dlc != null && result.dlc.Count > 0)
        {
            ResourceData dlc = GetResourcesByPack(result.dlc);
            GlobalData.GetInstance().loginDLC = dlc;
        }

        if (result.lastResult != null && result.lastResult.stage != null && result.lastResult.stage.userStageID != 0)
        {
            StageDataLoader.GetInstance().Parse(Json.Deserialize(JsonUtility.ToJson(result.lastResult)) as Dictionary<string, System.Object>);
            GlobalData.GetInstance().currentChapter = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().currentTeamId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().heroesList[0].teamID;
            GlobalData.GetInstance().currentStage = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.stageID;
            GlobalData.GetInstance().currentWorld = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.worldID;
            GlobalData.GetInstance().partnerUserId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().friendUserID;
            GlobalData.GetInstance().readingStoryChapter = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().partnerTeamId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().friendTeamID;
            GlobalData.GetInstance().stageTitle = (ObscuredString)StageDataLoader.GetInstance().GetGameData().stageInfo.stageName;

            StageDataLoader.SaveStageData();
        }

        if (result.user != null)
        {
            mUserId = result.user.userID;
            mUsername = result.user.name;
            mSecret = result.user.secret;

            PlayerPrefs.SetInt("UserId", mUserId);
            PlayerPrefs.SetString("UserName", mUsername);
            PlayerPrefs.SetString("Secret", mSecret);
            PlayerPrefs.Save();

            Analytics.GetInstance().TrackFirstLogin();
            Analytics.GetInstance().TrackFinishedLogin();
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        ServerEvent evt = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.SUCCESS);
        DestroyRequest(request);
        EventManager.GetInstance().dispatchEvent(evt);
    }

    //EMAIL
    protected virtual void LoginByEmailHandler(ServerRequest request)
    {
        // Handles an email login response with the same steps and error codes as the social login
        // handlers, plus debug logging of server errors and of the returned user's id and name.
        ServerReturnData result = request.jsonObj;

        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.error != null && result.error.code != 0)
        {
            Debug.Log(result.error.code + " " + result.error.message);
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
            // The request is destroyed on a server error only here, and only after the event is
            // dispatched when ErrorHandler marks the error HANDLE_BY_YOURSELF. Other error handles
            // leave the request alive.
            if(e.error.errorHandleCode == ErrorHandler.ErrorHandle.HANDLE_BY_YOURSELF)
            {
                DestroyRequest(request);
            }
            return;
        }

        if (result.token != string.Empty)
        {
            ResetLoginNotification();
            mToken = result.token;
            mExpireDate = result.expire.GetConvertFromString();
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.dlc != null && result.dlc.Count > 0)
        {
            ResourceData dlc = GetResourcesByPack(result.dlc);
            GlobalData.GetInstance().loginDLC = dlc;
        }

        // Same stage-restore rules as the other logins; the GlobalData fields are assigned in a
        // different order, but each still reads from the data Parse just loaded.
        if (result.lastResult != null && result.lastResult.stage != null && result.lastResult.stage.userStageID != 0)
        {
            StageDataLoader.GetInstance().Parse(Json.Deserialize(JsonUtility.ToJson(result.lastResult)) as Dictionary<string, System.Object>);
            GlobalData.GetInstance().currentChapter = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().currentTeamId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().heroesList[0].teamID;
            GlobalData.GetInstance().partnerTeamId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().friendTeamID;
            GlobalData.GetInstance().currentStage = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.stageID;
            GlobalData.GetInstance().currentWorld = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.worldID;
            GlobalData.GetInstance().partnerUserId = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().friendUserID;
            GlobalData.GetInstance().readingStoryChapter = (ObscuredInt)StageDataLoader.GetInstance().GetGameData().stageInfo.chapterID;
            GlobalData.GetInstance().stageTitle = (ObscuredString)StageDataLoader.GetInstance().GetGameData().stageInfo.stageName;

            StageDataLoader.SaveStageData();
        }

        if (result.user != null)
        {
            // Logs the returned user id and name before they are copied into the session fields.
            Debug.Log("result.user " + result.user.userID);
            Debug.Log("result.user " + result.user.name);
            mUserId = result.user.userID;
            mUsername = result.user.name;
            mSecret = result.user.secret;

            PlayerPrefs.SetInt("UserId", mUserId);
            PlayerPrefs.SetString("UserName", mUsername);
            PlayerPrefs.SetString("Secret", mSecret);
            PlayerPrefs.Save();

            Analytics.GetInstance().TrackFirstLogin();
            Analytics.GetInstance().TrackFinishedLogin();
		}
		else
		{
			ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling(1002);
			EventManager.GetInstance().dispatchEvent(e);
			return;
		}

        ServerEvent evt = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.SUCCESS);
        DestroyRequest(request);
        EventManager.GetInstance().dispatchEvent(evt);
    }
    #endregion

    #region AccountLinkage
    /// <summary>
    /// Asks the acc endpoint to link an email and password to the current account with action
    /// "link". The outcome arrives in AccountLinkageHandler as a LINKAGE event. Unlike the logins,
    /// no token is removed first.
    /// </summary>
    public virtual void AccountLinkage(string email, string password)
    {
        UIController.getInstance().showLoading();

        Dictionary<string, System.Object> content = new Dictionary<string, System.Object>();
        content["action"] = "link";
        content["userEmail"] = email;
        content["userPass"] = password;

        ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(AccountLinkageHandler));
        SendRequest("acc", content, request, false, false);
    }

    /// <summary>
    /// Linking succeeds only when result.result.code is exactly 1. Any other body, including a
    /// missing result, falls through to an ERROR with 1002. For example, {result:{code:1}} gives
    /// SUCCESS, while {result:{code:0}} gives ERROR 1002.
    /// </summary>
    protected virtual void AccountLinkageHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;

        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LINKAGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.LINKAGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            // This is the only handler here that attaches the request to its error event, so
            // LINKAGE listeners receive the original ServerRequest along with the error.
            e.request = request;
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.result != null && result.result.code == 1)
        {
            ServerEvent evt = new ServerEvent(ServerEvent.LINKAGE, ServerEvent.ServerResultCode.SUCCESS);
            DestroyRequest(request);
            EventManager.GetInstance().dispatchEvent(evt);
            return;
        }

        ServerEvent e2 = new ServerEvent(ServerEvent.LINKAGE, ServerEvent.ServerResultCode.ERROR);
        e2.error = ErrorHandler.ErrorHandling(1002);
        EventManager.GetInstance().dispatchEvent(e2);
    }

    //FB
    public virtual void FBAccountLinkage(string token)
    {
        // Links a Facebook access token to the current account with action "fbLink".
        // FBAccountLinkageHandler reports the outcome as an FB_LINKAGE event.
        UIController.getInstance().showLoading();

        Dictionary<string, System.Object> content = new Dictionary<string, System.Object>();
        content["action"] = "fbLink";
        content["accessToken"] = token;

        ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(FBAccountLinkageHandler));
        SendRequest("acc", content, request, false, false);
    }

    /// <summary>
    /// Uses the same rules as AccountLinkageHandler but with FB_LINKAGE events. Only code 1 in
    /// result.result succeeds, and the request is not attached to error events.
    /// </summary>
    protected virtual void FBAccountLinkageHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;

        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.FB_LINKAGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.FB_LINKAGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.result != null && result.result.code == 1)
        {
            ServerEvent evt = new ServerEvent(ServerEvent.FB_LINKAGE, ServerEvent.ServerResultCode.SUCCESS);
            DestroyRequest(request);
            EventManager.GetInstance().dispatchEvent(evt);
            return;
        }

        ServerEvent e2 = new ServerEvent(ServerEvent.FB_LINKAGE, ServerEvent.ServerResultCode.ERROR);
        e2.error = ErrorHandler.ErrorHandling(1002);
        EventManager.GetInstance().dispatchEvent(e2);
    }

    //GOOGLE
    public virtual void GoogleAccountLinkage(string token)
    {
        // Links a Google access token with action "googleLink"; the outcome is reported as a
        // GOOGLE_LINKAGE event.
        UIController.getInstance().showLoading();

        Dictionary<string, System.Object> content = new Dictionary<string, System.Object>();
        content["action"] = "googleLink";
        content["accessToken"] = token;

        ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(GoogleAccountLinkageHandler));
        SendRequest("acc", content, request, false, false);
    }

    /// <summary>
    /// Success requires result.result.code == 1; a null body gives 1005, a missing or other result
    /// gives 1002, and only success calls DestroyRequest.
    /// </summary>
    protected virtual void GoogleAccountLinkageHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;

        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.GOOGLE_LINKAGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.GOOGLE_LINKAGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.result != null && result.result.code == 1)
        {
            ServerEvent evt = new ServerEvent(ServerEvent.GOOGLE_LINKAGE, ServerEvent.ServerResultCode.SUCCESS);
            DestroyRequest(request);
            EventManager.GetInstance().dispatchEvent(evt);
            return;
        }

        ServerEvent e2 = new ServerEvent(ServerEvent.GOOGLE_LINKAGE, ServerEvent.ServerResultCode.ERROR);
        e2.error = ErrorHandler.ErrorHandling(1002);
        EventManager.GetInstance().dispatchEvent(e2);
    }

    //SINA
    public virtual void SinaAccountLinkage(string token)
    {
        // Links a Sina access token with action "sinaLink"; the outcome is reported as a
        // SINA_LINKAGE event.
        UIController.getInstance().showLoading();

        Dictionary<string, System.Object> content = new Dictionary<string, System.Object>();
        content["action"] = "sinaLink";
        content["accessToken"] = token;

        ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SinaAccountLinkageHandler));
        SendRequest("acc", content, request, false, false);
    }

    /// <summary>
    /// Follows the same code-1 success rule and 1005/1002 fallbacks as the other linkage handlers,
    /// with SINA_LINKAGE events.
    /// </summary>
    protected virtual void SinaAccountLinkageHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;

        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.SINA_LINKAGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.SINA_LINKAGE, ServerEvent.ServerResultCode.ERROR);
            // Here result.error.code is passed straight to ErrorHandler.ErrorHandling, without the
            // Parser.JsonParse<int> step used by the other handlers.
            e.error = ErrorHandler.ErrorHandling(result.error.code);
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.result != null && result.result.code == 1)
        {
            ServerEvent evt = new ServerEvent(ServerEvent.SINA_LINKAGE, ServerEvent.ServerResultCode.SUCCESS);
            DestroyRequest(request);
            EventManager.GetInstance().dispatchEvent(evt);
            return;
        }

        ServerEvent e2 = new ServerEvent(ServerEvent.SINA_LINKAGE, ServerEvent.ServerResultCode.ERROR);
        e2.error = ErrorHandler.ErrorHandling(1002);
        EventManager.GetInstance().dispatchEvent(e2);
    }

    #endregion

    #region Evolution

    /// <summary>
    /// Reads the experience needed for a level from the local DB, with no server call. A null
    /// record or empty requireExp text returns 0. Otherwise the text is parsed; for example,
    /// requireExp 1500 becomes "1500" and then 1500. int.Parse throws if the text is not an
    /// integer.
    /// </summary>
    public virtual int UserLevelupPreview(int level)
    {
        UserLevelSyncData data = DB.GetInstance().userLevelupPreview(level);
        if (data != null && data.requireExp.ToString() != string.Empty)
        {
            return int.Parse(data.requireExp.ToString());
        }

        return 0;
    }

    /// <summary>
    /// Convenience overload that collects each hero's bagID in list order and forwards them to the
    /// int-list overload.
    /// </summary>
    public virtual void Evolution(int bagID, List<BagHeroes> heroes)
    {
        List<int> bagIds = new List<int>();
        foreach (var hero in heroes)
        {
            bagIds.Add(hero.bagID);
        }

        Evolution(bagID, bagIds);
    }

    /// <summary>
    /// Sends an evolution request on the hero endpoint. bagID becomes the top-level bagID, and each
    /// entry of bagIds becomes one {bagID} object in "list", in the same order.
    /// </summary>
    public virtual void Evolution(int bagID, List<int> bagIds)
    {
        UIController.getInstance().showLoading();
        List<object> content = new List<object>();
        foreach (var hero in bagIds)
        {
            Dictionary<string, System.Object> dict = new Dictionary<string, System.Object>();
            dict["bagID"] = hero;

            content.Add(dict);
        }

        Dictionary<string, System.Object> carddata = new Dictionary<string, System.Object>();
        carddata["action"] = "evolution";
        carddata["bagID"] = bagID;
        // For example, bagID 7 with bagIds [3, 5] sends {action:"evolution", bagID:7,
        // list:[{bagID:3},{bagID:5}]}. An empty bagIds sends an empty list.
        carddata["list"] = content;

        ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(EvolutionHandler));
        SendRequest("hero", carddata, request, false, false);
    }

    /// <summary>
    /// A null body reports 1002 here, not the 1005 used by the login and linkage handlers. Any
    /// non-null result.result counts as success; its code field is not checked.
    /// </summary>
    protected virtual void EvolutionHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;

        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.EVOLUTION, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.EVOLUTION, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }

        if (result.result != null)
        {
            // The parsed EvolutionResultServerData travels on the SUCCESS event under
            // arguments["result"], which is where listeners read it.
            var r = EvolutionResultServerData.Parse(result.result);
            ServerEvent e = new ServerEvent(ServerEvent.EVOLUTION, ServerEvent.ServerResultCode.SUCCESS);
            DestroyRequest(request);
            e.arguments["result"] = r;
            EventManager.GetInstance().dispatchEvent(e);
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.EVOLUTION, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(e);
            return;
        }
    }

    /// <summary>
    /// Convenience overload that maps each hero to its bagID in order and forwards them to the
    /// int-list Progression overload.
    /// </summary>
    public virtual void Progression(int bagID, List<BagHeroes> heroes)
    {
        List<int> bagIds = new List<int>();
        foreach (var hero in heroes)
        {
            bagIds.Add(hero.bagID);
        }

        Progression(bagID, bagIds);
    }

    /// <summary>
    /// Builds the same payload shape as Evolution with action "progression". For example, bagID 2
    /// with bagIds [9] sends list [{bagID:9}].
    /// </summary>
    public virtual void Progression(int bagID, List<int> bagIds)
    {
        UIController.getInstance().showLoading();
        List<object> content = new List<object>();
        foreach (var hero in bagIds)
        {
            Dictionary<string, System.Object> dict = new Dictionary<string, System.Object>();
            dict["bagID"] = hero;

            content.Add(dict);
        }

        Dictionary<string, System.Object> carddata = new Dictionary<string, System.Object>();
        carddata["action"] = "progression";
        carddata["bagID"] = bagID;
        carddata["list"] = content;

        // The response is handled by ProgressionHandler, and the hero endpoint is called with both
        // trailing flags false, as in Evolution.
        ServerRequest request = ServerRequest.Create(new ServerRequest.ServerResponseHandler(ProgressionHandler));
        SendRequest("hero", carddata, request, false, false);
    }

    #endregion
}
