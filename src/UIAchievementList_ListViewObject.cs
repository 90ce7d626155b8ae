/*
 * Binds one achievement row on screen to its data item. Refresh copies the texts and uses the
 * completion state to toggle the claim button, the progress bar and the clear mark, then sets up
 * two slot icons. The row keeps the last data it was given, so the claim button can forward the
 * row itself to the page's callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementList_ListViewObject : ListViewObject
{
    public Text title_Label;

    public Text type_Label;

    public Text content_Label;

    public Text subPanel_L1_Label;

    public Text subPanel_L2_Label;

    public Text subPanel_R_Label;

    public Transform claimButtonContainer_T;

    public Transform progressContrainer_T;

    public GameObject amountPanel_GO;

    public Text amount_Label;

    public Image progressImage;

    public Image clearImage;

    public RectTransform iconContainer_RT;

    public RectTransform titleIconContainer_RT;

    private SlotIcon slotIcon;

    private SlotIcon titleSlotIcon;

    private UIAchievementList_ListViewData data;

    public AchievementPopupData achievementPopupData => data.achievementData;

    protected override void Refresh(ListViewData listViewData)
    {
        // The cast throws if data of another type is passed. The result is kept for OnClickGet and
        // achievementPopupData.
        data = (UIAchievementList_ListViewData)listViewData;
        title_Label.text = data.titleText;
        type_Label.text = data.typeText;
        content_Label.text = data.descriptionText;
        subPanel_L1_Label.text = data.subPanelLeftText;
        subPanel_L2_Label.text = data.progressText;
        subPanel_R_Label.text = data.subPanelRightText;
        amountPanel_GO.SetActive(data.shouldQuantityText);
        amount_Label.text = data.rewardAmountText;
        claimButtonContainer_T.gameObject.SetActive(data.canClaim);
        progressContrainer_T.gameObject.SetActive(!data.isCompleted);
        progressImage.fillAmount = data.progress;
        clearImage.gameObject.SetActive(data.isCompleted);
        // Each row object loads its icons once and reuses them on later Refresh calls, which only
        // run Setup again with the new data.
        if (slotIcon == null)
        {
            slotIcon = SlotIcon.Load(iconContainer_RT);
        }
        if (titleSlotIcon == null)
        {
            titleSlotIcon = SlotIcon.Load(titleIconContainer_RT);
        }
        slotIcon.Setup(data.slotIconData.SetIsAutoLongTapAction(true).SetShadow(true));
        // Rows without a title reward clear the title icon, so it cannot keep a title left over
        // from an earlier Refresh.
        if (data.titleAsset != null)
        {
            titleSlotIcon.Setup(new SlotIconData(data.titleAsset).SetIsAutoLongTapAction(true).SetItemLayoutType(SlotIcon.ItemLayoutType.ITEM_ONLY));
        }
        else
        {
            titleSlotIcon.SetupEmpty();
        }
    }

    public void OnClickGet()
    {
        // Does nothing before the first Refresh, or when no callback was supplied.
        if (data != null && data.onClickGet != null)
        {
            data.onClickGet(this);
        }
    }

    private void OnDestroy()
    {
        if (slotIcon != null)
        {
            slotIcon.Unload();
        }
    }
}
