/*
 * Shows the player's heroes in a grid inside a hero list container, whose sort and filter controls
 * call RefreshList again. Setup builds the container first, then the grid in its content area,
 * then runs the first refresh. Each refresh reads the whole hero bag, sorts and filters it with
 * the saved HERO_UPGRADE settings, and shows how many heroes are listed against the player's hero
 * slots.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hero bag page: the player's heroes in a hero list, drawn as the upgrade page draws its
/// list. A tap opens the upgrade page of that hero, whose back returns here.
/// </summary>
public class UIHeroBag_MainUICanvas : MainUICanvas
{
	public GameObject gridViewObjectPrefab;
	public GridView<UIHeroUpgrade_GridViewData, UIHeroUpgrade_GridViewObject> gridView;

	public RectTransform heroListContainer_RT;
	HeroListContainer heroListContainer;

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting("TITLE_HERO_BAG");
	}

	public override void Setup()
	{
		heroListContainer = HeroListContainer.Get(heroListContainer_RT);
		heroListContainer.Setup(SortAndFilter.Type.HERO_UPGRADE, RefreshList);
		// The grid is placed in the container's content area, so the container must exist first.
		gridView = new GridView<UIHeroUpgrade_GridViewData, UIHeroUpgrade_GridViewObject>(GridViewPreset.GetPreset(GridViewPreset.Type.HERO_BASIC, gridViewObjectPrefab, heroListContainer.container));
		RefreshList();
		base.Setup();
	}

	void RefreshList()
	{
		List<UIHeroData> heroDatas = SortAndFilter.GetSortedHeroes(Game.runtimeData.db.heroBagTable.FindAll(x => true), SortAndFilter.GetSavedOrdering(SortAndFilter.Type.HERO_UPGRADE), SortAndFilter.GetSavedFiltering(SortAndFilter.Type.HERO_UPGRADE));
		List<UIHeroUpgrade_GridViewData> datas = new List<UIHeroUpgrade_GridViewData>();
		foreach (UIHeroData heroData in heroDatas)
			datas.Add(new UIHeroUpgrade_GridViewData(heroData, bagID => -1, () => false, OnSelectedHero));
		gridView.Refresh(datas.ToArray());
		// Receives the slot limit and the filtered count, for example 40 slots and 12 listed
		// heroes.
		heroListContainer.SetCount(GlobalData.GetInstance().playerProfile.heroSlot, heroDatas.Count);
	}

	void OnSelectedHero(UIHeroData heroData)
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		// The hero's bagID is passed as the page parameter.
		Game.mainUIController.PageShow(MainUIController.MainUIPage.HERO_UPGRADE, heroData.bagID);
	}
}
