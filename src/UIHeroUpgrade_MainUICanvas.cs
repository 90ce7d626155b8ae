/*
 * Runs the hero upgrade page, where the player picks heroes to feed into a target hero. Setup
 * loads the target from the hero bag using the page parameter, downloads its assets, and then
 * builds the filterable list, the header slots and the preview. The selection is kept as a list of
 * bag IDs that grid cells read through GetSelectedIndex and IsMaxSelection, and every change to it
 * refreshes the header preview and the list. Confirming checks the coin price, opens a
 * confirmation popup and sends the power-up request, and Play then runs the result animation and
 * reloads the data from the bag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIHeroUpgrade_MainUICanvas : MainUICanvas
{
    #region Variables (Public)
    //Header
    public RectTransform[] selectHeroesContainer_RTs;
    /// <summary>
    /// The hero being upgraded; after each finished upgrade it is replaced by a fresh lookup from
    /// the bag.
    /// </summary>
    UIHeroData targetHeroData;

    //Gridview
    public GameObject gridViewObjectPrefab;
    public GridView<UIHeroUpgrade_GridViewData, UIHeroUpgrade_GridViewObject> gridView;

    //Helper: HeroList
    public RectTransform heroListContainer_RT;
    HeroListContainer heroListContainer;

    //Top
    public Image elementIconImage;
    public Text heroName_Label1;
    public Text heroName_Label2;
    public Text heroLevelFrom_Label;
    public Text heroLevelTo_Label;
    public Text exp_Label;
    public Text cost_Label;
    public Image expOverLevel_Image;
    public Image expProgress_Image;
    public GameObject levelUp_GO;
    public GameObject levelMax_GO;
    public GameObject heroLevelArrow_GO;

    public RectTransform heroCoinContainer_RT;
    UIHeroCoin heroCoin;

    public Button resetButton;
    public Button actionButton;

    public GameObject resetButtonMask;
    public GameObject actionButtonMask;

    public GameObject actionButtonHighlightGO;

    public GameObject confirmation_Prefab;

    public Animator resultAnimation;

    //View page
    public GameObject actionPanel;

    public UIHeroUpgrade_ValueControl[] valueControls;
    public UIHeroUpgrade_BonusControl bonusControl;
    public UIHeroUpgrade_LevelControl levelControl;

    public CanvasGroup listCanvasGroup;

    public RectTransform selectionRT;
    public RectTransform detailRT;
    public RectTransform basicLevelInfoRT;
    public RectTransform resultLevelInfoRT;
    #endregion

    #region Variables (Private)
    /// <summary>
    /// Heroes that can be fed, as built, sorted and filtered by RefreshList.
    /// </summary>
    List<UIHeroData> heroDatas = new List<UIHeroData>();
    List<SlotIcon> slotIcons = new List<SlotIcon>();

    /// <summary>
    /// Bag IDs of the chosen feed heroes in pick order; the order decides the header slot and the
    /// number shown on each grid cell.
    /// </summary>
    List<int> selectedBagIds = new List<int>();

    /// <summary>
    /// The selection cap, overwritten by the config value in Setup.
    /// </summary>
    int limit = 5;
    #endregion

    #region Methods (Override)
    public override MainUITitleBar.Setting SetupTitleBar()
    {
        return new MainUITitleBar.Setting(titleTranslationKey: "TITLE_LEVEL_UP");
    }

    public override void Setup()
    {
        this.targetHeroData = Game.runtimeData.db.heroBagTable.FindByKey(this.GetParameter<int>(0));
        this.limit = Game.GetConfigValue<int>("cardPowerUp");

        this.valueControls[0].Setup("ATTRIBUTE_HP_SHORT");
        this.valueControls[1].Setup("ATTRIBUTE_ATK_SHORT");
        this.valueControls[2].Setup("ATTRIBUTE_DEF_SHORT");
        this.valueControls[3].Setup("ATTRIBUTE_RCV_SHORT");

        //Load DLC
        DLC.Controller.AddAsset(targetHeroData.GetAllDLCs());
        // Everything that needs the hero's assets is built inside the download callback, including
        // base.Setup, so the page finishes setting up only after the download completes.
        DLC.Controller.StartDownload((assets) =>
        {
            this.heroListContainer = HeroListContainer.Get(heroListContainer_RT);
            // Whenever the list container invokes this callback, the list is rebuilt from the bag
            // and redrawn; the header preview is left as it is.
            this.heroListContainer.Setup(SortAndFilter.Type.HERO_UPGRADE, () =>
            {
                RefreshList();
                RefreshUI();
            });

            var gridViewSetting = GridViewPreset.GetPreset(GridViewPreset.Type.HERO_BASIC, gridViewObjectPrefab, heroListContainer.container);
            // Records the grid's scroll position in storedScrollPosition as the grid reports
            // position updates.
            gridViewSetting.SetOnPositionUpdate((np, ap) => { storedScrollPosition = np; });
            gridViewSetting.emptyText = "HEROUPGRADE_LIST_EMPTY";

            this.gridView = new GridView<UIHeroUpgrade_GridViewData, UIHeroUpgrade_GridViewObject>(gridViewSetting);

            SetupHeader();
            
            RefreshList();
            RefreshUI();
            RefreshHeader();

            base.Setup();
        }, DLC.DownloadType.SHORT_DOWNLOAD);
    }
    #endregion

    #region Methods (Public)
    void SetupHeader()
    {
        // One slot icon per header container. RefreshHeader indexes slots 0 to 4, so at least five
        // containers are needed.
        this.slotIcons = new List<SlotIcon>();

        for (int i = 0; i < selectHeroesContainer_RTs.Length; i++)
            this.slotIcons.Add(SlotIcon.Load(selectHeroesContainer_RTs[i]));

        this.heroName_Label1.text = targetHeroData.name;
        this.heroName_Label2.text = targetHeroData.name;
        this.elementIconImage.sprite = targetHeroData.elementIconSprite;

        this.heroCoin = UIHeroCoin.CreateAt(heroCoinContainer_RT);
        this.heroCoin.Setup(targetHeroData, true);
        this.heroCoin.ShowStars();

        selectionRT.gameObject.SetActive(true);
        detailRT.gameObject.SetActive(false);

        basicLevelInfoRT.gameObject.SetActive(true);
        resultLevelInfoRT.gameObject.SetActive(false);
    }

    void RefreshList()
    {
        // For a max-level target, heroes in the RACE_EXP group are left out. Otherwise every
        // GROUP_EAT_FOR_UPGRADE hero that passes isAbleToDisolve is offered.
        if (targetHeroData.isMaxLevel)
            heroDatas = Game.runtimeData.db.heroBagTable
            .FindAll(x =>
            {
                return x.IsMatchFilterGroup(HeroFilter.GROUP_EAT_FOR_UPGRADE) &&
                    !x.IsMatchFilterGroup(HeroFilter.RACE_EXP) &&
                    x.isAbleToDisolve;
            });
        else heroDatas = Game.runtimeData.db.heroBagTable
                .FindAll(x => { return x.IsMatchFilterGroup(HeroFilter.GROUP_EAT_FOR_UPGRADE) && x.isAbleToDisolve; });

        heroDatas = SortAndFilter.GetSortedHeroes(heroDatas, SortAndFilter.GetSavedOrdering(SortAndFilter.Type.HERO_UPGRADE), SortAndFilter.GetSavedFiltering(SortAndFilter.Type.HERO_UPGRADE));
    }

    void RefreshHeader()
    {
        // The preview uses only those selected IDs that are still present in the list; IDs missing
        // from heroDatas are ignored.
        var upgradePreviewData = targetHeroData.GetUpgradePreviewData(heroDatas.FindAll(x => { return selectedBagIds.Contains(x.bagID); }));

        // If the previewed level is at or above the hero's max level, the bar stays full.
        var percentage = 1f;

        if (upgradePreviewData.targetLevel < targetHeroData.maxLevel)
        {
            // This is the fraction of the way through the previewed level. For example, base 1000,
            // next 1500 and fed 1200 give (1200-1000)/(1500-1000) = 0.4.
            percentage = (float)(upgradePreviewData.targetFeedExp - upgradePreviewData.targetBaseExp) / (float)(upgradePreviewData.targetNextExp - upgradePreviewData.targetBaseExp);
            // A zero-width level range divides by zero and gives NaN or infinity; the bar is then
            // shown full.
            if (float.IsNaN(percentage) || float.IsInfinity(percentage)) percentage = 1f;
        }

        // This second bar is full only when the preview crosses into a higher level.
        expOverLevel_Image.fillAmount = upgradePreviewData.targetLevel > targetHeroData.level ? 1 : 0;
        expProgress_Image.fillAmount = percentage;

        heroLevelFrom_Label.text = targetHeroData.level.ToString();
        heroLevelTo_Label.text = upgradePreviewData.targetLevel.ToString();

        // No gain text is shown when nothing is fed or when the hero is already at max level.
        if (upgradePreviewData.totalFeedExp > 0 && !targetHeroData.isMaxLevel)
            exp_Label.text = "+" + upgradePreviewData.totalFeedExp.ToNumberString();
        else exp_Label.text = string.Empty;

        // If the preview reaches max level, the max marker replaces the level-up marker.
        if (upgradePreviewData.targetLevel >= targetHeroData.maxLevel)
        {
            levelMax_GO.SetActive(true);
            levelUp_GO.SetActive(false);
        }
        else
        {
            levelUp_GO.SetActive(targetHeroData.level < upgradePreviewData.targetLevel);
            levelMax_GO.SetActive(targetHeroData.isMaxLevel);
        }

        // With no level change, the arrow and target level are hidden, leaving only the current
        // level.
        if (upgradePreviewData.targetLevel == targetHeroData.level)
        {
            heroLevelArrow_GO.SetActive(false);
            heroLevelTo_Label.text = string.Empty;
        }
        else heroLevelArrow_GO.SetActive(true);

        // Header slots mirror the selection order. Unused slots get -1, and when Find returns no
        // hero, SetupHero shows that slot empty.
        SetupHero(selectedBagIds.Count > 0 ? selectedBagIds[0] : -1, slotIcons[0]);
        SetupHero(selectedBagIds.Count > 1 ? selectedBagIds[1] : -1, slotIcons[1]);
        SetupHero(selectedBagIds.Count > 2 ? selectedBagIds[2] : -1, slotIcons[2]);
        SetupHero(selectedBagIds.Count > 3 ? selectedBagIds[3] : -1, slotIcons[3]);
        SetupHero(selectedBagIds.Count > 4 ? selectedBagIds[4] : -1, slotIcons[4]);
    }

    void RefreshUI()
    {
        // The price comes from GetPowerUpPrice for the current selection count; isEnough later
        // decides the highlight.
        var cost = new UICurrencyData(UserAsset.Type.COIN, targetHeroData.GetPowerUpPrice(selectedBagIds.Count));
        this.cost_Label.text = cost.cost.ToNumberString();

        var datas = new List<UIHeroUpgrade_GridViewData>();
        foreach (var heroData in heroDatas)
            datas.Add(new UIHeroUpgrade_GridViewData(heroData, GetSelectedIndex, IsMaxSelection, OnSelectedHero));

        gridView.Refresh(datas.ToArray());
        // Shows the selection count against the limit.
        this.heroListContainer.SetCount(limit, selectedBagIds.Count);

        this.resetButton.interactable = selectedBagIds.Count > 0;
        this.actionButton.interactable = selectedBagIds.Count > 0;

        this.resetButtonMask.SetActive(!this.resetButton.interactable);
        this.actionButtonMask.SetActive(!this.actionButton.interactable);
        // The highlight needs both a non-empty selection and enough coins.
        this.actionButtonHighlightGO.SetActive(this.actionButton.interactable && cost.isEnough);
    }

    int GetSelectedIndex(int bagID)
    {
        return selectedBagIds.IndexOf(bagID);
    }

    bool IsMaxSelection()
    {
        return selectedBagIds.Count >= this.limit;
    }

    void SetupHero(int bagID, SlotIcon slotIcon)
    {
        var heroData = this.heroDatas.Find(x => { return x.bagID == bagID; });

        if (heroData != null)
        {
            var data = new SlotIconData(heroData)
                .SetIsAutoLongTapAction(true)
                .SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_1);

            slotIcon.Setup(data);
            slotIcon.SetOnClick(() => { OnSelectedHero(heroData); });
        }
        else
        {
            slotIcon.SetupEmpty();
        }
    }

    void OnSelectedHero(UIHeroData heroData)
    {
        // Heroes the target cannot eat are ignored, with no sound and no refresh.
        if (!targetHeroData.CanAteForUpgrade(heroData)) return;

        // Tapping toggles the hero. Removing one shifts later picks up one slot; a new hero is
        // appended only while fewer than five are chosen.
        if (selectedBagIds.Contains(heroData.bagID))
        {
            AudioController.Play("Sounds/SFX Master/ogg/UI/General/character_weapon_deselect");
            selectedBagIds.Remove(heroData.bagID);
        }
        else if (selectedBagIds.Count < 5)
        {
            AudioController.Play("Sounds/SFX Master/ogg/UI/General/character_weapon_select");
            selectedBagIds.Add(heroData.bagID);
        }

        // Any selection change resets the result animation and switches back to the selection view
        // with the basic level info.
        resultAnimation.SetBool("isPlay", false);

        selectionRT.gameObject.SetActive(true);
        detailRT.gameObject.SetActive(false);

        basicLevelInfoRT.gameObject.SetActive(true);        
        resultLevelInfoRT.gameObject.SetActive(false);

        RefreshHeader();
        RefreshUI();
    }

    public void OnClicked_Clear()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/character_weapon_deselect");
        // A new list replaces the old one. Grid cells still see it because they read the field
        // through delegates.
        this.selectedBagIds = new List<int>();
        RefreshHeader();
        RefreshUI();
    }

    public void OnClicked_Confirmed()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
        var cost = new UICurrencyData(UserAsset.Type.COIN, targetHeroData.GetPowerUpPrice(selectedBagIds.Count));

        // The coin check runs again here. With too few coins only a message is shown and no popup
        // opens.
        if (cost.isEnough)
        {
            // The selected heroes are captured now, so the request uses the selection as it stood
            // when OK was pressed.
            var selectedHeroDatas = heroDatas.FindAll(x => { return selectedBagIds.Contains(x.bagID); });
            var targetHeroSeverData = targetHeroData.heroServerData;
            var selectedHeroServerDatas = new List<BagHeroes>();

            foreach (var heroData in selectedHeroDatas)
                selectedHeroServerDatas.Add(heroData.heroServerData);

            var confirmation = this.Instantiate<UIHeroUpgrade_Confirmation>(confirmation_Prefab);
            confirmation.SetupAndShow(targetHeroData, selectedHeroDatas, () => { OnConfirmed(selectedHeroDatas, targetHeroSeverData, selectedHeroServerDatas); });
        }
        else
        {
            MainUIPopUpController.ShowSimple(cost.insufficientMessage);
        }
    }

    void OnConfirmed(List<UIHeroData> selectedHeroDatas, BagHeroes targetHeroSeverData, List<BagHeroes> selectedHeroServerDatas)
    {
        // When the request's callback receives the result data, it starts Play as a coroutine on
        // this page.
        new API.Hero.PowerUp(targetHeroData, selectedHeroDatas,
            (ProgressionResultServerData progressionResultServerData) =>
            {   
                base.StartCoroutine(Play(progressionResultServerData));
            }
        );
    }

    public override void OnClickBack()
    {
        // Back opens the hero bag page and passes the target's bag ID as its parameter.
        Game.mainUIController.PageShow(MainUIController.MainUIPage.HERO_BAG, parameters: new object[] { targetHeroData.bagID });
    }

    #endregion

    #region Methods (Override)
    void OnDestroy()
    {
        foreach (var slotIcon in slotIcons)
            slotIcon.Unload();
    }

    public override int GetLivClassroomGroupID()
    {
        return 15;
    }
    #endregion
  
    #region Methods (Private)
    public IEnumerator Play(ProgressionResultServerData progressionResultServerData)
    {
        // A popup hold is added here and removed as the last step, so the two calls bracket the
        // whole sequence.
        EventSystemManager.AddPopupHold(this);

        // fromHeroData is the object held before the request, and toHeroData is looked up again by
        // bag ID. Their difference drives every before-and-after display.
        var fromHeroData = targetHeroData;
        var toHeroData = Game.runtimeData.db.heroBagTable.FindByKey(targetHeroData.bagID);

        // Indexes 0 to 3 are HP, ATK, DEF and RCV, in the order valueControls were set up in
        // Setup. Indexes 4 and 5 are the boosted total and its maximum for the bonus control.
        var fromValues = new int[] { fromHeroData.modHp, fromHeroData.modAtk, fromHeroData.modDef, fromHeroData.modRcv, fromHeroData.totalBoosted, fromHeroData.totalBoostMax };
        var toValues = new int[] { toHeroData.modHp, toHeroData.modAtk, toHeroData.modDef, toHeroData.modRcv, toHeroData.totalBoosted, toHeroData.totalBoostMax };

        valueControls[0].Refresh(fromValues[0], toValues[0]);
        valueControls[1].Refresh(fromValues[1], toValues[1]);
        valueControls[2].Refresh(fromValues[2], toValues[2]);
        valueControls[3].Refresh(fromValues[3], toValues[3]);
        bonusControl.Refresh(fromValues[4], toValues[4], fromValues[5], toValues[5]);
        // The experience gain is rounded to a whole number for display; for example, 149.6 becomes
        // 150.
        levelControl.Refresh(fromHeroData, toHeroData, Mathf.RoundToInt(progressionResultServerData.expGain));

        actionPanel.SetActive(false);
        listCanvasGroup.alpha = 0.3f;

        basicLevelInfoRT.gameObject.SetActive(false);
        resultLevelInfoRT.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.3f);

        // Feed heroes break apart one by one in header slot order, 0.15 seconds apart. Selected
        // IDs no longer found in the list are skipped without a pause.
        for (int i = 0; i < selectedBagIds.Count; i++)
        {
            var heroData = heroDatas.Find(x => { return x.bagID == selectedBagIds[i]; });

            if (heroData != null)
            {
                slotIcons[i].PlayAnimation(SlotIcon.AnimationType.BREAK_DOWN);
                yield return new WaitForSeconds(0.15f);
            }
        }

        yield return new WaitForSeconds(1f);

        // The animator receives the result type as an integer and then starts the result effect.
        resultAnimation.SetInteger("successType", (int)progressionResultServerData.type);
        resultAnimation.SetBool("isPlay", true);

        AudioController.Play("Sounds/SFX Master/ogg/UI/2.0/UI_Hero_strengthen_AbsorbLight");

        //Wait for light ball hind the hero
        yield return new WaitForSeconds(1.2f);

        //Strength sound
        switch (progressionResultServerData.type)
        {
            case ProgressionResultServerData.ProgressionType.SUCCESS:
                AudioController.Play("Sounds/SFX Master/ogg/UI/2.0/UI_Hero_strengthen_normal");
                break;
            case ProgressionResultServerData.ProgressionType.BIG_SUCCESS:
                AudioController.Play("Sounds/SFX Master/ogg/UI/2.0/UI_Hero_strengthen_very_LightExplode");
                break;
            case ProgressionResultServerData.ProgressionType.SUPER_SUCCESS:
                AudioController.Play("Sounds/SFX Master/ogg/UI/2.0/UI_Hero_strengthen_super");
                break;
        }

        //Change to page 2
        selectionRT.gameObject.SetActive(false);
        detailRT.gameObject.SetActive(true);

        //Wait for hero image (delay feels nifty on iPad)
        yield return new WaitForSeconds(1.5f);

        //Play the numbers counting
        yield return StartCoroutine(levelControl.Play());

        foreach (var valueControl in valueControls)
            yield return StartCoroutine(valueControl.Play());

        yield return StartCoroutine(bonusControl.Play());

        //show buttons!!!
        yield return new WaitForSeconds(1f);

        // After the animation, the target is reloaded, the selection is cleared and the list is
        // rebuilt, so the page reflects the bag after the upgrade.
        targetHeroData = Game.runtimeData.db.heroBagTable.FindByKey(targetHeroData.bagID);
        this.selectedBagIds = new List<int>();

        heroDatas = Game.runtimeData.db.heroBagTable.FindAll(x => { return x.IsMatchFilterGroup(HeroFilter.GROUP_EAT_FOR_UPGRADE) && x.isAbleToDisolve; });

        RefreshList();
        RefreshHeader();
        RefreshUI();

        listCanvasGroup.alpha = 1f;
        actionPanel.SetActive(true);

        // One frame passes before the hold is released.
        yield return null;

        EventSystemManager.RemovePopupHold(this);
    }

    /// <summary>
    /// Shows a preview for a given feed list without a level transition. The starting label shows
    /// the previewed level, and the arrow, gain text and level-up marker are hidden.
    /// </summary>
    public void ShowHeroExpUp(List<UIHeroData> feedHeroDatas)
    {
        var upgradePreviewData = targetHeroData.GetUpgradePreviewData(feedHeroDatas);

        var percentage = 1f;

        if (upgradePreviewData.targetLevel < targetHeroData.maxLevel)
        {
            percentage = (float)(upgradePreviewData.targetFeedExp - upgradePreviewData.targetBaseExp) / (float)(upgradePreviewData.targetNextExp - upgradePreviewData.targetBaseExp);
            if (float.IsNaN(percentage) || float.IsInfinity(percentage)) percentage = 1f;
        }

        expOverLevel_Image.fillAmount = 0;
        expProgress_Image.fillAmount = percentage;

        heroLevelFrom_Label.text = upgradePreviewData.targetLevel.ToString();
        heroLevelTo_Label.text = string.Empty;
        exp_Label.text = string.Empty;

        levelUp_GO.SetActive(false);
        levelMax_GO.SetActive(targetHeroData.isMaxLevel);
        heroLevelArrow_GO.SetActive(false);
    }
    #endregion
}
