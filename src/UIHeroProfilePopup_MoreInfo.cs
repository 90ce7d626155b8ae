/*
 * Fills the extra-information panel for a hero: break progress, boost counts per stat, up to four
 * favourite equipment slots with how many of each the player owns, a hero coin and the story text.
 * Setup stores the owning profile, builds the four slot icons and the coin once, then refreshes
 * right away.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIHeroProfilePopup_MoreInfo : iMono
{
    private UIHeroProfilePopup heroProfile;
    private UIHeroData heroData
    {
        get
        {
            return heroProfile.heroData;
        }
    }

    public Text break_Label;
    public Text totalBoost_Label;
    public Text[] boost_Labels;
    public Text[] owned_Labels;
    public Text story_Label;
    public RectTransform[] equipmentContainer_RTs;
    SlotIcon[] equipments;
    public RectTransform heroCoinContainer_RT;
    private UIHeroCoin heroCoin;

    public void Setup(UIHeroProfilePopup heroProfile)
    {
        this.heroProfile = heroProfile;

        if (equipments == null)
        {
            equipments = new SlotIcon[4];
            equipments[0] = SlotIcon.Load(equipmentContainer_RTs[0]);
            equipments[1] = SlotIcon.Load(equipmentContainer_RTs[1]);
            equipments[2] = SlotIcon.Load(equipmentContainer_RTs[2]);
            equipments[3] = SlotIcon.Load(equipmentContainer_RTs[3]);
        }

        if (heroCoin == null)
        {
            heroCoin = UIHeroCoin.CreateAt(heroCoinContainer_RT);
        }

        Refresh();
    }

    public void Refresh()
    {
        // Break progress such as "2/4" appears only for heroes of rarity 5 or more that can be
        // upgraded; all others show "--".
        break_Label.text = heroData.rarity >= 5 && heroData.canUpgrade ? heroData.breakedTimes + "/" + heroData.maxBreakTimes : "--";

        // Upgradable heroes show done/max counts, e.g. "3/10"; other heroes show a total of 0 and
        // "--" for each stat.
        if(heroData.canUpgrade)
        {
            totalBoost_Label.text = heroData.totalBoosted + "/" + heroData.totalBoostMax;
            boost_Labels[0].text = heroData.boostHpTimes + "/" + heroData.boostHpMax;
            boost_Labels[1].text = heroData.boostAtkTimes + "/" + heroData.boostAtkMax;
            boost_Labels[2].text = heroData.boostDefTimes + "/" + heroData.boostDefMax;
            boost_Labels[3].text = heroData.boostRcvTimes + "/" + heroData.boostRcvMax;
        }
        else
        {
            totalBoost_Label.text = "0";
            boost_Labels[0].text = "--";
            boost_Labels[1].text = "--";
            boost_Labels[2].text = "--";
            boost_Labels[3].text = "--";
        }


        // The first four favourite IDs fill the slots in order. Missing ones leave empty slots
        // labelled "--", and IDs beyond the fourth are not shown.
        List<int> favEquipmentIDs = ServerConnection.GetInstance().GetFavouriteEquipmentByCardID(heroData.cardID);
        for(int i = 0; i < 4; i++)
        {
            if (favEquipmentIDs.Count > i)
            {
                equipments[i].Setup(new SlotIconData(new UIEquipmentData(ServerConnection.GetInstance().GetEquipByID(favEquipmentIDs[i], 0), heroData.heroServerData), false, false)
                    .SetEquipmentLayoutType(SlotIcon.EquipmentLayoutType.THIN)
                );
                // The owned count is the number of bag entries whose equipmentID matches, so three
                // copies in the bag show "3".
                owned_Labels[i].text = Game.runtimeData.db.equipmentBagTable.FindAll(x => x.equipmentID == favEquipmentIDs[i]).Count.ToString();
            }
            else
            {
                equipments[i].SetupEmpty();
                owned_Labels[i].text = "--";
            }
        }

        heroCoin.Setup(heroData, true);

        story_Label.text = heroData.story;
    }
}
