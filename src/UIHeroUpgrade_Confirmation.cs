/*
 * Shows a confirmation popup for a hero upgrade: it prints the coin price for the given number of
 * feed heroes, loads one icon per feed hero into the container, and offers Cancel and OK buttons.
 * OK defers the caller's callback until the popup has been dismissed, and the icons loaded here
 * are unloaded when the object is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIHeroUpgrade_Confirmation : MainUIPopUp
{
    #region Variables (Public)
    public RectTransform slotIconsContainer_RT;
    public UnityEngine.UI.Text cost_Label;
    #endregion

    #region Variables (Private)
    const int rowItemsCount = 5;
    List<SlotIcon> slotIcons = new List<SlotIcon>();
    #endregion

    #region Methods (Public)
    public void SetupAndShow(UIHeroData targetHeroData, List<UIHeroData> heroDatas, Action onConfirmed)
    {
        this.cost_Label.text = targetHeroData.GetPowerUpPrice(heroDatas.Count).ToNumberString();

        foreach (var heroData in heroDatas)
        {
            var slotIcon = SlotIcon.Load(slotIconsContainer_RT);
            slotIcon.Setup(new SlotIconData(heroData, false).SetIsAutoLongTapAction(false));

            this.slotIcons.Add(slotIcon);
        }

        var button1 = new MainUIGeneralPopup_ButtonData(
            localizationKey: "CANCEL",
            onClicked: () => { this.Unregister(); },
            isCloseAfterClicked: true
        ).SetBackAction(true).SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK);

        var button2 = new MainUIGeneralPopup_ButtonData(
            localizationKey: "OK",
            onClicked: () => {
                // The callback is attached to onAfterDismiss instead of being invoked directly, so
                // it runs only after Unregister has closed this popup.
                this.onAfterDismiss += () => { onConfirmed.Invoke(); };
                this.Unregister();
            }
        );

        SetupButton(button1, button2);

        Register();
    }
    #endregion

    #region Methods (Override)
    void OnDestroy()
    {
        if (slotIcons != null) slotIcons.UnloadAll();
    }
    #endregion
}
