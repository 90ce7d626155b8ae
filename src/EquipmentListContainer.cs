using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frame around the equipment bag's grid: the list mode tabs (all, can fuse, can merge), the sort
/// button, the bag count against the slot limit, and the actions on the selected equipment
/// (favourite toggle, sell). It calls back to the page, which owns the list.
/// </summary>
public class EquipmentListContainer : iMono
{
	public RectTransform container;
	public Text count_Label;
	public Button sort_Button;
	public Text sort_Label;

	public Button modeAll_Button;
	public Button modeFuse_Button;
	public Button modeMerge_Button;
	public GameObject modeAllSelected_GO;
	public GameObject modeFuseSelected_GO;
	public GameObject modeMergeSelected_GO;

	public Button favourite_Button;
	public GameObject favouriteOn_GO;
	public Button sell_Button;

	public SortAndFilter.Type type { get; private set; }

	public UIEquipmentData selectedEquipment { get; private set; }

	private Action refreshSortingCallback;
	private Action updateListCallback;
	private Action<int> sellCallback;
	private Action<int> updateCardCallback;

	private bool isButtonWired;

	/// <summary>
	/// The list frame held by the given object.
	/// </summary>
	public static EquipmentListContainer Get(RectTransform equipmentListContainer_RT)
	{
		EquipmentListContainer listContainer = equipmentListContainer_RT.GetComponent<EquipmentListContainer>();
		if (listContainer == null)
		{
			listContainer = equipmentListContainer_RT.gameObject.AddComponent<EquipmentListContainer>();
		}
		return listContainer;
	}

	/// <summary>
	/// refreshSortingCallback: the order changed. updateListCallback: the list mode changed.
	/// sellCallback: sell the selected bag id. updateCardCallback: the selected bag id's
	/// favourite mark changed.
	/// </summary>
	public void Setup(SortAndFilter.Type type, Action refreshSortingCallback, Action updateListCallback, Action<int> sellCallback, Action<int> updateCardCallback)
	{
		this.type = type;
		this.refreshSortingCallback = refreshSortingCallback;
		this.updateListCallback = updateListCallback;
		this.sellCallback = sellCallback;
		this.updateCardCallback = updateCardCallback;

		if (!isButtonWired)
		{
			isButtonWired = true;
			sort_Button.onClick.AddListener(OnClicked_Sort);
			modeAll_Button.onClick.AddListener(OnClicked_ModeAll);
			modeFuse_Button.onClick.AddListener(OnClicked_ModeFuse);
			modeMerge_Button.onClick.AddListener(OnClicked_ModeMerge);
			favourite_Button.onClick.AddListener(OnClicked_Favourite);
			sell_Button.onClick.AddListener(OnClicked_Sell);
		}

		sort_Label.text = SortAndFilter.GetOrderingText(SortAndFilter.GetSavedOrdering(type));
		RefreshMode();
		SelectEquipment(null);
	}

	/// <summary>
	/// The equipment the actions apply to (null: none, actions off).
	/// </summary>
	public void SelectEquipment(UIEquipmentData equipmentData)
	{
		selectedEquipment = equipmentData;
		favourite_Button.interactable = equipmentData != null;
		favouriteOn_GO.SetActive(equipmentData != null && equipmentData.isFavourited);
		// Favourited or worn equipments cannot be sold.
		sell_Button.interactable = equipmentData != null && equipmentData.canSell;
	}

	/// <summary>
	/// Shows "count/max" of the bag.
	/// </summary>
	public void SetCount(int max, int count)
	{
		count_Label.text = count + "/" + max;
		count_Label.color = count > max ? Color.red : Color.white;
	}

	private void RefreshMode()
	{
		EquipmentBagMode mode = Game.runtimeData.equipmentBagMode;
		modeAllSelected_GO.SetActive(mode == EquipmentBagMode.ALL_EQUIPMENTS);
		modeFuseSelected_GO.SetActive(mode == EquipmentBagMode.CAN_FUSE);
		modeMergeSelected_GO.SetActive(mode == EquipmentBagMode.CAN_MERGE);
	}

	private void SwitchMode(EquipmentBagMode mode)
	{
		if (Game.runtimeData.equipmentBagMode == mode)
		{
			return;
		}
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/stage_stage_toggle");
		Game.runtimeData.equipmentBagMode = mode;
		RefreshMode();
		if (updateListCallback != null)
		{
			updateListCallback();
		}
	}

	public void OnClicked_ModeAll()
	{
		SwitchMode(EquipmentBagMode.ALL_EQUIPMENTS);
	}

	public void OnClicked_ModeFuse()
	{
		SwitchMode(EquipmentBagMode.CAN_FUSE);
	}

	public void OnClicked_ModeMerge()
	{
		SwitchMode(EquipmentBagMode.CAN_MERGE);
	}

	public void OnClicked_Sort()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		MainUIConfig.GetInstance().GetSortingPopup().SetupAndShow(new MainUISortingPopup.Setting(type, (haveUpdate, order, filter) =>
		{
			sort_Label.text = SortAndFilter.GetOrderingText(order);
			if (haveUpdate && refreshSortingCallback != null)
			{
				refreshSortingCallback();
			}
		}));
	}

	/// <summary>
	/// Toggles the selected equipment's favourite mark locally; the page sends the favourites
	/// when it is left.
	/// </summary>
	public void OnClicked_Favourite()
	{
		if (selectedEquipment == null)
		{
			return;
		}
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		selectedEquipment.isModifiedFavourited = !selectedEquipment.isModifiedFavourited;
		SelectEquipment(selectedEquipment);
		if (updateCardCallback != null)
		{
			updateCardCallback(selectedEquipment.bagID);
		}
	}

	public void OnClicked_Sell()
	{
		if (selectedEquipment == null || !selectedEquipment.canSell)
		{
			return;
		}
		if (sellCallback != null)
		{
			sellCallback(selectedEquipment.bagID);
		}
	}
}
