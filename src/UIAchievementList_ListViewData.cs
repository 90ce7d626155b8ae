/*
 * Wraps one achievement record as a list row and derives every text, flag and progress value the
 * row shows from that record. The reward icon data is parsed lazily from the first reward entry
 * and cached, while a title reward, if there is one, is parsed once in the constructor. Row
 * objects read these properties on each refresh. The click callback is stored here so the row can
 * pass itself back to the page that built the data.
 */
using System;
using UnityEngine;

public class UIAchievementList_ListViewData : ListViewData
{
    private UserAsset __rewardUserAsset;

    private SlotIconData __slotIconData;

    public AchievementPopupData achievementData
    {
        get;
        private set;
    }

    public string titleText => achievementData.translatedName;

    public string descriptionText => achievementData.translatedDescription;

    public string typeText => UIResource.getAchievementTypeString(achievementData.group);

    public bool isCompleted => achievementData.completed;

    /// <summary>
    /// Claimable means completed but not yet collected, so a completed row shows either the claim
    /// button or the collected label, never both.
    /// </summary>
    public bool canClaim => isCompleted && !achievementData.collected;

    public UserAsset titleAsset;

    /// <summary>
    /// Ratio of current value to target, clamped to 0..1. For example, 3 of 10 gives 0.3 and 15 of
    /// 10 gives 1.
    /// </summary>
    public float progress => Mathf.Clamp((float)achievementData.currentValue / (float)achievementData.value, 0f, 1f);

    public string progressText
    {
        get
        {
            if (isCompleted)
            {
                return string.Empty;
            }
            return achievementData.currentValue + "/" + achievementData.value;
        }
    }

    public string subPanelLeftText
    {
        get
        {
            if (isCompleted)
            {
                return StringDefine.ACHIEVEMENT_COMPLETED;
            }
            return StringDefine.ACHIEVEMENT_PROGRESS;
        }
    }

    public string subPanelRightText
    {
        get
        {
            // canClaim already requires completion, so this branch is true only for completed
            // achievements whose reward was collected.
            if (isCompleted && !canClaim)
            {
                return StringDefine.ACHIEVEMENT_COLLECTED;
            }
            return string.Empty;
        }
    }

    public UserAsset rewardUserAsset
    {
        get
        {
            // Parses only the first reward entry and caches it. With no rewards the value stays
            // null, and this check runs again on every read.
            if (__rewardUserAsset == null && achievementData.reward != null && achievementData.reward.Count > 0)
            {
                __rewardUserAsset = UserAsset.Parse(achievementData.reward[0]);
            }
            return __rewardUserAsset;
        }
    }

    public bool shouldQuantityText => rewardUserAsset != null && rewardUserAsset.haveQuantity && rewardUserAsset.quantity > 0;

    public string rewardAmountText => rewardUserAsset != null ? rewardUserAsset.quantityText : string.Empty;

    public SlotIconData slotIconData
    {
        get
        {
            // Built once per data item, even when rewardUserAsset is null, and then reused on
            // every later read.
            if (__slotIconData == null)
            {
                __slotIconData = new SlotIconData(rewardUserAsset);
            }
            return __slotIconData;
        }
    }

    public Action<UIAchievementList_ListViewObject> onClickGet;

    public UIAchievementList_ListViewData(AchievementPopupData achievementData, Action<UIAchievementList_ListViewObject> onClickGet)
    {
        this.achievementData = achievementData;
        this.onClickGet = onClickGet;
        if (achievementData.reward != null)
        {
            // Picks the first reward of title type. That entry may also be reward[0], in which
            // case it feeds both icons.
            RewardSyncData rewardSyncData = achievementData.reward.Find((RewardSyncData x) => x.type == Stage.RewardType.TITLE);
            if (rewardSyncData != null)
            {
                titleAsset = UserAsset.Parse(rewardSyncData);
            }
        }
    }

    /// <summary>
    /// Every row has the same fixed height.
    /// </summary>
    public override float GetHeight()
    {
        return 170f;
    }
}
