/*
 * Cell data for the fusion selection grid: the item, a getter that returns the current fusion
 * state when called, and the callback raised when the item is chosen.
 */
using System;

public class UIEquipFuseSelection_GridViewData : GridViewData
{
	public UIEquipmentData equipmentData { get; private set; }
	public Func<UIEquipFuseData> GetCurrentFuseData { get; private set; }
	public Action<UIEquipmentData> onEquipmentSelect { get; private set; }

	public UIEquipFuseSelection_GridViewData (UIEquipmentData equipmentData,
		Func<UIEquipFuseData> GetCurrentFuseData,
		Action<UIEquipmentData> onEquipmentSelect)
	{
		this.equipmentData = equipmentData;
		this.GetCurrentFuseData = GetCurrentFuseData;
		this.onEquipmentSelect = onEquipmentSelect;
	}
}
