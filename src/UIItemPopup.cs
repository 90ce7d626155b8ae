/*
 * Shows a pop-up describing one user asset: its slot icon, title and description, plus either the
 * player's holding count or, for slot-type assets, a current/max slot count. Get builds the pop-up
 * under the main staging layer. SetupAndShow fills it, adds a back button and registers it, and
 * the icon is unloaded when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIItemPopup : MainUIPopUp
{
    public Text name_Label;
    public Text desciprtion_Label;

    private SlotIcon slotIcon;

    public RectTransform slotIconContainer_RT;
    public Text holdingCount_Label;
    public Text slotCount_Label;
    public RectTransform userHoldingCount_RT;
    public RectTransform slotCount_RT;
    public GameObject slotExceedRedDot;

    public static UIItemPopup Get()
    {
        UIItemPopup heroProfilePopup = Instantiate<GameObject>(MainUIConfig.GetInstance().mainUIItemPopup_GO).GetComponent<UIItemPopup>();
        heroProfilePopup.transform.SetParent(Game.mainUIController.mainContentStagingLayer_RT);
        heroProfilePopup.transform.localPosition = Vector3.zero;
        return heroProfilePopup;
    }

    public void SetupAndShow(UserAsset userAsset, Action onAfterDismiss = null)
    {
        if (onAfterDismiss != null)
        {
            this.onAfterDismiss += onAfterDismiss;
        };

        slotIcon = SlotIcon.Load(slotIconContainer_RT);
        // Assets with a positive quantity show quantity and name in the icon; all others show the
        // name only.
        slotIcon.Setup(new SlotIconData(userAsset)
            .SetItemLayoutType(userAsset.quantity > 0 ? SlotIcon.ItemLayoutType.QUANTITY_AND_NAME : SlotIcon.ItemLayoutType.NAME_ONLY));

        name_Label.text = userAsset.title;
        desciprtion_Label.text = userAsset.description;
        if (string.IsNullOrEmpty(desciprtion_Label.text))
        {
            desciprtion_Label.text = "--";
        }
        // The slot count reads current/max, and the red dot appears only when current exceeds max,
        // e.g. 12/10.
        if (userAsset.isTypeSlot)
        {
            slotCount_Label.text = userAsset.slotCurrentCount + "/" + userAsset.slotMaxCount;
            slotExceedRedDot.SetActive(userAsset.slotCurrentCount > userAsset.slotMaxCount);
        }
        if (userAsset.haveQuantity)
        {
            holdingCount_Label.text = userAsset.userHoldingCount.ToNumberString();
        }

        // Slot-type assets show only the slot count, even when they also have a quantity.
        userHoldingCount_RT.gameObject.SetActive(userAsset.haveQuantity && !userAsset.isTypeSlot);
        slotCount_RT.gameObject.SetActive(userAsset.isTypeSlot);

        // The back button reopens the last pop-up through the pop-up controller and is flagged as
        // the back action.
        MainUIGeneralPopup_ButtonData backButtonData = new MainUIGeneralPopup_ButtonData("BACK", () => MainUIPopUpController.ShowLastPopup(), true)
            .SetBackAction(true)
            .SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK);

        SetupButton(backButtonData, null);

        Register();
    }

    void OnDestroy()
    {
        if (slotIcon != null)
        {
            slotIcon.Unload();
        }
    }
}
