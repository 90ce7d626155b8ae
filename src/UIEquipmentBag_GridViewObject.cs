/*
 * Draws one bag cell. The slot icon is loaded on the first refresh and reused after that, and it
 * is dimmed while some other item is selected. Taps report the item, and long taps open its
 * inventory popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIEquipmentBag_GridViewObject : GridViewObject
{
	private SlotIcon slotIcon;

	public RectTransform slotIconContainer_RT;

	protected override void Refresh(GridViewData gridViewData)
	{
		var data = (UIEquipmentBag_GridViewData)gridViewData;

		if (slotIcon == null)
		{
			slotIcon = SlotIcon.Load(slotIconContainer_RT);
		}
			
		SlotIcon.VisibleType visibleType = SlotIcon.VisibleType.NORMAL;
		var selectedBagID = data.GetSelectedBagID();

		// A negative id means nothing is selected, so every cell stays normal.
		if (selectedBagID >= 0 &&
			selectedBagID != data.equipmentData.bagID)
		{
			visibleType = SlotIcon.VisibleType.DIM;
		}

		data.slotIconData.SetVisibleType(visibleType);
		slotIcon.Setup(data.slotIconData);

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
