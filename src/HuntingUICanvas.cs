/*
 * Base for the hunting screens. On Setup it attaches four room events of the hunting controller to
 * virtual handlers that do nothing by default, and it detaches them in OnBeforeDismiss. It records
 * the target page in ShouldDismiss, and OnAfterDismiss uses that record to end the hunting session
 * when the user leaves the hunting pages. Subclasses must keep calling the base Setup,
 * ShouldDismiss and OnAfterDismiss, because the next page id is captured in one call and read in
 * another.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class HuntingUICanvas : MainUICanvas
{
    /// <summary>
    /// Set in ShouldDismiss and read in OnAfterDismiss; until the first ShouldDismiss call it holds
    /// the enum's default value.
    /// </summary>
    MainUIController.MainUIPage nextCanvasId;

    /// <summary>
    /// Pages that count as staying inside hunting. Moving to any other page ends the session in
    /// OnAfterDismiss.
    /// </summary>
    static List<MainUIController.MainUIPage> huntingCanvasIds = new List<MainUIController.MainUIPage>
    {
        MainUIController.MainUIPage.HUNTING_CHAPTER_SELECTION,
        MainUIController.MainUIPage.HUNTING_HOME,
        MainUIController.MainUIPage.HUNTING_INVITE,
        MainUIController.MainUIPage.HUNTING_LOBBY,
        MainUIController.MainUIPage.HUNTING_REQUEST
    };

    protected TempSocket socket
    {
        get
        {
            return TempSocket.GetInstance();
        }
    }

    protected UIWorldData worldData
    {
        get
        {
            return Game.runtimeData.db.huntingWorld;
        }
    }

    protected UIHuntingController.Runtime huntingRuntime
    {
        get
        {
            return UIHuntingController.GetRuntime();
        }
    }

    protected UIHuntingData currentHuntingData
    {
        get
        {
            return huntingRuntime.currentHuntingData;
        }
    }

    protected UIHuntingController huntingController
    {
        get
        {
            return UIHuntingController.GetInstance();
        }
    }

    /// <summary>
    /// Paired with RemoveHuntingListener, which detaches the same four handlers. Note that
    /// onRoomStatusUpdated is routed to OnRoomCountUpdate.
    /// </summary>
    void AddHuntingListener()
    {
        huntingController.onRoomInfoUpdated.AddListener(OnRoomInfoUpdated);
        huntingController.onRoomClosed.AddListener(OnRoomClosed);
        huntingController.onQuitedRoom.AddListener(OnQuitedRoom);
        huntingController.onRoomStatusUpdated.AddListener(OnRoomCountUpdate);
    }

    void RemoveHuntingListener()
    {
        huntingController.onRoomInfoUpdated.RemoveListener(OnRoomInfoUpdated);
        huntingController.onRoomClosed.RemoveListener(OnRoomClosed);
        huntingController.onQuitedRoom.RemoveListener(OnQuitedRoom);
        huntingController.onRoomStatusUpdated.RemoveListener(OnRoomCountUpdate);
    }

    /// <summary>
    /// Empty hooks, so a subclass overrides only the events it reacts to.
    /// </summary>
    protected virtual void OnRoomInfoUpdated()
    {

    }

    protected virtual void OnRoomClosed()
    {

    }

    protected virtual void OnQuitedRoom()
    {

    }

    protected virtual void OnRoomCountUpdate()
    {

    }

    public override void Setup()
    {
        AddHuntingListener();

        base.Setup();
    }

    public override void OnBeforeDismiss()
    {
        RemoveHuntingListener();

        base.OnBeforeDismiss();
    }

    public override bool ShouldDismiss(MainUIController.MainUIPage nextCanvasId, params object[] parameters)
    {
        this.nextCanvasId = nextCanvasId;
        return base.ShouldDismiss(nextCanvasId, parameters);
    }

    public override void OnAfterDismiss()
    {
        // Example: going from HUNTING_HOME to HUNTING_LOBBY keeps the session, while going to any
        // page outside huntingCanvasIds calls Terminate before the base dismissal runs.
        if (!huntingCanvasIds.Contains(nextCanvasId))
        {
            huntingController.Terminate();
        }

        base.OnAfterDismiss();
    }
}
