/*
 * Carousel card that shows one team. Each refresh fills four hero slots, showing an empty slot
 * where a hero is missing. When the team cannot be used on the stage, the card shows an over-cost
 * or restricted badge with a dimming mask, and it draws one page dot per team with its own
 * position highlighted. Slot icons and dots are created on the first refresh and reused
 * afterwards, and the slot icons are unloaded when the card is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIHuntingHome_MyTeam_SnapViewObject : SnapViewObject
{
    private SlotIcon[] slotIcons;
    public GameObject mask_GO;
    public RectTransform overCost_RT;
    public RectTransform restricted_RT;
    public RectTransform dotContainer_RT;
    public Image dot_Image;
    private List<Image> dotImages;

    /// <summary>
    /// Only the first four entries are used, as anchors for the hero slots.
    /// </summary>
    public RectTransform[] rectTransform = new RectTransform[12];

    protected override void Refresh(SnapViewData snapViewData)
    {
        UIHuntingHome_MyTeam_SnapViewData dataWrapper = (UIHuntingHome_MyTeam_SnapViewData)snapViewData;

        var team = dataWrapper.teamData;
        // Slot icons are loaded once per card object and kept across refreshes.
        if (slotIcons == null)
        {
            slotIcons = new SlotIcon[4];

            for (int i = 0; i < 4; i++)
            {
                slotIcons[i] = SlotIcon.Load(rectTransform[i]);
            }
        }

        // Every slot either gets a hero or is set empty, so a reused card never keeps heroes from
        // the team it showed before.
        if (team.haveLeaderHero)
        {
            slotIcons[0].Setup(new SlotIconData(team.leaderHero)
                .SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2)
                .SetIsAutoLongTapAction(true, false)
                .SetShadow(true));
        }

        if (team.haveMemberHero1)
        {
            slotIcons[1].Setup(new SlotIconData(team.memberHero1)
                .SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2)
                .SetIsAutoLongTapAction(true, false)
                .SetShadow(true));
        }

        if (team.haveMemberHero2)
        {
            slotIcons[2].Setup(new SlotIconData(team.memberHero2)
                .SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2)
                .SetIsAutoLongTapAction(true, false)
                .SetShadow(true));
        }

        if (team.haveMemberHero3)
        {
            slotIcons[3].Setup(new SlotIconData(team.memberHero3)
                .SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_2)
                .SetIsAutoLongTapAction(true, false)
                .SetShadow(true));
        }

        if (!team.haveLeaderHero)
        {
            slotIcons[0].SetupEmpty();
        }

        if (!team.haveMemberHero1)
        {
            slotIcons[1].SetupEmpty();
        }

        if (!team.haveMemberHero2)
        {
            slotIcons[2].SetupEmpty();
        }

        if (!team.haveMemberHero3)
        {
            slotIcons[3].SetupEmpty();
        }

        // Badges and mask are reset before the checks. Because the cost check comes first, an
        // over-cost team never also shows the restricted badge.
        overCost_RT.gameObject.SetActive(false);
        restricted_RT.gameObject.SetActive(false);
        mask_GO.SetActive(false);

        if (!team.isCostValid)
        {
            overCost_RT.gameObject.SetActive(true);
            mask_GO.SetActive(true);
        }
        else if (!dataWrapper.stageData.IsTeamMatchRestruction(team))
        {
            restricted_RT.gameObject.SetActive(true);
            mask_GO.SetActive(true);
        }

        // The dot count is fixed at the first refresh from totalTeams; later refreshes only
        // recolour the dots.
        if (dotImages == null)
        {
            dotImages = new List<Image>();

            for (int i = 0; i < dataWrapper.totalTeams; i++)
            {
                dotImages.Add(iMono.InstantiateAt<Image>(dot_Image.gameObject, dotContainer_RT));
            }
        }

        for (int i = 0; i < dotImages.Count; i++)
        {
            dotImages[i].gameObject.SetActive(true);

            // Highlights the dot of the card's place among the shown teams (teams without a leader
            // are not shown, so serverIndex may differ from it).
            if (i == dataWrapper.snapViewIndex)
            {
                dotImages[i].color = Common.Hex2Color("#94672c");
            }
            else
            {
                dotImages[i].color = Common.Hex2Color("#fdf3cf");
            }
        }
    }

    void OnDestroy()
    {
        if (slotIcons != null)
        {
            foreach (var slotIcon in slotIcons)
            {
                slotIcon.Unload();
            }
        }
    }
}
