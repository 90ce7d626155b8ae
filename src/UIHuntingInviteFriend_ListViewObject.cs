/*
 * Row of the invite-friend list. It shows name, rank, last login and a hero slot icon whose
 * displayed stat follows the saved friend sort order and whose visibility follows the saved friend
 * filter. It switches between the invite and already-invited panels, and an invite click is
 * forwarded to the row data's callback. The slot icon is loaded once and unloaded on destroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHuntingInviteFriend_ListViewObject : ListViewObject
{
    public RectTransform slotIconContainer_RT;
    SlotIcon slotIcon;

    public Text friendName_Label;
    public Text ranking_Label;
    public Text lastOnline_Label;

    public GameObject canInvitePanel_GO;
    public GameObject alreadyInvitedPanel_GO;

    UIHuntingInviteFriend_ListViewData data;

    protected override void Refresh(ListViewData listViewData)
    {
        data = (UIHuntingInviteFriend_ListViewData)listViewData;

        friendName_Label.text = data.friendData.friendName;
        ranking_Label.text = data.friendData.rank.ToString();
        lastOnline_Label.text = data.friendData.lastLoginDateText;

        SlotIcon.HeroValueType heroValueType = SlotIcon.HeroValueType.LEVEL;
        // Friends that do not match the saved filter stay in the list, but their icon is set
        // invisible.
        SlotIcon.VisibleType visibleType = data.friendData.IsMatchFilter(SortAndFilter.GetSavedFiltering(SortAndFilter.Type.FRIEND)) ? SlotIcon.VisibleType.Visible : SlotIcon.VisibleType.Invisible;

        // Example: an ATK ordering shows attack; any ordering not listed here keeps LEVEL.
        switch (SortAndFilter.GetSavedOrdering(SortAndFilter.Type.FRIEND))
        {
            case UIDefine.ListOrder.ATK:
                heroValueType = SlotIcon.HeroValueType.ATK;
                break;
            case UIDefine.ListOrder.DEF:
                heroValueType = SlotIcon.HeroValueType.DEF;
                break;
            case UIDefine.ListOrder.RCV:
                heroValueType = SlotIcon.HeroValueType.RCV;
                break;
            case UIDefine.ListOrder.HP:
                heroValueType = SlotIcon.HeroValueType.HP;
                break;
        }

        if (slotIcon == null)
        {
            slotIcon = SlotIcon.Load(slotIconContainer_RT);
        }

        slotIcon.Setup(new SlotIconData(data.friendData)
             .SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2)
             .SetIsAutoLongTapAction(true, false)
             .SetVisibleType(visibleType)
             .SetShadow(true)
             .SetHeroValueType(heroValueType));

        // isInvited calls the delegate, and exactly one of the two panels ends up active.
        canInvitePanel_GO.SetActive(!data.isInvited);
        alreadyInvitedPanel_GO.SetActive(data.isInvited);
    }

    public void OnClicked_Invite()
    {
        data.onClicked_Invite(data.friendData);
    }

    void OnDestroy()
    {
        if (slotIcon != null)
        {
            slotIcon.Unload();
        }
    }
}
