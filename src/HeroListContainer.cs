using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Frame around a hero list: the sort button (showing the saved order of the list's type and
/// opening the sorting popup), the selection or slot count, and the container the grid is built
/// in.
/// </summary>
public class HeroListContainer : iMono
{
	public RectTransform container;
	public Text count_Label;
	public Button sort_Button;
	public Text sort_Label;

	public SortAndFilter.Type type { get; private set; }

	private Action refreshCallback;

	private bool isButtonWired;

	/// <summary>
	/// The list frame held by the given object.
	/// </summary>
	public static HeroListContainer Get(RectTransform heroListContainer_RT)
	{
		HeroListContainer listContainer = heroListContainer_RT.GetComponent<HeroListContainer>();
		if (listContainer == null)
		{
			listContainer = heroListContainer_RT.gameObject.AddComponent<HeroListContainer>();
		}
		return listContainer;
	}

	/// <summary>
	/// refreshCallback is called when the player changed the order or filter.
	/// </summary>
	public void Setup(SortAndFilter.Type type, Action refreshCallback)
	{
		this.type = type;
		this.refreshCallback = refreshCallback;
		if (!isButtonWired)
		{
			isButtonWired = true;
			sort_Button.onClick.AddListener(OnClicked_Sort);
		}
		sort_Label.text = SortAndFilter.GetOrderingText(SortAndFilter.GetSavedOrdering(type));
	}

	/// <summary>
	/// Shows "count/max".
	/// </summary>
	public void SetCount(int max, int count)
	{
		count_Label.text = count + "/" + max;
	}

	public void OnClicked_Sort()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		MainUIConfig.GetInstance().GetSortingPopup().SetupAndShow(new MainUISortingPopup.Setting(type, (haveUpdate, order, filter) =>
		{
			sort_Label.text = SortAndFilter.GetOrderingText(order);
			if (haveUpdate && refreshCallback != null)
			{
				refreshCallback();
			}
		}));
	}
}
