using UnityEngine;

/// <summary>
/// Cell of the fuse page's equipment grid. The selection is read from the current fuse plan on
/// every refresh: the step's target is marked 1 and its material 2; while a step is open, items
/// that cannot be fused into its target are dimmed; with no step open, wild cards (never a
/// target) are dimmed.
/// </summary>
public class UIEquipFuseSelection_GridViewObject : GridViewObject
{
	public RectTransform slotIconContainer_RT;

	private SlotIcon slotIcon;

	protected override void Refresh(GridViewData gridViewData)
	{
		var data = (UIEquipFuseSelection_GridViewData)gridViewData;
		var fuseData = data.GetCurrentFuseData();
		var equipment = data.equipmentData;

		if (slotIcon == null)
		{
			slotIcon = SlotIcon.Load(slotIconContainer_RT);
		}

		int selection = 0;
		var visibleType = SlotIcon.VisibleType.NORMAL;
		if (fuseData.haveCurrentHistory)
		{
			var history = fuseData.currentHistory;
			if (history.equipA.bagID == equipment.bagID)
			{
				selection = 1;
			}
			else if (history.equipB != null && history.equipB.bagID == equipment.bagID)
			{
				selection = 2;
			}
			else if (!history.equipA.CanFuseWith(equipment))
			{
				visibleType = SlotIcon.VisibleType.DIM;
			}
		}
		else if (equipment.isWildCard || equipment.isMaxLevel)
		{
			visibleType = SlotIcon.VisibleType.DIM;
		}

		slotIcon.Setup(new SlotIconData(equipment, true, true)
			.SetSelection(selection)
			.SetVisibleType(visibleType));
		slotIcon.SetOnClick(() => data.onEquipmentSelect(equipment));
		slotIcon.SetOnLongTapAsEquipmentIcon(UIEquipmentPopup.Mode.INVENTORY, false);
	}

	public void OnDestroy()
	{
		if (slotIcon != null)
		{
			slotIcon.Unload();
		}
	}
}
