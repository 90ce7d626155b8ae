/*
 * Cell data for one bag item. The slot icon data is built once with level and information forced
 * visible, and GetSelectedBagID reads the page's current selection each time a cell redraws.
 */
using System;
using UnityEngine;

public class UIEquipmentBag_GridViewData : GridViewData
{
	public SlotIconData slotIconData;

	public UIEquipmentData equipmentData { get; private set; }
	public Action<UIEquipmentData> onSelected { get; private set; }
	public Func<int> GetSelectedBagID {get; private set;}

	public UIEquipmentBag_GridViewData(UIEquipmentData equipmentData, Action<UIEquipmentData> onSelected,
		Func<int> GetSelectedBagID)
	{
		this.equipmentData = equipmentData;
		this.onSelected = onSelected;
		this.GetSelectedBagID = GetSelectedBagID;

		slotIconData = new SlotIconData(equipmentData, isForceShowLevel: true,
				isForceShowInformation: true);
	}
}
