using System;

/// <summary>
/// Cell of the equipment sell grid; whether it is picked is read through the delegate on every
/// redraw.
/// </summary>
public class UIEquipmentSell_GridViewData : GridViewData
{
	public UIEquipmentData equipmentData { get; private set; }
	public Func<int, int> GetSelectedIndex { get; private set; }
	public Action<UIEquipmentData> onSelected { get; private set; }

	public UIEquipmentSell_GridViewData(UIEquipmentData equipmentData, Func<int, int> GetSelectedIndex, Action<UIEquipmentData> onSelected)
	{
		this.equipmentData = equipmentData;
		this.GetSelectedIndex = GetSelectedIndex;
		this.onSelected = onSelected;
	}
}
