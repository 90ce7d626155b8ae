/*
 * Equipment bag page. Setup reads an optional preselected bag id, wires the list container's
 * callbacks, builds the grid, fills the list for the current bag mode, and draws the grid and the
 * action panel. The selection is one bag id, read by the grid cells through a getter and by the
 * action panel; after it changes, RefreshActionPanel and gridView.UpdateAll must both run so that
 * the dimming follows. On leaving the page, changed favourite flags are sent before navigation
 * goes on.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIEquipmentBag_MainUICanvas : MainUICanvas
{
	public GameObject gridViewObjectPrefab;
	public GridView<UIEquipmentBag_GridViewData, UIEquipmentBag_GridViewObject> gridView;

	public RectTransform equipmentListContainer_RT;
	private EquipmentListContainer equipmentListContainer;

	public UIEquipmentBag_ActionPanel actionPanel;

	public GameObject sellConfirmation_Prefab;

	private List<UIEquipmentData> equipments = new List<UIEquipmentData>();
	/// <summary>
	/// -1 means that nothing is selected.
	/// </summary>
	private int selectedBagID = -1;

	public override MainUITitleBar.Setting SetupTitleBar ()
	{
		return new MainUITitleBar.Setting("TITLE_EQUIP_BAG");
	}

	public override void OnClickBack ()
	{
		// Back first clears an existing selection and redraws the page; only when nothing is
		// selected does it leave for the main page.
		if (selectedBagID > 0) {
			selectedBagID = -1;
			RefreshActionPanel ();
			gridView.UpdateAll ();
		} else {
			Game.mainUIController.PageShow(MainUIController.MainUIPage.MAIN);
		}
	}

	public override void Setup ()
	{
		// The page parameter can preselect an item. Zero or a negative value leaves nothing
		// selected.
		int selectedBagID = GetParameter<int> ();

		if (selectedBagID > 0) {
			this.selectedBagID = selectedBagID;
		}

		equipmentListContainer = EquipmentListContainer.Get (equipmentListContainer_RT);

		equipmentListContainer.Setup (SortAndFilter.Type.EQUIP,
			refreshSortingCallback: () => RefreshUI (isRefreshSorting: true),
			updateListCallback: () => {
				// After the list changes, the selection is dropped and the list is rebuilt from
				// the database before it is sorted again.
				this.selectedBagID = -1;
				UpdateList ();
				RefreshActionPanel ();
				RefreshUI (isRefreshSorting: true);
			},
			sellCallback: (int bagID) => OnClicked_SellSingle (bagID),
			updateCardCallback: (int bagID) => {
				// Redraws only the cell holding this bag id, and only if that cell's object
				// currently exists.
				var data = gridView.GetCurrentDatas().ToList().Find (x => x.equipmentData.bagID==bagID);
				if (data != null)
				{
					var obj = gridView.GetCurrentObjectByIndex(data.gridViewIndex);
					if (obj != null)
					{
						obj.UpdateContent();
					}
				}
			}
		);

		var gridViewSetting = GridViewPreset.GetPreset (GridViewPreset.Type.EQUIPMENT_BASIC,
			                      gridViewObjectPrefab, equipmentListContainer.container);

		// Keeps the scroll position so that RefreshUI can rebuild the grid at the same place.
		gridViewSetting.SetOnPositionUpdate ((np, ap) => storedScrollPosition = np);

		gridViewSetting.objectsPaddingY = 10;

		gridView = new GridView<UIEquipmentBag_GridViewData, UIEquipmentBag_GridViewObject> (gridViewSetting);

		// UpdateList must run before RefreshUI, which sorts and draws the list, and
		// actionPanel.Setup must run before RefreshActionPanel, which fills the panel.
		UpdateList ();

		actionPanel.Setup ();

		RefreshUI (true);
		RefreshActionPanel ();

		base.Setup ();
	}

	private void OnSelectedEquipment (UIEquipmentData equipmentData)
	{
		// Tapping the selected item again deselects it, and any other tap selects that item.
		if (selectedBagID == equipmentData.bagID)
		{
			AudioController.Play ("Sounds/SFX Master/ogg/UI/General/character_weapon_deselect");

			selectedBagID = -1;

			RefreshActionPanel ();
		} else
		{
			AudioController.Play ("Sounds/SFX Master/ogg/UI/General/character_weapon_select");

			selectedBagID = equipmentData.bagID;
			RefreshActionPanel ();
		}

		gridView.UpdateAll ();
	}

	private void UpdateList()
	{
		equipments = new List<UIEquipmentData> ();

		// Any other mode leaves the list empty.
		if(Game.runtimeData.equipmentBagMode == EquipmentBagMode.ALL_EQUIPMENTS)
		{
			foreach(UIEquipmentData equipment in Game.runtimeData.db.equipmentBagTable.dataList)
			{
				equipments.Add (equipment);
			}
		}
		else if(Game.runtimeData.equipmentBagMode == EquipmentBagMode.CAN_FUSE)
		{
			List<UIEquipmentData> targetEquipments = new List<UIEquipmentData>();

			// Candidates include wildcards, but only non-wildcards are listed, and only when some
			// candidate can fuse with them.
			List<UIEquipmentData> candidates = new List<UIEquipmentData>();

			foreach(UIEquipmentData equipment in Game.runtimeData.db.equipmentBagTable.dataList)
			{
				if (!equipment.isWildCard)
				{
					targetEquipments.Add(equipment);
				}

				candidates.Add (equipment);
			}

			foreach(var targetEquipment in targetEquipments)
			{
				if (targetEquipment.CanFuseWith(candidates))
				{
					equipments.Add (targetEquipment);
				}
			}
		}
		else if(Game.runtimeData.equipmentBagMode == EquipmentBagMode.CAN_MERGE)
		{
			foreach(UIEquipmentData equipment in Game.runtimeData.db.equipmentBagTable.dataList)
			{
				if(equipment.haveMerge)
				{
					equipments.Add(equipment);
				}
			}
		}
	}

	private void RefreshActionPanel()
	{
		// Null when nothing is selected or the selected item is not in the filtered list; the
		// panel then shows its description.
		var equipmentData = equipments.Find (x => x.bagID == selectedBagID);

		equipmentListContainer.SelectEquipment (equipmentData);
		actionPanel.Refresh (equipmentData);
	}

	private void RefreshUI(bool isRefreshSorting = false)
	{
		if (isRefreshSorting)
		{
			equipments = SortAndFilter.GetSortedEquipments(equipments, SortAndFilter.GetSavedOrdering(SortAndFilter.Type.EQUIP));
		}

		var gridViewDataList = new List<UIEquipmentBag_GridViewData> ();
		foreach (var equipment in equipments)
		{
			// Each cell reads selectedBagID through the lambda, so it sees the value at draw time.
			gridViewDataList.Add (new UIEquipmentBag_GridViewData (equipment, OnSelectedEquipment, () => selectedBagID)
			);
		}

		gridView.Setup (gridViewDataList.ToArray (), storedScrollPosition);

		equipmentListContainer.SetCount ((int)GlobalData.GetInstance ().playerProfile.equipSlot,
			ServerConnection.GetInstance ().NumberOfEquips ());
	}

	public override bool ShouldDismiss (MainUIController.MainUIPage nextCanvasId, params object[] parameters)
	{
		// When any favourite flag was changed, the full set of favourited items is sent. Returning
		// false holds the current page, and the server callback clears the list and issues the
		// same navigation again.
		var favoriteEquipments = Game.runtimeData.db.equipmentBagTable.dataList.FindAll(x => x.isModifiedFavourited);
		if(favoriteEquipments != null && favoriteEquipments.Count > 0)
		{
			new API.Equipment.Favourite(
				Game.runtimeData.db.equipmentBagTable.dataList.FindAll(x => {
					return x.isFavourited;
				}),
				() => {
					equipments = new List<UIEquipmentData>();
					Game.mainUIController.PageShow(nextCanvasId, parameters);
				}
			);

			return false;
		}
		else
		{
			return base.ShouldDismiss(nextCanvasId, parameters);
		}
	}

	public void OnClicked_Sell()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
	
		Game.mainUIController.PageShow(MainUIController.MainUIPage.EQUIPMENT_SELL);
	}

	private void OnClicked_SellSingle(int bagID)
	{
		var data = Game.runtimeData.db.equipmentBagTable.FindByKey(bagID);

		if(data != null)
		{
			// The sale runs only after confirmation. On success the selection is cleared and the
			// list, the panel and the grid are rebuilt.
			var confirmation = this.Instantiate<UIEquipmentSell_Confirmation>(sellConfirmation_Prefab);
			confirmation.SetupAndShow(
				new List<UIEquipmentData>{ data },
				() => {
					new API.Equipment.Sell(
						new List<UIEquipmentData>{ data },
						() => {
					AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_buy_sell_button");

							selectedBagID = -1;
							UpdateList();
							RefreshActionPanel();
							RefreshUI(isRefreshSorting: true);
						}
					);
				}
			);
		}
	}

	public override int GetLivClassroomGroupID ()
	{
		return 19;
	}
}
