using UnityEngine;

/// <summary>
/// Cell of the equipment sell grid: picked items show their pick number; items that cannot be
/// sold (favourited or worn) are dark.
/// </summary>
public class UIEquipmentSell_GridViewObject : GridViewObject
{
	public RectTransform slotIconContainer_RT;

	private SlotIcon slotIcon;

	protected override void Refresh(GridViewData gridViewData)
	{
		var data = (UIEquipmentSell_GridViewData)gridViewData;

		if (slotIcon == null)
		{
			slotIcon = SlotIcon.Load(slotIconContainer_RT);
		}

		var selectedIndex = data.GetSelectedIndex(data.equipmentData.bagID);
		slotIcon.Setup(new SlotIconData(data.equipmentData, true, true)
			.SetSelection(selectedIndex + 1)
			.SetVisibleType(data.equipmentData.canSell ? SlotIcon.VisibleType.NORMAL : SlotIcon.VisibleType.DARK));
		slotIcon.SetOnClick(() => data.onSelected(data.equipmentData));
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
