/*
 * Builds one toggle per ordering that SortAndFilter offers and, when the list type supports
 * filtering, one toggle per entry of filterOptions. Each toggle starts from the saved choice. The
 * order toggles act as a single choice through SelectOrder, while the filter toggles add or remove
 * flags through SetFilter. OK calls Apply, which saves both choices and queues onClosed to run
 * after dismissal; the back button leaves the saved values unchanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sorting popup of a list: one toggle button per ordering the list offers and, for hero
/// lists, one per hero filter. Choices are saved (SortAndFilter) when OK is pressed; the setting's
/// callback then gets whether anything changed, the order and the filter.
/// </summary>
public class MainUISortingPopup : MainUIPopUp
{
	public class Setting
	{
		public SortAndFilter.Type type;
		public Action<bool, UIDefine.ListOrder, HeroFilter> onClosed;

		public Setting(SortAndFilter.Type type, Action<bool, UIDefine.ListOrder, HeroFilter> onClosed)
		{
			this.type = type;
			this.onClosed = onClosed;
		}
	}

	static readonly HeroFilter[] filterOptions =
	{
		HeroFilter.ELEMENTS_WATER, HeroFilter.ELEMENTS_FIRE, HeroFilter.ELEMENTS_WOOD, HeroFilter.ELEMENTS_LIGHT, HeroFilter.ELEMENTS_DARK,
		HeroFilter.AOE_MELEE, HeroFilter.AOE_RANGE, HeroFilter.AOE_MAGE,
		HeroFilter.RACE_MYTHICAL, HeroFilter.RACE_LEGEND, HeroFilter.RACE_HERO, HeroFilter.RACE_CHAOS, HeroFilter.RACE_GROUP,
		HeroFilter.RACE_WILD, HeroFilter.RACE_EXP, HeroFilter.RACE_EVO, HeroFilter.RACE_STA, HeroFilter.RACE_GOLD,
	};

	public RectTransform orderContainer_RT;
	public RectTransform filterContainer_RT;
	public GameObject option_Prefab;

	Setting setting;
	public UIDefine.ListOrder selectedOrder { get; private set; }
	public HeroFilter selectedFilter { get; private set; }
	readonly List<Toggle> orderToggles = new List<Toggle>();
	readonly List<Toggle> filterToggles = new List<Toggle>();

	public void SetupAndShow(Setting setting)
	{
		this.setting = setting;
		// The saved values are captured here and passed to Apply, so haveUpdate compares against
		// what was saved when the popup opened.
		UIDefine.ListOrder savedOrder = SortAndFilter.GetSavedOrdering(setting.type);
		HeroFilter savedFilter = SortAndFilter.GetSavedFiltering(setting.type);
		selectedOrder = savedOrder;
		selectedFilter = savedFilter;

		foreach (UIDefine.ListOrder order in SortAndFilter.GetOrderingOptions(setting.type))
		{
			// Copied to a local so each listener keeps its own option.
			UIDefine.ListOrder option = order;
			Toggle toggle = AddOption(orderContainer_RT, SortAndFilter.GetOrderingText(option), option == selectedOrder);
			orderToggles.Add(toggle);
			// Only a toggle turning on selects its order; turning off is ignored, and SelectOrder
			// then switches the other toggles off.
			toggle.onValueChanged.AddListener(isOn => { if (isOn) SelectOrder(option); });
		}

		bool haveFiltering = SortAndFilter.HaveFiltering(setting.type);
		if (filterContainer_RT != null)
			filterContainer_RT.gameObject.SetActive(haveFiltering);
		if (haveFiltering)
		{
			foreach (HeroFilter filter in filterOptions)
			{
				HeroFilter option = filter;
				// A filter starts on when its flag is set in the saved mask; a saved
				// FIRE|AOE_MELEE marks exactly those two.
				Toggle toggle = AddOption(filterContainer_RT, Translate.T("FILTER_" + option), (selectedFilter & option) != 0);
				filterToggles.Add(toggle);
				// Every change, on or off, updates the mask.
				toggle.onValueChanged.AddListener(isOn => SetFilter(option, isOn));
			}
		}

		SetupButton(
			new MainUIGeneralPopup_ButtonData(StringDefine.BACK, null, true).SetBackAction(true).SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK),
			new MainUIGeneralPopup_ButtonData("OK", () => Apply(savedOrder, savedFilter), true));
		Register();
	}

	Toggle AddOption(RectTransform container, string text, bool isOn)
	{
		// With a prefab, Instantiate parents the copy; without one, a bare object is created and
		// parented on the next line.
		GameObject go = option_Prefab != null ? (GameObject)Instantiate(option_Prefab, container, false) : new GameObject("Option");
		if (option_Prefab == null)
			go.transform.SetParent(container, false);
		go.SetActive(true);
		Toggle toggle = go.GetComponent<Toggle>() ?? go.AddComponent<Toggle>();
		Text label = go.GetComponentInChildren<Text>();
		// A label is created when the option has none, so the text can always be set.
		if (label == null)
		{
			label = new GameObject("Label").AddComponent<Text>();
			label.transform.SetParent(go.transform, false);
		}
		label.text = text;
		// Set before any listener is added, so this initial state does not call SelectOrder or
		// SetFilter.
		toggle.isOn = isOn;
		return toggle;
	}

	/// <summary>One order at a time: choosing one clears the others.</summary>
	public void SelectOrder(UIDefine.ListOrder order)
	{
		selectedOrder = order;
		UIDefine.ListOrder[] options = SortAndFilter.GetOrderingOptions(setting.type);
		// Toggles and options are matched by index, which holds because both come from
		// GetOrderingOptions in the same order.
		for (int i = 0; i < orderToggles.Count && i < options.Length; i++)
			orderToggles[i].isOn = options[i] == order;
	}

	public void SetFilter(HeroFilter filter, bool isOn)
	{
		// With FIRE set, turning WATER on gives FIRE|WATER; turning FIRE off then leaves WATER.
		selectedFilter = isOn ? (selectedFilter | filter) : (selectedFilter & ~filter);
	}

	void Apply(UIDefine.ListOrder savedOrder, HeroFilter savedFilter)
	{
		// Both values are saved even when nothing changed; haveUpdate tells the callback whether
		// anything differs from the values saved when the popup opened.
		bool haveUpdate = selectedOrder != savedOrder || selectedFilter != savedFilter;
		SortAndFilter.SetSavedOrdering(setting.type, selectedOrder);
		SortAndFilter.SetSavedFiltering(setting.type, selectedFilter);
		// Copies of the chosen values are captured, so the callback gets them as they were when OK
		// was pressed.
		UIDefine.ListOrder order = selectedOrder;
		HeroFilter filter = selectedFilter;
		// The callback runs after dismissal, not now; the back button never adds it.
		onAfterDismiss += () =>
		{
			if (setting.onClosed != null)
				setting.onClosed(haveUpdate, order, filter);
		};
	}
}
