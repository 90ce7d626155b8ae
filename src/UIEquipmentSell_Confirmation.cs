using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// Confirmation popup listing the equipments to sell and the coins they give; the confirm
/// callback runs only after the popup has been dismissed.
/// </summary>
public class UIEquipmentSell_Confirmation : MainUIPopUp
{
	public RectTransform slotIconsContainer_RT;
	public Text price_Label;

	List<SlotIcon> slotIcons = new List<SlotIcon>();

	public void SetupAndShow(List<UIEquipmentData> equipmentDatas, Action onConfirmed)
	{
		int price = 0;
		foreach (var equipmentData in equipmentDatas)
		{
			price += equipmentData.sellPrice;

			var slotIcon = SlotIcon.Load(slotIconsContainer_RT);
			slotIcon.Setup(new SlotIconData(equipmentData, true, false).SetIsAutoLongTapAction(false));
			slotIcons.Add(slotIcon);
		}
		price_Label.text = price.ToNumberString();

		var button1 = new MainUIGeneralPopup_ButtonData("CANCEL", () => { Unregister(); }, true)
			.SetBackAction(true)
			.SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK);

		var button2 = new MainUIGeneralPopup_ButtonData("OK", () =>
		{
			onAfterDismiss += () => { onConfirmed(); };
			Unregister();
		});

		SetupButton(button1, button2);

		Register();
	}

	void OnDestroy()
	{
		slotIcons.UnloadAll();
	}
}
