/*
 * Schedules local notifications for the stamina refill and for timed stages, and sends player
 * actions to the server: achievements, ranking rewards, the daily gift, login reward rechecks,
 * mission help, invites, messages, equipment fusion and hero breaking. Each request method shows
 * the loading indicator, builds a parameter dictionary with an "action" entry, wraps its handler
 * in a ServerRequest and calls SendRequest with a module name such as "ach", "rank" or "mission".
 * When the response arrives, the handler reads request.jsonObj and dispatches a ServerEvent
 * through EventManager. A response with a non-zero error code gives an error event with the
 * server's code and message, and a response with a result gives a success event; DestroyRequest is
 * called just before the success event is dispatched. Notification ids are kept in PlayerPrefs so
 * the next reset can cancel the earlier schedule, and the asset methods queue items on
 * AssetBundleController before one StartDownload call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using MiniJSON;

public partial class ServerConnection : MonoBehaviour
{
    /// <summary>
    /// Replaces the stamina-full notification: it cancels the one stored earlier, then schedules a
    /// new one only while stamina is below the maximum. The delay is the time until the next single
    /// point plus one full recovery period for each further missing point.
    /// </summary>
    public void ResetAPNotification()
    {
        // PlayerPrefs key holding the id of the scheduled notification; GetInt returns the default
        // 0 when nothing was stored, and 0 is read as "none scheduled".
        string key = "STAMINA";

        var id = PlayerPrefs.GetInt(key, 0);
        if (id != 0)
        {
            // Cancelling comes before the stamina check, so an outdated notification is removed
            // even when stamina is already full and nothing new is scheduled.
            SA_Singleton<UM_NotificationController>.instance.CancelLocalNotification(id);
        }

        if (GlobalData.GetInstance().playerProfile.currentStamina >= GlobalData.GetInstance().playerProfile.maxStamina)
            return;

        var userSync = DB.GetInstance().getUser();

        // The user's updateDate is the base time: the next point is expected one
        // energyRecoverPeriod after it.
        var lastUpdateDate = Parser.JsonParse<DateTime>(userSync.updateDate);
        var energyRecoverPeriod = ServerConnection.GetInstance().energyRecoverPeriod;
        var nextRecover = lastUpdateDate.AddSeconds(energyRecoverPeriod);

        // Worked example: maxStamina 100, currentStamina 97, period 300 seconds, nextRecover 120
        // seconds from now gives (100 - 97 - 1) * 300 + 120 = 720 seconds. The "- 1" is there
        // because the first missing point is covered by the time left until nextRecover. The total
        // is cast to int, which drops fractional seconds.
        var timeRemain = (int)((GlobalData.GetInstance().playerProfile.maxStamina - GlobalData.GetInstance().playerProfile.currentStamina - 1) * ServerConnection.GetInstance().energyRecoverPeriod + (nextRecover - TimerController.getInstance().getCurrentTime()).TotalSeconds);

        // If nextRecover lies far enough in the past, the total can be zero or negative, and no
        // notification is scheduled.
        if (timeRemain > 0)
        {
            id = SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(StringDefine.NOTICE_AP_FULL_TITLE, StringDefine.NOTICE_AP_FULL_CONTENT, (int)timeRemain);
            // The new id is stored under the same key so the next call to this method can cancel
            // it; Save writes PlayerPrefs out at once.
            PlayerPrefs.SetInt(key, id);
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// For stages of type PERIOD, schedules one notification at the start time and one at the end
    /// time for each chapter. Only the first stage of each chapter, in list order, is used. Earlier
    /// notifications stored under that stage's keys are cancelled first.
    /// </summary>
    public void ResetSpecialEventNotification()
    {
        var list = DB.GetInstance().getStageByType(Stage.StageType.PERIOD);
        // Chapters already handled are skipped. Example: stages 11 and 12 both in chapter 3
        // produce only the keys STAGE_11_START and STAGE_11_END; stage 12 is ignored.
        var chaptersHandled = new List<int>();
        if (list != null)
        {
            foreach (var stage in list)
            {
                var _stage = stage;
                if (chaptersHandled.Contains(_stage.chapterId))
                    continue;
                chaptersHandled.Add(_stage.chapterId);

                string startKey = "STAGE_" + _stage.id + "_START";
                string endKey = "STAGE_" + _stage.id + "_END";

                var id1 = PlayerPrefs.GetInt(startKey, 0);
                if (id1 != 0)
                {
                    SA_Singleton<UM_NotificationController>.instance.CancelLocalNotification(id1);
                }

                // Seconds from the current time to the stage's start and end, truncated to int.
                // Both values are negative once those times have passed.
                var remainingSecond1 = (int)(_stage.startDateTime - TimerController.getInstance().getCurrentTime()).TotalSeconds;
                var remainingSecond2 = (int)(_stage.endDateTime - TimerController.getInstance().getCurrentTime()).TotalSeconds;

                // A stage that has already started gets no start notification, but any old one was
                // still cancelled above; the end notification below follows the same rule.
                if (remainingSecond1 > 0)
                {
                    id1 = SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(StringDefine.NOTICE_SPECIAL_EVENT_START_TITLE, String.Format(StringDefine.NOTICE_SPECIAL_EVENT_START_CONTENT, _stage.translatedName), remainingSecond1);
                    PlayerPrefs.SetInt(startKey, id1);
                }

                var id2 = PlayerPrefs.GetInt(endKey, 0);
                if (id2 != 0)
                {
                    SA_Singleton<UM_NotificationController>.instance.CancelLocalNotification(id2);
                }

                if (remainingSecond2 > 0)
                {
                    // The end notification is scheduled for endDateTime itself, and its text is
                    // not formatted with the stage name, unlike the start text.
                    id2 = SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(StringDefine.NOTICE_SPECIAL_EVENT_LAST_TITLE, StringDefine.NOTICE_SPECIAL_EVENT_LAST_CONTENT, remainingSecond2);
                    PlayerPrefs.SetInt(endKey, id2);
                }
            }

            // One Save after the loop covers every key set inside it. When getStageByType returns
            // null, nothing is cancelled, scheduled or saved.
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Asks the "ach" module to collect one achievement. The response goes to
    /// CollectAchievementHandler, which CollectAchievementAll also uses.
    /// </summary>
    public virtual void CollectAchievement(int achievementId)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "collect";
        parameter["achievementID"] = achievementId;
        var request = ServerRequest.Create(CollectAchievementHandler, "request");
        this.SendRequest("ach", parameter, request);
    }
    /// <summary>
    /// Builds loginDLC from the local DB's list of downloadable content and dispatches DOWNLOAD_ALL
    /// success right away, in the same call. No server request is involved; DownloadAllHandler
    /// handles the server-response path for the same event.
    /// </summary>
    public void DownloadAll()
    {
        var list = DB.GetInstance().getAllDLContent();
        ResourceData data = new ResourceData(list);
        GlobalData.GetInstance().loginDLC = data;
        var evt = new ServerEvent(ServerEvent.DOWNLOAD_ALL, ServerEvent.ServerResultCode.SUCCESS);
        EventManager.GetInstance().dispatchEvent(evt);
    }
    /// <summary>
    /// Turns a server response into a DOWNLOAD_ALL event. Success needs a dlc list with at least
    /// one entry, which GetResourcesByPack converts into the ResourceData kept as GlobalData's
    /// loginDLC.
    /// </summary>
    public void DownloadAllHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.DOWNLOAD_ALL,
                                             ServerEvent.ServerResultCode.ERROR);
            // A missing response body is reported with the fixed code 1002 passed to ErrorHandler.
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            // A non-zero error code takes priority over any dlc data in the same response. The
            // code is converted with Parser.JsonParse<int>, and the server's message replaces the
            // message built by ErrorHandler.
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.DOWNLOAD_ALL, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.dlc != null && returnData.dlc.Count > 0)
            {

                ResourceData resourceData = this.GetResourcesByPack(returnData.dlc);

                // loginDLC is assigned before the event is dispatched, so listeners that read
                // GlobalData see the new resources.
                GlobalData.GetInstance().loginDLC = resourceData;
                DestroyRequest(request);
                var evt = new ServerEvent(ServerEvent.DOWNLOAD_ALL, ServerEvent.ServerResultCode.SUCCESS);
                EventManager.GetInstance().dispatchEvent(evt);
            }
            else
            {
                // A dlc list that is null or empty is reported with the same code 1002 as a
                // missing response.
                var eventError = new ServerEvent(ServerEvent.DOWNLOAD_ALL, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(1002);
                EventManager.GetInstance().dispatchEvent(eventError);
                return;
            }
        }
    }
    /// <summary>
    /// Collects all achievements at once with action "collectAll" and no id. It shares
    /// CollectAchievementHandler, so a COLLECT_ACHIEVEMENT listener gets the same event shape for
    /// single and bulk collection.
    /// </summary>
    public virtual void CollectAchievementAll()
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "collectAll";
        var request = ServerRequest.Create(CollectAchievementHandler, "request");
        this.SendRequest("ach", parameter, request);
    }
    /// <summary>
    /// On success, wraps returnData.result in a MatchResultReturnServerData and passes it to
    /// listeners under the argument key "result". A response with neither an error nor a result is
    /// reported as error 1002.
    /// </summary>
    protected virtual void CollectAchievementHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.COLLECT_ACHIEVEMENT,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.COLLECT_ACHIEVEMENT, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                MatchResultReturnServerData matchResultData = new MatchResultReturnServerData(returnData.result);
                var collectAchievementEvent = new ServerEvent(ServerEvent.COLLECT_ACHIEVEMENT, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                collectAchievementEvent.arguments["result"] = matchResultData;
                EventManager.GetInstance().dispatchEvent(collectAchievementEvent);
            }
            else
            {
                var eventError = new ServerEvent(ServerEvent.COLLECT_ACHIEVEMENT,
                                                 ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(1002);
                EventManager.GetInstance().dispatchEvent(eventError);
                return;
            }
        }
    }
    /// <summary>
    /// Asks the "rank" module to collect one ranking reward by stageRankRewardID. The response goes
    /// to CollectRankingRewardHandler, which CollectAllRankingReward also uses.
    /// </summary>
    public virtual void CollectRankingReward(int stageRankRewardID)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "collect";
        parameter["stageRankRewardID"] = stageRankRewardID;
        var request = ServerRequest.Create(CollectRankingRewardHandler, "request");
        this.SendRequest("rank", parameter, request);
    }
    /// <summary>
    /// Same three-way check as the achievement handler, dispatched as COLLECT_RANKING_REWARD, with
    /// the MatchResultReturnServerData wrapper under "result" on success.
    /// </summary>
    protected virtual void CollectRankingRewardHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.COLLECT_RANKING_REWARD,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.COLLECT_RANKING_REWARD, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                MatchResultReturnServerData matchResultData = new MatchResultReturnServerData(returnData.result);
                var collectRankingRewardEvent = new ServerEvent(ServerEvent.COLLECT_RANKING_REWARD, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                collectRankingRewardEvent.arguments["result"] = matchResultData;
                EventManager.GetInstance().dispatchEvent(collectRankingRewardEvent);
            }
            else
            {
                var eventError = new ServerEvent(ServerEvent.COLLECT_RANKING_REWARD,
                                                 ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(1002);
                EventManager.GetInstance().dispatchEvent(eventError);
                return;
            }
        }
    }
    /// <summary>
    /// Bulk collection for one reward type: the enum is sent as its integer value under "type",
    /// together with action "collectAll".
    /// </summary>
    public virtual void CollectAllRankingReward(Stage.RankRewardType rankRewardType)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "collectAll";
        parameter["type"] = (int)rankRewardType;
        var request = ServerRequest.Create(CollectRankingRewardHandler, "request");
        this.SendRequest("rank", parameter, request);
    }
    /// <summary>
    /// Opens the daily gift through the "dailyGift" module with action "open".
    /// </summary>
    public virtual void CollectDailyGift()
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "open";
        var request = ServerRequest.Create(CollectDailyGiftHandler, "request");
        this.SendRequest("dailyGift", parameter, request);
    }
    /// <summary>
    /// Dispatches DAILY_GIFT_OPEN. On success the result is wrapped in MatchResultReturnServerData
    /// under "result"; a missing result is reported as error 1002.
    /// </summary>
    protected virtual void CollectDailyGiftHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.DAILY_GIFT_OPEN,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.DAILY_GIFT_OPEN, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                MatchResultReturnServerData matchResultData = new MatchResultReturnServerData(returnData.result);
                var collectAchievementEvent = new ServerEvent(ServerEvent.DAILY_GIFT_OPEN, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                collectAchievementEvent.arguments["result"] = matchResultData;
                EventManager.GetInstance().dispatchEvent(collectAchievementEvent);
            }
            else
            {
                var eventError = new ServerEvent(ServerEvent.DAILY_GIFT_OPEN,
                                                 ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(1002);
                EventManager.GetInstance().dispatchEvent(eventError);
                return;
            }
        }
    }
    /// <summary>
    /// Counts the scripts in a story's JSON text from AssetBundleController. An empty string gives
    /// 0 without parsing. Otherwise MiniJSON's Json.Deserialize produces the dictionary that
    /// StoryDialogueDataServerData.Parse reads. If the top-level JSON value is not an object, the
    /// cast throws.
    /// </summary>
    public int GetStoryChapters(string storyName)
    {
        string resultText = AssetBundleController.GetInstance().GetJSText(storyName);
        if (resultText == string.Empty)
            return 0;

        var jsonObj = (Dictionary<string, object>)Json.Deserialize(resultText.ToString());
        var data = StoryDialogueDataServerData.Parse(jsonObj);

        return data.scripts.Count;
    }
    /// <summary>
    /// Queues every story with LoadJSAsset, then starts one download with the flag true; the
    /// callback is handed to StartDownload rather than to each queued item.
    /// </summary>
    public void DownloadStoryChapter(List<string> stories, AssetBundleController.AssetBundleCallback callback)
    {
        foreach (var story in stories)
        {
            AssetBundleController.GetInstance().LoadJSAsset(story, 0, null);
        }

        AssetBundleController.GetInstance().StartDownload(true, callback);
    }
    /// <summary>
    /// Queues each sprite name with ".png" appended and passes the dictionary value as liveData,
    /// then starts the download with the flag false. Returns true when AssetBundleController's
    /// assetStack still holds entries after StartDownload has been called.
    /// </summary>
    public bool DownloadSprites(Dictionary<string, bool> spritesDict, AssetBundleController.AssetBundleCallback callback)
    {
        foreach (var kvp in spritesDict)
        {
            AssetBundleController.GetInstance().LoadAsset(kvp.Key + ".png", 0, null, liveData: kvp.Value);
        }

        AssetBundleController.GetInstance().StartDownload(false, callback);
        return AssetBundleController.GetInstance().assetStack.Count > 0;
    }
    /// <summary>
    /// Queues image assets named "base_" plus each number, so 7 becomes "base_7", then starts the
    /// download. Returns whether assetStack is non-empty afterwards, the same way as
    /// DownloadSprites.
    /// </summary>
    public bool DownloadBase(List<int> bases, AssetBundleController.AssetBundleCallback callback)
    {
        foreach (var i in bases)
        {
            AssetBundleController.GetInstance().LoadImageAsset("base_" + i);
        }

        AssetBundleController.GetInstance().StartDownload(false, callback);
        return AssetBundleController.GetInstance().assetStack.Count > 0;
    }
    /// <summary>
    /// Returns an empty string when mLanguageList has one entry or none. Otherwise it returns a
    /// dash plus the current language setting, so a currentLanguage of "en" gives "-en".
    /// </summary>
    public string GetSuffix()
    {
        if (mLanguageList.Count <= 1)
            return string.Empty;

        return "-" + GlobalData.GetInstance().gameSetting.currentLanguage;
    }
    /// <summary>
    /// Sends action "recheck" with the day number to the "loginReward" module.
    /// </summary>
    public virtual void RecheckLoginReward(int day)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "recheck";
        parameter["day"] = day;
        var request = ServerRequest.Create(RecheckLoginRewardHandler, "request");
        this.SendRequest("loginReward", parameter, request);
    }
    /// <summary>
    /// Success needs only a non-null result and dispatches RECHECK_LOGIN_REWARD with no arguments;
    /// the result content itself is not read here.
    /// </summary>
    protected virtual void RecheckLoginRewardHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.RECHECK_LOGIN_REWARD,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.RECHECK_LOGIN_REWARD, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var evt = new ServerEvent(ServerEvent.RECHECK_LOGIN_REWARD, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                EventManager.GetInstance().dispatchEvent(evt);
            }
            else
            {
                var eventError = new ServerEvent(ServerEvent.RECHECK_LOGIN_REWARD,
                                                 ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(1002);
                EventManager.GetInstance().dispatchEvent(eventError);
                return;
            }
        }
    }
    /// <summary>
    /// The four mission-help methods all send to the "mission" module with a userMissionID and
    /// differ only in action: askHelp, cancelAskHelp, help and cancelHelp.
    /// </summary>
    public virtual void MissionAskHelp(int userMissionID)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "askHelp";
        parameter["userMissionID"] = userMissionID;
        var request = ServerRequest.Create(MissionAskHelpHandler, "request");
        this.SendRequest("mission", parameter, request);
    }
    /// <summary>
    /// After the null check there are only two branches: an error or a result. A response with
    /// neither dispatches no MISSION_ASK_HELP event at all.
    /// </summary>
    protected virtual void MissionAskHelpHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.MISSION_ASK_HELP,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.MISSION_ASK_HELP, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var evt = new ServerEvent(ServerEvent.MISSION_ASK_HELP, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                EventManager.GetInstance().dispatchEvent(evt);
            }
        }
    }
    /// <summary>
    /// Withdraws a help request for the mission through action "cancelAskHelp".
    /// </summary>
    public virtual void MissionCancelAskHelp(int userMissionID)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "cancelAskHelp";
        parameter["userMissionID"] = userMissionID;
        var request = ServerRequest.Create(MissionCancelAskHelpHandler, "request");
        this.SendRequest("mission", parameter, request);
    }
    /// <summary>
    /// Same two-branch handling as MissionAskHelpHandler, dispatched as MISSION_CANCEL_ASK_HELP. A
    /// success event carries no arguments.
    /// </summary>
    protected virtual void MissionCancelAskHelpHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.MISSION_CANCEL_ASK_HELP,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.MISSION_CANCEL_ASK_HELP, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var evt = new ServerEvent(ServerEvent.MISSION_CANCEL_ASK_HELP, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                EventManager.GetInstance().dispatchEvent(evt);
            }
        }
    }
    /// <summary>
    /// Sends action "help" for another player's mission, identified by userMissionID.
    /// </summary>
    public virtual void MissionHelp(int userMissionID)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "help";
        parameter["userMissionID"] = userMissionID;
        var request = ServerRequest.Create(MissionHelpHandler, "request");
        this.SendRequest("mission", parameter, request);
    }
    /// <summary>
    /// Dispatches MISSION_HELP. As with the other mission handlers, a response without an error or
    /// a result produces no event.
    /// </summary>
    protected virtual void MissionHelpHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.MISSION_HELP,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.MISSION_HELP, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var evt = new ServerEvent(ServerEvent.MISSION_HELP, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                EventManager.GetInstance().dispatchEvent(evt);
            }
        }
    }
    /// <summary>
    /// Sends action "cancelHelp" for the given userMissionID.
    /// </summary>
    public virtual void MissionCancelHelp(int userMissionID)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "cancelHelp";
        parameter["userMissionID"] = userMissionID;
        var request = ServerRequest.Create(MissionCancelHelpHandler, "request");
        this.SendRequest("mission", parameter, request);
    }
    /// <summary>
    /// Dispatches MISSION_CANCEL_HELP under the same rules as the other mission handlers.
    /// </summary>
    protected virtual void MissionCancelHelpHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.MISSION_CANCEL_HELP,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.MISSION_CANCEL_HELP, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var evt = new ServerEvent(ServerEvent.MISSION_CANCEL_HELP, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                EventManager.GetInstance().dispatchEvent(evt);
            }
        }
    }
    /// <summary>
    /// Sends the Facebook ids as one list under "list" to the "fbInvite" module with action
    /// "invite".
    /// </summary>
    public virtual void FacebookInvite(List<string> fbIDs)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "invite";
        parameter["list"] = fbIDs;
        var request = ServerRequest.Create(FacebookInviteHandler, "request");
        this.SendRequest("fbInvite", parameter, request);
    }
    /// <summary>
    /// Success is decided by result being non-null, but listeners receive returnData.invited, a
    /// separate field, under the argument key "invited".
    /// </summary>
    protected virtual void FacebookInviteHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.FACEBOOK_INVITE,
                                                 ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1002);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.FACEBOOK_INVITE, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var evt = new ServerEvent(ServerEvent.FACEBOOK_INVITE, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                evt.arguments["invited"] = returnData.invited;
                EventManager.GetInstance().dispatchEvent(evt);
            }
            else
            {
                var eventError = new ServerEvent(ServerEvent.FACEBOOK_INVITE,
                                                 ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(1002);
                EventManager.GetInstance().dispatchEvent(eventError);
                return;
            }
        }
    }
    /// <summary>
    /// Marks a message as read in the local DB only; no server request is sent and no event is
    /// dispatched.
    /// </summary>
    public void ReadMessage(int messageID)
    {
        DB.GetInstance().readMessage(messageID);
    }
    /// <summary>
    /// Sends a text message to another user through the "message" module, with the target's id
    /// under "toUserID".
    /// </summary>
    public virtual void SendMessageToFriend(int userID, string message)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "send";
        parameter["toUserID"] = userID;
        parameter["message"] = message;
        var request = ServerRequest.Create(SendMessageToFriendHandler, "request");
        this.SendRequest("message", parameter, request);
    }
    /// <summary>
    /// A missing response is reported with code 1005 rather than 1002. A server error also attaches
    /// the original request to the event. A response with neither an error nor a result dispatches
    /// nothing.
    /// </summary>
    protected virtual void SendMessageToFriendHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.SEND_MESSAGE,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.SEND_MESSAGE, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                eventError.request = request;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var evt = new ServerEvent(ServerEvent.SEND_MESSAGE, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                EventManager.GetInstance().dispatchEvent(evt);
            }
        }
    }
    /// <summary>
    /// Asks the "message" module to remove one message by id with action "remove".
    /// </summary>
    public virtual void RemoveMessage(int messageID)
    {
        UIController.getInstance().showLoading();
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "remove";
        parameter["messageID"] = messageID;
        var request = ServerRequest.Create(RemoveMessageHandler, "request");
        this.SendRequest("message", parameter, request);
    }
    /// <summary>
    /// Handled like SendMessageToFriendHandler: 1005 for a missing response, the request attached
    /// to server errors, and no event when there is neither an error nor a result.
    /// </summary>
    protected virtual void RemoveMessageHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.REMOVE_MESSAGE,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.REMOVE_MESSAGE, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                eventError.request = request;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var evt = new ServerEvent(ServerEvent.REMOVE_MESSAGE, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                EventManager.GetInstance().dispatchEvent(evt);
            }
        }
    }
    /// <summary>
    /// The target item is sent as the top-level equipBagID, and each material id is wrapped in its
    /// own dictionary. Example: materials [5, 9] become [{"equipBagID": 5}, {"equipBagID": 9}]
    /// under "list".
    /// </summary>
    public virtual void EquipmentFuse(int equipmentFuseID, int equipBagID, List<int> equipBagIDs)
    {
        UIController.getInstance().showLoading();

        var list = new List<object>();
        foreach (var id in equipBagIDs)
        {
            var entry = new Dictionary<string, object>();
            entry["equipBagID"] = id;

            list.Add(entry);
        }
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "fuse";
        parameter["equipmentFuseID"] = equipmentFuseID;
        parameter["equipBagID"] = equipBagID;
        parameter["list"] = list;
        var request = ServerRequest.Create(EquipmentFuseHandler, "request");
        this.SendRequest("equip", parameter, request);
    }
    /// <summary>
    /// A missing response gives error 1005, but a response without a result gives 1002. On success,
    /// ProgressionResultServerData.Parse reads the result, and listeners receive it under "result"
    /// with FUSE_EQUIPMENT.
    /// </summary>
    protected virtual void EquipmentFuseHandler(ServerRequest request)
    {
        ServerReturnData returnData = request.jsonObj;
        if (returnData == null)
        {
            var eventError = new ServerEvent(ServerEvent.FUSE_EQUIPMENT,
                                             ServerEvent.ServerResultCode.ERROR);
            eventError.error = ErrorHandler.ErrorHandling(1005);
            EventManager.GetInstance().dispatchEvent(eventError);
        }
        else
        {
            if (returnData.error != null && returnData.error.code != 0)
            {
                ServerEvent eventError = new ServerEvent(ServerEvent.FUSE_EQUIPMENT, ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(Parser.JsonParse<int>(returnData.error.code));
                eventError.error.message = returnData.error.message;
                EventManager.GetInstance().dispatchEvent(eventError);
            }
            else if (returnData.result != null)
            {
                var fuseData = ProgressionResultServerData.Parse(returnData.result);
                var evt = new ServerEvent(ServerEvent.FUSE_EQUIPMENT, ServerEvent.ServerResultCode.SUCCESS);
                DestroyRequest(request);
                evt.arguments["result"] = fuseData;
                EventManager.GetInstance().dispatchEvent(evt);
            }
            else
            {
                var eventError = new ServerEvent(ServerEvent.FUSE_EQUIPMENT,
                                                 ServerEvent.ServerResultCode.ERROR);
                eventError.error = ErrorHandler.ErrorHandling(1002);
                EventManager.GetInstance().dispatchEvent(eventError);
                return;
            }
        }
    }
    /// <summary>
    /// Same request shape as EquipmentFuse for the "hero" module with action "break": the main
    /// bagID goes at the top level, and each material becomes a dictionary holding "bagID". The
    /// response goes to HeroBreakHandler.
    /// </summary>
    public virtual void HeroBreak(int bagID, List<int> bagIDs)
    {
        UIController.getInstance().showLoading();

        var list = new List<object>();
        foreach (var id in bagIDs)
        {
            var entry = new Dictionary<string, int>();
            entry["bagID"] = id;

            list.Add(entry);
        }
        var parameter = new Dictionary<string, object>();
        parameter["action"] = "break";
        parameter["bagID"] = bagID;
        parameter["list"] = list;
        var request = ServerRequest.Create(HeroBreakHandler, "request");
        this.SendRequest("hero", parameter, request);
    }
}
