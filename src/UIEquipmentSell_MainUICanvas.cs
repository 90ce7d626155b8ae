/*
 * Lists the equipment bag for selling several items at once. Setup wires the list container's
 * callbacks, builds the grid, restores the stored scroll position and loads the list.
 * selectedBagIDs is the shared state: every grid cell reads it through an index lookup, and
 * RefreshUI reads it for the count, total price and button states. A sale captures the picks and
 * asks for confirmation before sending them. On success it clears the picks and reloads the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Equipment sell page: the bag sorted by the saved order, several items picked at once (only
/// sellable ones), the coins they give, and the sale after a confirmation.
/// </summary>
public class UIEquipmentSell_MainUICanvas : MainUICanvas
{
	public GameObject gridViewObjectPrefab;
	public RectTransform equipmentListContainer_RT;
	private EquipmentListContainer equipmentListContainer;
	private GridView<UIEquipmentSell_GridViewData, UIEquipmentSell_GridViewObject> gridView;

	public GameObject sellConfirmation_Prefab;
	public Text price_Label;
	public Text selectedCount_Label;
	public Button sell_Button;
	public Button clear_Button;

	private List<UIEquipmentData> equipments = new List<UIEquipmentData>();
	private List<int> selectedBagIDs = new List<int>();

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting("EQUIPMENT_ACTION_SELL");
	}

	public override void Setup()
	{
		equipmentListContainer = EquipmentListContainer.Get(equipmentListContainer_RT);
		equipmentListContainer.Setup(SortAndFilter.Type.EQUIP,
			refreshSortingCallback: () => RefreshList(),
			updateListCallback: () =>
			{
				// Replacing the list is enough, because each cell's lookup reads the field on
				// every call.
				selectedBagIDs = new List<int>();
				RefreshList();
			},
			sellCallback: bagID => OnSelected(Game.runtimeData.db.equipmentBagTable.FindByKey(bagID)),
			updateCardCallback: bagID => gridView.UpdateAll());

		var gridViewSetting = GridViewPreset.GetPreset(GridViewPreset.Type.EQUIPMENT_BASIC, gridViewObjectPrefab, equipmentListContainer.container);
		// Keeps storedScrollPosition current so a later Setup reopens the page where it was left.
		gridViewSetting.SetOnPositionUpdate((np, ap) => storedScrollPosition = np);
		gridViewSetting.objectsPaddingY = 10;
		gridView = new GridView<UIEquipmentSell_GridViewData, UIEquipmentSell_GridViewObject>(gridViewSetting);

		sell_Button.onClick.AddListener(OnClicked_Sell);
		clear_Button.onClick.AddListener(OnClicked_Clear);

		RefreshList(storedScrollPosition);

		base.Setup();
	}

	private void RefreshList(float? position = null)
	{
		equipments = SortAndFilter.GetSortedEquipments(Game.runtimeData.db.equipmentBagTable.dataList, SortAndFilter.GetSavedOrdering(SortAndFilter.Type.EQUIP));
		// Picks that left the bag are dropped.
		selectedBagIDs.RemoveAll(id => !equipments.Exists(x => x.bagID == id));

		var datas = new List<UIEquipmentSell_GridViewData>();
		foreach (var equipment in equipments)
		{
			// The lookup gives the item's place in pick order, or -1 when it is not picked.
			datas.Add(new UIEquipmentSell_GridViewData(equipment, bagID => selectedBagIDs.IndexOf(bagID), OnSelected));
		}
		// Only the first load from Setup passes a position; later reloads from callbacks and sales
		// pass none.
		if (position.HasValue)
		{
			gridView.Setup(datas.ToArray(), position.Value);
		}
		else
		{
			gridView.Refresh(datas.ToArray());
		}

		equipmentListContainer.SetCount((int)GlobalData.GetInstance().playerProfile.equipSlot, ServerConnection.GetInstance().NumberOfEquips());
		RefreshUI();
	}

	private List<UIEquipmentData> selectedEquipments
	{
		// Follows the sorted bag order, not pick order, and lists each picked item once.
		get { return equipments.FindAll(x => selectedBagIDs.Contains(x.bagID)); }
	}

	private void RefreshUI()
	{
		int price = 0;
		foreach (var equipment in selectedEquipments)
		{
			// Example: picks worth 100 and 250 coins show 350.
			price += equipment.sellPrice;
		}
		price_Label.text = price.ToNumberString();
		selectedCount_Label.text = selectedBagIDs.Count.ToString();
		sell_Button.interactable = selectedBagIDs.Count > 0;
		clear_Button.interactable = selectedBagIDs.Count > 0;
	}

	/// <summary>
	/// Tapping picks or unpicks; favourited or worn items cannot be picked.
	/// </summary>
	private void OnSelected(UIEquipmentData equipmentData)
	{
		if (equipmentData == null)
		{
			return;
		}
		if (selectedBagIDs.Contains(equipmentData.bagID))
		{
			AudioController.Play("Sounds/SFX Master/ogg/UI/General/character_weapon_deselect");
			selectedBagIDs.Remove(equipmentData.bagID);
		}
		else if (equipmentData.canSell)
		{
			AudioController.Play("Sounds/SFX Master/ogg/UI/General/character_weapon_select");
			selectedBagIDs.Add(equipmentData.bagID);
		}
		// Every cell is redrawn because removing one pick shifts the others. With picks 7, 3, 9,
		// unpicking 7 moves 3 to index 0 and 9 to index 1.
		gridView.UpdateAll();
		RefreshUI();
	}

	public void OnClicked_Clear()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/character_weapon_deselect");
		selectedBagIDs = new List<int>();
		gridView.UpdateAll();
		RefreshUI();
	}

	public void OnClicked_Sell()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		// Taken now, so the sale sends the items picked at click time even if the picks change
		// while the confirmation is open.
		var toSell = selectedEquipments;
		if (toSell.Count == 0)
		{
			return;
		}
		var confirmation = Instantiate<UIEquipmentSell_Confirmation>(sellConfirmation_Prefab);
		confirmation.SetupAndShow(toSell, () =>
		{
			new API.Equipment.Sell(toSell, () =>
			{
				AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_buy_sell_button");
				// Runs only after the sale succeeds. The picks are emptied before the reload so no
				// sold item stays selected.
				selectedBagIDs = new List<int>();
				RefreshList();
			});
		});
	}

	public override void OnClickBack()
	{
		Game.mainUIController.PageShow(MainUIController.MainUIPage.EQUIPMENT_BAG);
	}
}
