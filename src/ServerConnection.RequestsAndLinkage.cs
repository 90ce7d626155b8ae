/*
 * Sends game actions to the server and turns each reply into a ServerEvent that is dispatched
 * through EventManager. The action calls for item use, card-set rewards, redeem and referral codes
 * and exchanges share one pattern: show the loading UI, build a parameter dictionary, bind a
 * ServerRequest to a handler, and pass everything to SendRequest. SendRequest adds shared fields,
 * encrypts the JSON, remembers the request in mRequest and starts it as a coroutine. Each handler
 * then sorts the reply into one of four outcomes. Parse decodes raw reply text into
 * ServerReturnData, and the rest of the file drives the Facebook, Sina and Google sign-in and
 * linkage flows, saved-stage checks and local notification scheduling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;
using System.Text.RegularExpressions;

using MiniJSON;
using System.Security.Cryptography;
using CompressString;
using System.Linq;

public partial class ServerConnection : MonoBehaviour
{
    /// <summary>
    /// Asks the "item" endpoint to use one bomb ticket, identified by the integer value of
    /// Stage.RewardType.BOMB_TICKET. The reply goes to UseBombTicketHandler.
    /// </summary>
    public virtual void UseBombTicket()
    {
        UIController.getInstance().showLoading();

        Dictionary<string, object> param = new Dictionary<string, object> {
                {"action", "use"},
                {"type", (int)Stage.RewardType.BOMB_TICKET},
        };

        ServerRequest request = ServerRequest.Create(UseBombTicketHandler);
        SendRequest("item", param, request);
    }

    /// <summary>
    /// Each handler in this file sorts the reply in the same order: a missing reply object gives
    /// CLIENT_ERROR; an error with a non-zero code gives that code mapped through ErrorHandler; a
    /// present result gives SUCCESS; anything else gives UNKNOWN_ERROR. An error object whose code
    /// is 0 falls through to the result check, so it does not count as a failure here.
    /// </summary>
    protected virtual void UseBombTicketHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;
        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.USE_BOMB_TICKET, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.CLIENT_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.USE_BOMB_TICKET, ServerEvent.ServerResultCode.ERROR);
            // The server's own message replaces the one ErrorHandler produced, so listeners show
            // the server's wording for the mapped code.
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.result != null)
        {
            MatchResultReturnServerData returnResult = new MatchResultReturnServerData(result.result);
            ServerEvent e = new ServerEvent(ServerEvent.USE_BOMB_TICKET, ServerEvent.ServerResultCode.SUCCESS);
            e.arguments["result"] = returnResult;
            // The reward type comes from the reply's type field, not from the parameter that was
            // sent, and is cast back to Stage.RewardType for analytics tracking.
            Stage.RewardType type = (Stage.RewardType)request.jsonObj.type;
            Analytics.GetInstance().TrackItemUsed(type);
            EventManager.GetInstance().dispatchEvent(e);
            // Only the success branch releases the request. The error branches leave it in
            // mRequest, so RetryRequest can still resend the same call.
            this.DestroyRequest(request);
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.USE_BOMB_TICKET, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.UNKNOWN_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
    }


    /// <summary>
    /// Sends a "collect" action to the "collect" endpoint for one card collection ID. The success
    /// event carries no arguments, so listeners learn only that collection succeeded.
    /// </summary>
    public virtual void CollectionCardSetReward(int cardCollectionID)
    {
        UIController.getInstance().showLoading();

        Dictionary<string, object> param = new Dictionary<string, object> {
                {"action", "collect"},
                {"cardCollectionID", cardCollectionID},
        };

        ServerRequest request = ServerRequest.Create(CollectionCardSetRewardHandler);
        SendRequest("collect", param, request);
    }

    protected virtual void CollectionCardSetRewardHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;
        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.COLLECT_CARD_SET_REWARD, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.CLIENT_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.error != null && result.error.code != 0) 
        {
            ServerEvent e = new ServerEvent(ServerEvent.COLLECT_CARD_SET_REWARD, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if(result.result != null)
        {
            // Here the request is destroyed before the event is dispatched. Listeners therefore
            // get no request on the event and cannot retry from it.
            ServerEvent e = new ServerEvent(ServerEvent.COLLECT_CARD_SET_REWARD, ServerEvent.ServerResultCode.SUCCESS);
            this.DestroyRequest(request);
            EventManager.GetInstance().dispatchEvent(e);
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.COLLECT_CARD_SET_REWARD, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.UNKNOWN_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
    }

    /// <summary>
    /// Submits a redeem code to the "redeem" endpoint. Any reward comes back as a result that
    /// RedeemHandler wraps for listeners.
    /// </summary>
    public virtual void Redeem(string redeemCode)
    {
        UIController.getInstance().showLoading();

        Dictionary<string, object> param = new Dictionary<string, object> {
                {"action", "redeem"},
                {"code", redeemCode},
                };

        ServerRequest request = ServerRequest.Create(RedeemHandler);
        SendRequest("redeem", param, request);
    }

    protected virtual void RedeemHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;
        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.REDEEM, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.CLIENT_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.error != null && result.error.code != 0)
        {
            // Unlike the other handlers, this error branch keeps ErrorHandler's message and does
            // not copy the server's. It attaches the request so a listener can release it with
            // DestroyRequest(ServerEvent).
            ServerEvent e = new ServerEvent(ServerEvent.REDEEM, ServerEvent.ServerResultCode.ERROR);
            e.request = request;
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.result != null)
        {
            // Redeem rewards reuse MatchResultReturnServerData, so listeners read them under the
            // "result" argument the same way as match results.
            MatchResultReturnServerData returnResult = new MatchResultReturnServerData(result.result);
            ServerEvent e = new ServerEvent(ServerEvent.REDEEM, ServerEvent.ServerResultCode.SUCCESS);
            this.DestroyRequest(request);
            e.arguments["result"] = returnResult;
            EventManager.GetInstance().dispatchEvent(e);
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.REDEEM, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.UNKNOWN_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
    }

    /// <summary>
    /// Sends the given code as a referral ("refer" action) to the "refer" endpoint. The parameter
    /// name aside, it is the code being referred.
    /// </summary>
    public virtual void Refer(string redeemCode)
    {
        UIController.getInstance().showLoading();

        Dictionary<string, object> param = new Dictionary<string, object> {
                {"action", "refer"},
                {"code", redeemCode},
                };

        ServerRequest request = ServerRequest.Create(ReferHandler);
        SendRequest("refer", param, request);
    }

    protected virtual void ReferHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;
        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.REFER, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.CLIENT_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.REFER, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            // The request is attached alongside the server message, so the listener that shows the
            // error can also release or keep the request.
            e.request = request;
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.result != null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.REFER, ServerEvent.ServerResultCode.SUCCESS);
            this.DestroyRequest(request);
            EventManager.GetInstance().dispatchEvent(e);
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.REFER, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.UNKNOWN_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
    }

    /// <summary>
    /// Trades the listed bag items and equipment for one exchange entry, repeated count times (sent
    /// as "times"). Each ID becomes its own single-key map, bag IDs first and then equipment. For
    /// example, bagIds [5,7] and equipIds [9] give [{"bagID":5},{"bagID":7},{"equipBagID":9}].
    /// </summary>
    public virtual void Exchange(int exchangeID, List<int> bagIds, List<int> equipIds,int count = 1)
    {
        List<Dictionary<string, int>> ids = new List<Dictionary<string, int>>();
        foreach(int id in bagIds)
        {
            ids.Add( new Dictionary<string, int>{ {"bagID", id} } );
        }
        foreach (int id in equipIds)
        {
            ids.Add(new Dictionary<string, int> { { "equipBagID", id } } );
        }

        UIController.getInstance().showLoading();

        Dictionary<string, object> param = new Dictionary<string, object> {
                {"action", "exchange"},
                {"exchangeID", exchangeID},
                {"list", ids},
                {"times", count},
                };

        // The plain parameters are logged before SendRequest encrypts them, so this is the
        // readable form of the call.
        JsonViewer.Log.Record("Exchange Call", MiniJSON.Json.Serialize(param));

        ServerRequest request = ServerRequest.Create(ExchangeHandler);
        SendRequest("exchange", param, request);
    }

    protected virtual void ExchangeHandler(ServerRequest request)
    {
        ServerReturnData result = request.jsonObj;
        if (result == null)
        {
            ServerEvent e = new ServerEvent(ServerEvent.EXCHANGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.CLIENT_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.error != null && result.error.code != 0)
        {
            ServerEvent e = new ServerEvent(ServerEvent.EXCHANGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(result.error.code));
            e.error.message = result.error.message;
            // Attaching the request lets the error listener call DestroyRequest(ServerEvent) or
            // leave it for RetryRequest.
            e.request = request;
            EventManager.GetInstance().dispatchEvent(e);
        }
        else if (result.result != null)
        {
            // The exchange outcome is wrapped the same way as match and redeem results and is
            // passed on under "result".
            MatchResultReturnServerData returnResult = new MatchResultReturnServerData(result.result);
            ServerEvent e = new ServerEvent(ServerEvent.EXCHANGE, ServerEvent.ServerResultCode.SUCCESS);
            this.DestroyRequest(request);
            e.arguments["result"] = returnResult;
            EventManager.GetInstance().dispatchEvent(e);
        }
        else
        {
            ServerEvent e = new ServerEvent(ServerEvent.EXCHANGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.UNKNOWN_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
    }

    /// <summary>
    /// Builds a SkillServerData from the local DB's skill record at the given level, which defaults
    /// to 1. No server round trip is made.
    /// </summary>
    public virtual SkillServerData GetSkillById(int skillId, int level = 1)
    {
        SkillServerData skill = new SkillServerData( GetSkillSyncDataById(skillId, level) );
        return skill;
    }

    /// <summary>
    /// Reads the skill at the given level straight from the local DB singleton.
    /// </summary>
    public virtual SkillSyncData GetSkillSyncDataById(int skillId, int level = 1)
    {
        return DB.GetInstance().getSkillWithLevel(skillId, level);
    }

    //-----------------

    public bool CheckIfConnected()
    {
        // An unregistered player is sent to the register screen. A registered but logged-out
        // player triggers MemberLogin. Both cases set the status to waiting and return false, so
        // the caller should not send yet.
        if (!isRegister())
        {
            UIController.getInstance().GotoScene(ScreenId.REGISTER_SCREEN);
            mServerStatus = ServerStatus.WAITING_FOR_SERVER;
            return false;
        }
        else if (!isLogin())
        {
            MemberLogin();
            mServerStatus = ServerStatus.WAITING_FOR_SERVER;
            return false;
        }
        else
            return true;
    }

    /// <summary>
    /// Every server call passes through here. When login has not passed and ignoreToken is false,
    /// the call is handed to RequestAfterToken instead of being sent now. ext is appended to the
    /// current server URL, and checkServerStatus is passed on to the request's coroutine.
    /// </summary>
    public void SendRequest(string ext, Dictionary<string, object> param, ServerRequest request, bool ignoreToken = false, bool checkServerStatus = false)
    {
        // A stored last-login date, when present, is added to every call, including calls deferred
        // until a token arrives.
        string userdate = PlayerPrefs.GetString("LastLoginDate", string.Empty);
        if (userdate != string.Empty)
        {
            if (param == null)
                param = new Dictionary<string, object>();
            param["lastLoginDate"] = userdate;
        }
        if (!ignoreToken && !PassedLogin())
        {
            RequestAfterToken(ext, param, request);
        }
        else
        {
            if (this.isCheating)
            {
                param["cheat"] = true;
            }

            // The "synced" flag is read and then reset to 0 at once. Each value set elsewhere
            // therefore travels with exactly one request.
            param["synced"] = PlayerPrefs.GetInt("synced", 0);
            PlayerPrefs.SetInt("synced", 0);
            PlayerPrefs.Save();

            param["platform"] = "google";
            param["clientVersion"] = mClientVersion;

            // The whole parameter set, with platform and client version included, is serialized to
            // JSON and encrypted with GetKey(). It is sent as the single form field "param".
            string paramStr = Crypto.Encrypt(Json.Serialize(param), GetKey());

            WWWForm wwwForm = new WWWForm();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Header_key"] = "Header_val";

            // An mToken that is not empty takes precedence over mAuth for the authorization
            // header. If both are empty, no authorization header is sent.
            if (mToken != string.Empty)
                headers["authorization"] = mToken;
            else if (mAuth != string.Empty)
                headers["authorization"] = mAuth;
            wwwForm.AddField("param", paramStr);

            // Only one request is tracked at a time. Any request still held from an earlier call
            // is destroyed before the new one takes its place, so mRequest always points at the
            // latest call.
            if (mRequest != null)
            {
                Destroy(mRequest);
            }
            mRequest = request;
            // The request runs as a coroutine on this MonoBehaviour. Its handler runs later, when
            // the reply arrives, not inside SendRequest.
            StartCoroutine(request.SubmitRequest(mCurrentServer + ext, wwwForm, headers, checkServerStatus));
        }
    }

    /// <summary>
    /// Turns raw reply text into ServerReturnData. Empty input gives an error result, and text that
    /// already looks like a JSON object is parsed as is. Anything else is decrypted with GetKey(),
    /// decompressed, logged and parsed.
    /// </summary>
    public ServerReturnData Parse(string resultStr)
    {
        if (resultStr == null || resultStr == string.Empty)
        {
            // The error result is built by parsing a JSON literal, so it has the same shape as a
            // real server error.
            ServerReturnData jData = UnityEngine.JsonUtility.FromJson<ServerReturnData>("{\"error\":{\"message\":\"Server return null.\", \"code\":" + 2003 + "}}");
            return jData;
        }

        // check if the server return the string instead of encrypted bytes
        Match pm = Regex.Match(resultStr, @"^(\{[\w\W]*\})$");
        if (pm.Success)
        {
            ServerReturnData jData = null;
            try {
                jData = JsonUtility.FromJson<ServerReturnData>(resultStr);
            }catch(Exception e) {
            }
            if (jData != null)
            {
                if (jData.error != null)
                {
                    if (!string.IsNullOrEmpty(jData.error.message))
                    {
                        // A plain-JSON reply with an error message but code 0 is given
                        // CLIENT_ERROR. Without it, the handlers' non-zero code check would skip
                        // the error and report UNKNOWN_ERROR.
                        if (jData.error.code == 0)
                            jData.error.code = (int)ErrorCode.CLIENT_ERROR;
                        return jData;
                    }
                }
                return jData;
            }
            else
            {
                jData = UnityEngine.JsonUtility.FromJson<ServerReturnData>("{\"error\":{\"message\":\"Server Message parser error ===> " + resultStr + "\", \"code\":" + (int)ErrorCode.CLIENT_ERROR + "}}");
            }
        }

        // The decoding order matters: decrypt first, then decompress, then parse JSON. This
        // reverses how the reply was produced.
        string orginalResultStr = Crypto.Decrypt(resultStr, GetKey());

        string source = StringCompressor.DecompressString(orginalResultStr);
        JsonViewer.Log.Record("rawData", source);
        ServerReturnData jsonData = null;

        try {
            jsonData = UnityEngine.JsonUtility.FromJson<ServerReturnData>(source);
        }catch( Exception e) {}
        
        if (jsonData != null)
            return jsonData;

        // Json.Serialize quotes and escapes the failing text, so the error literal stays valid
        // JSON even when the source contains quotes.
        jsonData = UnityEngine.JsonUtility.FromJson<ServerReturnData>("{\"error\":{\"message\":" + Json.Serialize("Parsing error. ===> " + source + " ") + ", \"code\":" + 2003 + "}}");
        return jsonData;
    }

    #region ==============

    /// <summary>
    /// Returns the base URL that SendRequest puts in front of each endpoint name.
    /// </summary>
    public string GetURL()
    {
        return mCurrentServer;
    }

    /// <summary>
    /// Changes the base URL for later calls. A request already started keeps the URL it began with.
    /// </summary>
    public void SetURL(string url)
    {
        mCurrentServer = url;
    }

    #endregion

    #region FB
    /// <summary>
    /// Runs after the Facebook SDK login dialog. It calls LoginByFB with the current access token
    /// only when result.Error is not the empty string and a current token exists. Otherwise it
    /// hides the loading UI and dispatches a LOGIN error with CANCEL_LOGIN.
    /// </summary>
    public void FBLoginCallback(Facebook.Unity.IResult result)
    {
        if (result.Error != string.Empty && Facebook.Unity.AccessToken.CurrentAccessToken != null)
        {
            LoginByFB(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
        }
        else
        {
            UIController.getInstance().hideLoading();
            ServerEvent e = new ServerEvent(ServerEvent.LOGIN, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ServerErrorCode.CANCEL_LOGIN);
            EventManager.GetInstance().dispatchEvent(e);
        }
    }

    /// <summary>
    /// Same test as FBLoginCallback, but the token goes to FBAccountLinkage and the failure event
    /// is FB_LINKAGE.
    /// </summary>
    public void FBLinkageCallback(Facebook.Unity.IResult result)
    {
        if (result.Error != string.Empty && Facebook.Unity.AccessToken.CurrentAccessToken != null)
        {
            FBAccountLinkage(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
        }
        else
        {
            UIController.getInstance().hideLoading();
            ServerEvent e = new ServerEvent(ServerEvent.FB_LINKAGE, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ServerErrorCode.CANCEL_LOGIN);
            EventManager.GetInstance().dispatchEvent(e);
        }
    }
    #endregion

    #region SINA

    /// <summary>
    /// Checks the web view's current URL for the Sina sign-in flow. Nothing happens while the page
    /// is still the authorize page or when the URL contains "error". A URL with "code=" has its
    /// query parameters split to find the authorization code.
    /// </summary>
    public void SinaLoginCallback(oAuthConnection auth)
    {
            string panString = string.Empty;
            string url = auth._webView.currentUrl;

            if (url.Contains("https://api.weibo.com/oauth2/authorize"))
            {
                return;
            }
            else if (url.Contains("error"))
            {
                return;
            }
            else if (url.Contains("code="))
            {
                // If the URL has no "?", IndexOf returns -1 and index becomes 0, so the whole URL
                // is split. For example, a query "code=abc&state=x" yields "abc".
                int index = url.IndexOf("?") + 1;
                int length = url.Length - index;
                string subStr = url.Substring(index, length);
                string[] splitParams = subStr.Split('&');
                foreach (string splitParam in splitParams)
                {
                    // Only the part between the first and second "=" is kept. A value that itself
                    // contains "=" is cut off at that point.
                    string[] parm = splitParam.Split('=');
                    if (parm.Length > 1 && parm[0] == "code")
                    {
                        panString = parm[1];
                        // A coroutine is started for each "code" parameter found. It exchanges the
                        // code for an access token and then calls LoginBySina.
                        StartCoroutine(wwwReturn(panString, LoginBySina));
                    }
                }
                if (panString != string.Empty)
                {
                    // The web view component is destroyed only after a code was found, so pages
                    // without one keep the flow open.
                    UnityEngine.Object.Destroy(auth);
                }
            }
    }
    /// <summary>
    /// Exchanges an authorization code for an access token by posting the code and grant fields.
    /// The same values are also sent in the query string. When the reply's JSON has "access_token",
    /// that token is passed to the callback; without it, the callback is never called.
    /// </summary>
    public System.Collections.IEnumerator wwwReturn(string theToken,SinaCallbackDelegate callback)
    {
        // Create a map of the input arguments.
        WWWForm theForm = new WWWForm();
        theForm.AddField("code", theToken);
        theForm.AddField("client_id", "YOUR_WEIBO_APP_KEY");
        theForm.AddField("client_secret", "YOUR_WEIBO_APP_SECRET");
        theForm.AddField("grant_type", "authorization_code");
        theForm.AddField("redirect_uri", "https://api.weibo.com/oauth2/default.html");
        // POST the request and wait for the call to return.

        var www = new WWW("https://api.weibo.com/oauth2/access_token?client_id=YOUR_WEIBO_APP_KEY&client_secret=YOUR_WEIBO_APP_SECRET&grant_type=authorization_code&redirect_uri=https://api.weibo.com/oauth2/default.html&code="+theToken, theForm);
        yield return www;

        if (www.isDone)
        {
            var jsToken = (Dictionary<string, object>)Json.Deserialize(www.text);
            
            if (jsToken.ContainsKey("access_token") )
            {
                var newToken = (string)jsToken["access_token"];
               
                callback.Invoke(newToken);
            }
        }
    }
    /// <summary>
    /// Same URL handling as SinaLoginCallback, but the token ends up in SinaAccountLinkage, which
    /// links the account instead of logging in.
    /// </summary>
    public void SinaLinkageCallback(oAuthConnection auth)
    {
            string panString = string.Empty;
            string url = auth._webView.currentUrl;

            if (url.Contains("https://api.weibo.com/oauth2/authorize"))
            {
                return;
            }
            else if (url.Contains("error"))
            {
                return;
            }
            else if (url.Contains("code="))
            {
                int index = url.IndexOf("?") + 1;
                int length = url.Length - index;
                string subStr = url.Substring(index, length);
                string[] splitParams = subStr.Split('&');
                foreach (string splitParam in splitParams)
                {
                    string[] parm = splitParam.Split('=');
                    if (parm.Length > 1 && parm[0] == "code")
                    {
                        panString = parm[1];
                        StartCoroutine(wwwReturn(panString, SinaAccountLinkage));
                    }
                }
                if (panString != string.Empty)
                {
                    UnityEngine.Object.Destroy(auth);
                }
            }
    }

    #endregion

    #region GOOGLE / OAUTH

    /// <summary>
    /// Reads the Google access token from the URL fragment after "#" once the URL contains
    /// "oauthcallback". Returns early on the auth page or when the URL contains "error". For
    /// example, "#access_token=tok&amp;token_type=x" gives "tok", and a later access_token pair
    /// would overwrite it.
    /// </summary>
    public void GoogleLinkageCallback(oAuthConnection auth)
    {
        string accessToken = string.Empty;
        string url = auth._webView.currentUrl;

        if (url.Contains("https://accounts.google.com/o/oauth2/auth"))
        {
            return;
        }
        else if (url.Contains("error"))
        {
            return;
        }
        else if (url.Contains("oauthcallback"))
        {
            int index = url.IndexOf("#") + 1;
            int length = url.Length - index;
            string subStr = url.Substring(index, length);
            string[] splitParams = subStr.Split('&');

            foreach (string splitParam in splitParams)
            {
                string[] parm = splitParam.Split('=');
                if (parm.Length > 1 && parm[0] == "access_token")
                {
                    accessToken = parm[1];
                }
            }

			// Linkage and teardown happen only when a token was found. Otherwise the web view
			// stays open for the next URL.
			if (accessToken != string.Empty)
			{
                GoogleAccountLinkage(accessToken);
                UnityEngine.Object.Destroy(auth);
			}
        }
    }

	/// <summary>
	/// Same fragment parsing as GoogleLinkageCallback, but the early return checks for "failed"
	/// rather than "error", and the token goes to LoginByGoogle.
	/// </summary>
	public void GoogleLoginCallback(oAuthConnection auth)
	{
        string accessToken = string.Empty;
        string url = auth._webView.currentUrl;

        if (url.Contains("https://accounts.google.com/o/oauth2/auth"))
        {
            return;
        }
        else if (url.Contains("failed"))
        {
            return;
        }
        else if (url.Contains("oauthcallback"))
        {
            int index = url.IndexOf("#") + 1;
            int length = url.Length - index;
            string subStr = url.Substring(index, length);
            string[] splitParams = subStr.Split('&');

            foreach (string splitParam in splitParams)
            {
                string[] parm = splitParam.Split('=');
                if (parm.Length > 1 && parm[0] == "access_token")
                {
                    accessToken = parm[1];
                }
            }

            if (accessToken != string.Empty)
            {
				LoginByGoogle(accessToken);
                UnityEngine.Object.Destroy(auth);
            }
        }
	}

	/// <summary>
	/// Picks the shortest path to a Facebook token for linkage. An existing login is used directly.
	/// An initialized SDK opens the login dialog. An uninitialized SDK is first initialized, and
	/// its init callback opens the dialog.
	/// </summary>
	public void WebCallFBLinkage()
	{
		UIController.getInstance().showLoading();
		if (Facebook.Unity.FB.IsLoggedIn)
		{
			FBAccountLinkage(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
		}
		else
		{
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogInWithPublishPermissions(null, FBLinkageCallback);
            }
            else
            {
                Facebook.Unity.FB.Init(this.WebCallFBLinkageInitCallback);
            }
		}
	}

    /// <summary>
    /// Runs once FB.Init completes and continues the linkage flow by opening the login dialog.
    /// </summary>
    public void WebCallFBLinkageInitCallback()
    {
        Facebook.Unity.FB.LogInWithPublishPermissions(null, FBLinkageCallback);
    }

    /// <summary>
    /// Runs once FB.Init completes and continues the login flow by opening the login dialog.
    /// </summary>
    public void WebCallFBInitCallback()
    {
        Facebook.Unity.FB.LogInWithPublishPermissions(null, FBLoginCallback);
    }

	/// <summary>
	/// Same three-way choice as WebCallFBLinkage, ending in LoginByFB instead of FBAccountLinkage.
	/// </summary>
	public void WebCallFBLogin()
	{
		UIController.getInstance().showLoading();
		if (Facebook.Unity.FB.IsLoggedIn)
		{
			LoginByFB(Facebook.Unity.AccessToken.CurrentAccessToken.TokenString);
		}
		else
		{
            if (Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.LogInWithPublishPermissions(null, FBLoginCallback);
            }
            else
            {
                Facebook.Unity.FB.Init(this.WebCallFBInitCallback);
            }
		}
	}

    /// <summary>
    /// Opens the Sina login page in the full-screen web view. SinaLinkageCallback then checks the
    /// URLs that page reaches.
    /// </summary>
    public void WebCallSinaLinkage()
    {
       oAuthConnection uiwebView = UIController.getInstance().uIWebviewFullScreen;
        uiwebView.Load(GetSinaLoginURL(), SinaLinkageCallback);
    }
    /// <summary>
    /// Opens the Sina login page in the full-screen web view, handled by SinaLoginCallback.
    /// </summary>
    public void WebCallSinaLogin()
    {
        oAuthConnection uiwebView = UIController.getInstance().uIWebviewFullScreen;
        uiwebView.Load(GetSinaLoginURL(), SinaLoginCallback);
    }

	/// <summary>
	/// Opens the Google login page in the full-screen web view for account linkage.
	/// </summary>
	public void WebCallGoogleLinkage()
	{
		oAuthConnection uiwebView = UIController.getInstance().uIWebviewFullScreen;
        uiwebView.Load(GetGoogleLoginURL(), GoogleLinkageCallback);
	}

	/// <summary>
	/// Opens the Google login page in uIWebview rather than the full-screen view used by the other
	/// flows.
	/// </summary>
	public void WebCallGoogleLogin()
	{
		oAuthConnection uiwebView = UIController.getInstance().uIWebview;
		uiwebView.Load(GetGoogleLoginURL(), GoogleLoginCallback);
	}

	public void LoadSavedStage()
	{
        Dictionary<string, object> result = null;
        if (result == null)
        {
            // Reports START_GAME as a CLIENT_ERROR through the same event path that a server
            // failure would use.
            ServerEvent e = new ServerEvent(ServerEvent.START_GAME, ServerEvent.ServerResultCode.ERROR);
            e.error = ErrorHandler.ErrorHandling((int)ErrorCode.CLIENT_ERROR);
            EventManager.GetInstance().dispatchEvent(e);
        }
        else
        {
            if (result["GD"] == null)
            {
                ServerEvent e = new ServerEvent(ServerEvent.START_GAME, ServerEvent.ServerResultCode.ERROR);
                e.error = ErrorHandler.ErrorHandling((int)ErrorCode.CLIENT_ERROR);
                EventManager.GetInstance().dispatchEvent(e);
            }
            else
            {
                StageDataLoader.GetInstance().Parse((Dictionary<string, object>)result["GD"]);
                StageDataLoader.GetInstance().isLoadData=true;
                GlobalData.GetInstance().currentStage = Parser.JsonParse<int>(result.ContainsKey("currentStage") ? result["currentStage"] : null);
                GlobalData.GetInstance().currentWorld = Parser.JsonParse<int>(result.ContainsKey("currentWorld") ? result["currentWorld"] : null);
                GlobalData.GetInstance().currentChapter = Parser.JsonParse<int>(result.ContainsKey("currentChapter") ? result["currentChapter"] : null);
                GlobalData.GetInstance().currentTeamId = Parser.JsonParse<int>(result.ContainsKey("currentTeamId") ? result["currentTeamId"] : null);
                GlobalData.GetInstance().partnerUserId = Parser.JsonParse<int>(result.ContainsKey("partnerUserId") ? result["partnerUserId"] : null);
                GlobalData.GetInstance().partnerTeamId = Parser.JsonParse<int>(result.ContainsKey("partnerTeamId") ? result["partnerTeamId"] : null);
                
                ServerEvent e = new ServerEvent(ServerEvent.START_GAME, ServerEvent.ServerResultCode.SUCCESS);
                EventManager.GetInstance().dispatchEvent(e);
            }
        }
        
    }

    /// <summary>
    /// Returns the battle data saved by LevelSerializer. The call reads only local storage, not the
    /// server.
    /// </summary>
    public TempSceneControllerData GetSavedStage()
    {
		return LevelSerializer.LoadBattleData();
	}

    /// <summary>
    /// Reports whether LevelSerializer has battle data stored. Check this before calling
    /// GetSavedStage.
    /// </summary>
    public bool HasSavedStage()
    {
        return LevelSerializer.HasBattleData();
    }
    #endregion

    #region ==============

    /// <summary>
    /// Resends the tracked request. The token request, identified by its GameObject name
    /// "RequestToken", is instead destroyed and replaced by a fresh MemberLogin. Does nothing when
    /// no request is tracked.
    /// </summary>
    public void RetryRequest()
    {
        if (mRequest != null)
        {
            if (mRequest.gameObject.name == "RequestToken")
            {
                mRequest.Destroy();
                mRequest = null;
                MemberLogin();
            }
            else
            {
                mRequest.Retry();
            }
        }
    }

    /// <summary>
    /// Releases the request carried on a listener's event. A null event is ignored, while an event
    /// with no request still clears mRequest.
    /// </summary>
    public void DestroyRequest(ServerEvent e)
    {
        if (e != null)
        {
            DestroyRequest(e.request);
        }
    }

    /// <summary>
    /// This clears mRequest even when request is null, so the next SendRequest finds no finished
    /// call to destroy.
    /// </summary>
    public void DestroyRequest(ServerRequest request)
    {
        if (request != null)
            request.Destroy();
        mRequest = null;
    }

    /// <summary>
    /// Asks the local DB whether the free explorer applies. No server call is made.
    /// </summary>
    public bool IsFreeExplorer()
    {
        return DB.GetInstance().isFreeExplorer();
    }

    /// <summary>
    /// Builds a map from cardID to bag entry for the current user's DLC bag, read with true as the
    /// DB flag. When two entries share a cardID, the later one replaces the earlier. A null list
    /// gives an empty map.
    /// </summary>
    public Dictionary<int, BagHeroes> GetAllDLCCharacters()
    {
        List<BagHeroes> savings = DB.GetInstance().getBag(mUserId, true);
        var dicResult = new Dictionary<int, BagHeroes>();
        if (savings != null)
        {
            foreach (var saving in savings)
            {
                dicResult[saving.cardID] = saving;
            }
        }
        return dicResult;
    }

    /// <summary>
    /// Returns the achievements from the local DB that match the given completed state.
    /// </summary>
    public List<AchievementPopupData> GetAchievement(bool completed)
    {
        return DB.GetInstance().getAchievement(completed);
    }

    /// <summary>
    /// Like GetAchievement, but limited to one achievement group.
    /// </summary>
    public List<AchievementPopupData> GetAchievementByGroup(UserDefine.AchievementGroup groupId, bool completed)
    {
        return DB.GetInstance().getAchievementByGroup(groupId, completed);
    }

    /// <summary>
    /// Each reminder's old notification id is cancelled before a new one is scheduled, so a login
    /// pushes all four reminders forward instead of stacking duplicates. Id 0 means "none stored".
    /// The period stages' reminders and the push registration are renewed with them.
    /// </summary>
    public void ResetLoginNotification()
    {
        int loginNotificationid3 = PlayerPrefs.GetInt("LOGIN_3_DAYS", 0);
        int loginNotificationid7 = PlayerPrefs.GetInt("LOGIN_7_DAYS", 0);
        int loginNotificationid14 = PlayerPrefs.GetInt("LOGIN_14_DAYS", 0);
        int loginNotificationid30 = PlayerPrefs.GetInt("LOGIN_30_DAYS", 0);
        if (loginNotificationid3 != 0)
            UM_NotificationController.instance.CancelLocalNotification(loginNotificationid3);
        // Delays are in seconds: 259200 = 3 × 86400, or three days. The later calls use 604800 (7
        // days), 1209600 (14 days) and 2592000 (30 days).
        loginNotificationid3 = UM_NotificationController.instance.ScheduleLocalNotification(StringDefine.NOTICE_3_DAYS_LOGIN_TITLE, StringDefine.NOTICE_3_DAYS_LOGIN_CONTENT, 259200);
        PlayerPrefs.SetInt("LOGIN_3_DAYS", loginNotificationid3);
        if (loginNotificationid7 != 0)
            UM_NotificationController.instance.CancelLocalNotification(loginNotificationid7);
        loginNotificationid7 = UM_NotificationController.instance.ScheduleLocalNotification(StringDefine.NOTICE_7_DAYS_LOGIN_TITLE, StringDefine.NOTICE_7_DAYS_LOGIN_CONTENT, 604800);
        PlayerPrefs.SetInt("LOGIN_7_DAYS", loginNotificationid7);
        if (loginNotificationid14 != 0)
            UM_NotificationController.instance.CancelLocalNotification(loginNotificationid14);
        loginNotificationid14 = UM_NotificationController.instance.ScheduleLocalNotification(StringDefine.NOTICE_14_DAYS_LOGIN_TITLE, StringDefine.NOTICE_14_DAYS_LOGIN_CONTENT, 1209600);
        PlayerPrefs.SetInt("LOGIN_14_DAYS", loginNotificationid14);
        if (loginNotificationid30 != 0)
            UM_NotificationController.instance.CancelLocalNotification(loginNotificationid30);
        loginNotificationid30 = UM_NotificationController.instance.ScheduleLocalNotification(StringDefine.NOTICE_30_DAYS_LOGIN_TITLE, StringDefine.NOTICE_30_DAYS_LOGIN_CONTENT, 2592000);
        PlayerPrefs.SetInt("LOGIN_30_DAYS", loginNotificationid30);
        // Saving the new IDs lets the next call cancel exactly these notifications.
        PlayerPrefs.Save();
        ResetSpecialEventNotification();
        CreateNotification();
    }

    public void ResetExploreNotification()
    {
        //清除所有探照的local notification
        List<ChapterExplorerStaticInfo> explorerData = DB.GetInstance().GetActiveExplorer();
        if (explorerData != null)
        {
            foreach (var info in explorerData)
            {
                var tmpInfo = info;
                string exploreKey = "EXPLORE_" + tmpInfo.chapterId;
                int loginNotificationid = PlayerPrefs.GetInt(exploreKey, 0);
                if (loginNotificationid != 0)
                    UM_NotificationController.instance.CancelLocalNotification(loginNotificationid);

                // A new notification is scheduled only when the explorer's end time is still in
                // the future. For a finished explorer the old ID is cancelled but left in
                // PlayerPrefs.
                if (TimerController.getInstance().getCurrentTime().CompareTo(tmpInfo.endDateTime) < 0)
                {
                    // The delay is the remaining time truncated to whole seconds. For example,
                    // 90.7 seconds left schedules the notification 90 seconds from now.
                    loginNotificationid = UM_NotificationController.instance.ScheduleLocalNotification(StringDefine.NOTICE_EXPLORE_COMPLETED_TITLE, StringDefine.NOTICE_EXPLORE_COMPLETED_CONTENT, (int)(tmpInfo.endDateTime - TimerController.getInstance().getCurrentTime()).TotalSeconds);
                    PlayerPrefs.SetInt(exploreKey, loginNotificationid);
                    PlayerPrefs.Save();
                }
            }
        }
    }
    #endregion
}
