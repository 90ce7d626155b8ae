/*
 * Supplies one hero cell of the upgrade grid. The data object carries the hero plus callbacks from
 * the owning page, and the view object turns them into a slot icon that shows selection order,
 * dims the hero when it fails the saved filter, and darkens it once the selection limit is
 * reached. Clicking the icon passes the hero back through the onSelected callback.
 */
using UnityEngine;
using System;

public class UIHeroUpgrade_GridViewData : GridViewData
{
    #region Variables (Properties)
    public UIHeroData heroData { get; private set; }
    public Action<UIHeroData> onSelected { get; private set; }
    public Func<int, int> GetSelectedIndex { get; private set; }
    public Func<bool> IsMaxSelection { get; private set; }
    #endregion

    #region Constructor
    public UIHeroUpgrade_GridViewData(UIHeroData heroData, Func<int, int> GetSelectedIndex, Func<bool> IsMaxSelection, Action<UIHeroData> onSelected)
    {
        this.heroData = heroData;
        this.onSelected = onSelected;
        this.GetSelectedIndex = GetSelectedIndex;
        this.IsMaxSelection = IsMaxSelection;
    }
    #endregion
}

public class UIHeroUpgrade_GridViewObject : GridViewObject
{
    #region Variables (Public)
    public RectTransform slotIconContainer_RT;
    #endregion

    #region Variables (Private)
    SlotIcon slotIcon;
    #endregion

    #region Methods (Override)
    protected override void Refresh(GridViewData gridViewData)
    {
        var data = (UIHeroUpgrade_GridViewData)gridViewData;

        // The icon is created on the first refresh and reused on later refreshes, so each cell
        // holds one icon.
        if (slotIcon == null)
            slotIcon = SlotIcon.Load(slotIconContainer_RT);

        // A negative index means the hero is not selected. Otherwise SetSelection gets the 1-based
        // position: index 0 shows as 1, and -1 becomes 0.
        var selectedIndex = data.GetSelectedIndex.Invoke(data.heroData.bagID);

        var isSelected = selectedIndex >= 0;
        var valueType = SortAndFilter.GetHeroIconValueType(SortAndFilter.Type.HERO_UPGRADE);

        var visibleType = SlotIcon.VisibleType.NORMAL;
        if (!data.heroData.IsMatchFilter(SortAndFilter.GetSavedFiltering(SortAndFilter.Type.HERO_UPGRADE)))
            visibleType = SlotIcon.VisibleType.DIM;

        // Once the limit is reached, heroes not yet selected are drawn dark; this
        // overrides the dim look from the filter.
        if (!isSelected && data.IsMaxSelection.Invoke())
            visibleType = SlotIcon.VisibleType.DARK;

        slotIcon.Setup(new SlotIconData(data.heroData, true, true)
            .SetIsAutoLongTapAction(true)
            .SetHeroLayoutType(SlotIcon.HeroLayoutType.FULL_INFO_1)
            .SetHeroValueType(valueType)
            .SetSelection(selectedIndex + 1)
            .SetVisibleType(visibleType)
        );

        slotIcon.SetOnClick(() => { data.onSelected.Invoke(data.heroData); });
    }

    public void OnDestroy()
    {
        if (slotIcon != null)
            slotIcon.Unload();
    }
    #endregion
}
