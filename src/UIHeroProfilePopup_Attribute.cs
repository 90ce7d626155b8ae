/*
 * Fills the hero profile's main panel from the profile's current heroData: name, level, stats with
 * boost bonuses, rarity stars, break marks, passive skill icons, equipped items, profile artwork,
 * and super and leader skills. Setup stores the owning profile and builds the icon widgets once.
 * Refresh then reads everything through that profile, so Setup must have run first. Clicking a
 * passive skill icon calls back into the profile's ShowSkill, which opens the skill detail pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeroProfilePopup_Attribute : iMono
{
    /// <summary>
    /// Owning pop-up; the heroData and mode properties below read through it, so they only work
    /// after Setup.
    /// </summary>
    private UIHeroProfilePopup heroProfile;
    private UIHeroData heroData
    {
        get
        {
            return heroProfile.heroData;
        }
    }

    private UIHeroProfilePopup.Mode mode
    {
        get
        {
            return heroProfile.mode;
        }
    }

    public Text nameLabel;
    public Text numberLabel;
    public Text descriptionLabel;
    public Text levelLabel;
    public Text maxLevelLabel;
    public Text nextExpLabel;
    public Image expProgressImage;
    public Text hpLabel;
    public Text atkLabel;
    public Text defLabel;
    public Text rcvLabel;
    public Text hpBoostLabel;
    public Text atkBoostLabel;
    public Text defBoostLabel;
    public Text rcvBoostLabel;
    public Text cost_Label;
    public Text atkRangeLabel;
    public Image[] starImages;
    public Image elementIconImage;
    public Image[] breakThroughImages;
    public RectTransform[] skillIconContainer_RTs;
    SkillIcon[] skillIcons;
    public RectTransform equipmentSection_RTs;
    public RectTransform[] equipmentContainer_RTs;
    SlotIcon[] equipments;
    public RawImage heroProfileImage;
    public Image shadowImage;
    public Text superSkillNameLabel;
    public Text superSkillDescriptionLabel;
    public Image superSkillAttackRangeImage;
    public Text leaderSkillNameLabel;
    public Text leaderSkillDescriptionLabel;

    public void Setup(UIHeroProfilePopup heroProfile)
    {
        this.heroProfile = heroProfile;
        // Icons are loaded on the first Setup only and reused afterwards. skillIconContainer_RTs
        // needs at least four entries and equipmentContainer_RTs at least two.
        if (skillIcons == null)
        {
            skillIcons = new SkillIcon[4];
            skillIcons[0] = SkillIcon.Load(skillIconContainer_RTs[0]);
            skillIcons[1] = SkillIcon.Load(skillIconContainer_RTs[1]);
            skillIcons[2] = SkillIcon.Load(skillIconContainer_RTs[2]);
            skillIcons[3] = SkillIcon.Load(skillIconContainer_RTs[3]);
        }

        if (equipments == null)
        {
            equipments = new SlotIcon[2];
            equipments[0] = SlotIcon.Load(equipmentContainer_RTs[0]);
            equipments[1] = SlotIcon.Load(equipmentContainer_RTs[1]);
        }
    }

    /// <summary>
    /// Rewrites every label, icon and image from heroData on each call.
    /// </summary>
    public void Refresh()
    {
        nameLabel.text = heroData.name;
        descriptionLabel.text = Translate.T("HERO_PROFILE_DESCRIPTION", UIHeroData.GetElementName(heroData), UIHeroData.GetAttackTypeName(heroData), UIHeroData.GetRaceName(heroData), UIHeroData.GetCoinSizeName(heroData));
        numberLabel.text = Translate.T("HERO_PROFILE_NUMBER", heroData.cardNo);
        levelLabel.text = heroData.level.ToString();
        maxLevelLabel.text = Translate.T("HERO_PROFILE_MAX_LEVEL", heroData.maxLevel);
        hpLabel.text = heroData.modHp.ToString();
        atkLabel.text = heroData.modAtk.ToString();
        defLabel.text = heroData.modDef.ToString();
        rcvLabel.text = heroData.modRcv.ToString();
        // A boost label shows text only when that boost is positive; a zero or negative boost
        // leaves the label empty.
        hpBoostLabel.text = heroData.boostHp > 0 ? Translate.T("HERO_PROFILE_BOOST", heroData.boostHp) : string.Empty;
        atkBoostLabel.text = heroData.boostAtk > 0 ? Translate.T("HERO_PROFILE_BOOST", heroData.boostAtk) : string.Empty;
        defBoostLabel.text = heroData.boostDef > 0 ? Translate.T("HERO_PROFILE_BOOST", heroData.boostDef) : string.Empty;
        rcvBoostLabel.text = heroData.boostRcv > 0 ? Translate.T("HERO_PROFILE_BOOST", heroData.boostRcv) : string.Empty;
        cost_Label.text = heroData.cost.ToString();
        atkRangeLabel.text = heroData.attackRange1.ToString();
        elementIconImage.sprite = heroData.elementIconSprite;

        // Star i is shown when rarity exceeds i, so rarity 3 with five star images shows the first
        // three and hides the last two.
        for (int i = 0; i < starImages.Length; i++)
        {
            starImages[i].gameObject.SetActive(heroData.rarity > i);
        }

        // Every break image gets the element's sprite, but only the first breakedTimes are
        // enabled; for example, two breaks with four images enables indices 0 and 1.
        for (int i = 0; i < breakThroughImages.Length; i++)
        {
            breakThroughImages[i].sprite = UIResource.GetElementBreakSprite(heroData.element);
            breakThroughImages[i].enabled = heroData.breakedTimes > i;
        }

        // skillData is declared inside the loop, so each click handler captures its own slot's
        // skill rather than the last one.
        for (int i = 0; i < skillIcons.Length; i++)
        {
            UISkillData skillData = heroData.GetPassiveSkill(i);
            skillIcons[i].Setup(skillData);
            skillIcons[i].SetOnClick(() => heroProfile.ShowSkill(skillData));
        }

        // Each equipment slot falls back to an empty icon, and the whole equipment section is
        // hidden when neither slot is filled.
        if (heroData.haveEquipment1)
        {
            equipments[0].Setup(new SlotIconData(heroData.equipment1, false, false).SetEquipmentLayoutType(SlotIcon.EquipmentLayoutType.THIN));
        }
        else
        {
            equipments[0].SetupEmpty();
        }

        if (heroData.haveEquipment2)
        {
            equipments[1].Setup(new SlotIconData(heroData.equipment2, false, false).SetEquipmentLayoutType(SlotIcon.EquipmentLayoutType.THIN));
        }
        else
        {
            equipments[1].SetupEmpty();
        }

        equipmentSection_RTs.gameObject.SetActive(heroData.haveEquipment1 || heroData.haveEquipment2);

        // Shows the experience still needed, currentMaxExp minus the hero's exp. For example, 1000
        // - 700 shows 300; at max level it shows 0.
        nextExpLabel.text = Translate.T("HERO_PROFILE_EXP_LEFT", heroData.isMaxLevel ? 0 : heroData.currentMaxExp - heroData.currentExp);
        expProgressImage.fillAmount = heroData.expProgress;

        // The artwork comes from an already loaded texture bundle; when the bundle is not found,
        // the image is hidden.
        HeroProfile_TextureRawBundle profileBundle = AssetBundleController.GetInstance().GetTextureRawBundle<HeroProfile_TextureRawBundle>(heroData.GetSpriteName(UIHeroData.SpriteType.PROFILE));
        if (profileBundle != null)
        {
            heroProfileImage.texture = profileBundle.GetTexture();
            // Display size is the bundle's pixel size divided by pixelsPerUnit/100; for example,
            // 512 px at 200 pixels per unit gives 256.
            float width = profileBundle.width / (((float)profileBundle.pixelsPerUnit) / 100f);
            float height = profileBundle.height / (((float)profileBundle.pixelsPerUnit) / 100f);
            heroProfileImage.rectTransform.sizeDelta = new Vector2(width, height);
            // The bundle's Y offset is negated, so a positive profileOffsetY moves the image down.
            heroProfileImage.rectTransform.anchoredPosition = new Vector2(profileBundle.profileOffsetX, -profileBundle.profileOffsetY);
            shadowImage.rectTransform.sizeDelta = new Vector2(profileBundle.shadowWidth, profileBundle.shadowHeight);
            heroProfileImage.enabled = true;
        }
        else
        {
            heroProfileImage.enabled = false;
        }

        if (heroData.haveSuperSkill)
        {
            // Reads "name / Lv MAX" when the super skill is maxed; otherwise it shows the numeric
            // level, e.g. "name / Lv 3".
            superSkillNameLabel.text = heroData.superSkill.skillName + " / Lv " + (heroData.isSuperSkillMax ? "MAX" : heroData.superSkill.skillLevel.ToString());
            superSkillDescriptionLabel.text = heroData.superSkill.skillDescription;
            superSkillAttackRangeImage.sprite = UIResource.GetSuperSkillRangeType(SuperSkillDefine.GetSuperSkillData(heroData.superSkill.skillServerData).rangeType);
            superSkillAttackRangeImage.enabled = true;
        }
        else
        {
            // Without a super skill, the name shows "??" and the range icon is hidden, matching
            // the leader skill placeholder below.
            superSkillNameLabel.text = "??";
            superSkillDescriptionLabel.text = string.Empty;
            superSkillAttackRangeImage.enabled = false;
        }

        if (heroData.haveLeaderSkill)
        {
            leaderSkillNameLabel.text = heroData.leaderSkill.skillName;
            leaderSkillDescriptionLabel.text = heroData.leaderSkill.skillDescription;
        }
        else
        {
            leaderSkillNameLabel.text = "??";
            leaderSkillDescriptionLabel.text = string.Empty;
        }
    }
}
