/*
 * Popup that lets the user toggle two room options: anonymous, on by default, and battle join, off
 * by default. Each option shows a tick image. The callback given to SetupAndShow receives both
 * flags, but only after the popup has been dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIHuntingHome_Create_Popup : MainUIPopUp
{
    private Action<bool, bool> onCreate;
    /// <summary>
    /// Index 0 shows the anonymous tick and index 1 the battle-join tick, so the array needs at
    /// least two entries.
    /// </summary>
    public Image[] tickImages;

    private bool isAbleAnonymous = true;
    private bool isAbleBattleJoin = false;

    public void SetupAndShow(Action<bool, bool> onCreate)
    {
        this.onCreate = onCreate;
        RefreshLayout();

        var acceptButtonData = new MainUIGeneralPopup_ButtonData("HUNTING_CREATE_ACTION", () => OnClicked_Create(), true);
        var backButtonData = new MainUIGeneralPopup_ButtonData("BACK", Unregister, true).SetBackAction(true).SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK);

        SetupButton(backButtonData, acceptButtonData);
        Register();
    }

    void RefreshLayout()
    {
        tickImages[0].gameObject.SetActive(isAbleAnonymous);
        tickImages[1].gameObject.SetActive(isAbleBattleJoin);
    }

    public void OnClicked_Annonymous()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/stage_stage_toggle");
        isAbleAnonymous = !isAbleAnonymous;
        RefreshLayout();
    }

    public void OnClicked_BattleJoin()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/stage_stage_toggle");
        isAbleBattleJoin = !isAbleBattleJoin;
        RefreshLayout();
    }

    public void OnClicked_Create()
    {
        // The callback is deferred to onAfterDismiss so it runs once the popup is gone. The lambda
        // reads the two flags at that moment, not at the click.
        onAfterDismiss += () => { onCreate(isAbleAnonymous, isAbleBattleJoin); };
        Unregister();
    }
}
