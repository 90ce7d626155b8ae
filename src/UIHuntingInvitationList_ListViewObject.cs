/*
 * Row of the invitation list that shows the inviting friend's name, rank and a hero slot icon. The
 * icon is loaded once per row object, reused on later refreshes and unloaded when the row is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHuntingInvitationList_ListViewObject : ListViewObject
{
    SlotIcon slotIcon;

    public RectTransform slotIconContainer_RT;
    public Text friendName_Label;
    public Text ranking_Label;

    private UIHuntingInvitationList_ListViewData data;

    protected override void Refresh(ListViewData listViewData)
    {
        data = (UIHuntingInvitationList_ListViewData)listViewData;

        friendName_Label.text = data.invitationData.friendName;
        ranking_Label.text = data.invitationData.rank.ToString();

        // This row always shows the hero level, unlike the invite-friend row, whose stat follows
        // the saved sort order.
        var heroValueType = SlotIcon.HeroValueType.LEVEL;

        if (slotIcon == null)
        {
            slotIcon = SlotIcon.Load(slotIconContainer_RT);
        }

        slotIcon.Setup(new SlotIconData(data.invitationData)
            .SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2)
            .SetIsAutoLongTapAction(true, false)
            .SetShadow(true)
            .SetHeroValueType(heroValueType));
    }

    void OnDestroy()
    {
        if (slotIcon != null)
        {
            slotIcon.Unload();
        }
    }
}
