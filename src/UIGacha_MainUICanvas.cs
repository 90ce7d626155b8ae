/*
 * Every Setup rebuilds the category buttons and re-registers the GACHA listener, and only
 * categories that IsOpen accepts at that moment get a button. A press stores the category in
 * drawingCategory and sends the request. The server's GACHA event comes back to OnGachaResult,
 * which clears that pending state and spawns a GachaController for the drawn heroes. Because
 * drawingCategory and gachaController are shared, presses are ignored while a request is pending
 * or while a controller exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The gacha page: one button per draw category (its name and cost). A press asks the server for
/// the draw; the drawn heroes go to the gacha animation (GachaController.SetUp), which then opens
/// the result page.
/// </summary>
public class UIGacha_MainUICanvas : MainUICanvas
{
	public RectTransform categoryContainer_RT;
	public GameObject categoryButton_Prefab;
	public GameObject gachaController_Prefab;

	GachaCategory drawingCategory;
	GachaController gachaController;
	readonly List<Button> categoryButtons = new List<Button>();

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting("TITLE_GACHA");
	}

	public override void Setup()
	{
		// The listener is removed before it is added, so each Setup starts from one registration
		// for this gameObject instead of adding another.
		EventManager.GetInstance().removeEventListener(ServerEvent.GACHA, gameObject);
		EventManager.GetInstance().addEventListener(ServerEvent.GACHA, gameObject, "OnGachaResult");

		// Buttons left from an earlier Setup are destroyed before the rebuild. The null check
		// skips any that are already destroyed, because Unity reports a destroyed object as equal
		// to null.
		foreach (Button button in categoryButtons)
		{
			if (button != null)
				Destroy(button.gameObject);
		}
		categoryButtons.Clear();

		// A null category list from the server gives an empty page rather than an exception.
		List<GachaCategory> categories = ServerConnection.GetInstance().GetGachaCategory() ?? new List<GachaCategory>();
		foreach (GachaCategory category in categories)
		{
			if (!IsOpen(category))
				continue;
			// The click handler below captures this per-iteration copy, so each button draws its
			// own category however the foreach variable is scoped.
			GachaCategory drawCategory = category;
			GameObject go = (GameObject)Instantiate(categoryButton_Prefab, categoryContainer_RT, false);
			go.SetActive(true);
			go.name = "Gacha_" + category.drawCatID;
			Button button = go.GetComponent<Button>() ?? go.AddComponent<Button>();
			Text label = go.GetComponentInChildren<Text>();
			if (label == null)
			{
				label = new GameObject("Label").AddComponent<Text>();
				label.transform.SetParent(go.transform, false);
			}
			// The label is the translated name, a space, and the cost formatted by ToNumberString.
			label.text = category.translatedName + " " + category.cost.ToNumberString();
			button.onClick.AddListener(() => Draw(drawCategory));
			categoryButtons.Add(button);
		}

		base.Setup();
	}

	/// <summary>Whether the category is within its dates (an empty date leaves that side open).</summary>
	static bool IsOpen(GachaCategory category)
	{
		// A date only limits the category when its string is non-empty and it converts to
		// something other than DateTime.MinValue; otherwise that side stays open. For example, an
		// empty endDate with a start already in the past returns true.
		DateTime now = TimerController.getInstance().getCurrentTime();
		DateTime start = category.startDate.GetConvertFromString();
		DateTime end = category.endDate.GetConvertFromString();
		if (!string.IsNullOrEmpty(category.startDate) && start != DateTime.MinValue && now < start)
			return false;
		if (!string.IsNullOrEmpty(category.endDate) && end != DateTime.MinValue && now > end)
			return false;
		return true;
	}

	/// <summary>Asks the server for a draw of the category (it checks the player's currency).</summary>
	public void Draw(GachaCategory category)
	{
		// Presses are ignored while a reply is pending or while a gacha controller exists.
		if (drawingCategory != null || gachaController != null)
			return;
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		drawingCategory = category;
		// A category times of 0 or less still requests one draw.
		ServerConnection.GetInstance().Gacha(category.drawCatID, Mathf.Max(1, category.times));
	}

	void OnGachaResult(ServerEvent e)
	{
		// The loading screen is hidden for every GACHA reply, even one that arrives with no draw
		// pending.
		UIController.getInstance().hideLoading();
		// Pending state is cleared before any check, so a failed or empty reply lets the buttons
		// work again. A reply with no pending draw is ignored.
		GachaCategory category = drawingCategory;
		drawingCategory = null;
		if (category == null)
			return;
		if (e.result != ServerEvent.ServerResultCode.SUCCESS)
		{
			UIController.getInstance().showErrorPopup(e.error);
			return;
		}

		// Anything other than a non-empty List<GachaData> under "result" ends here silently, with
		// no animation and no error popup.
		List<GachaData> drawn = e.arguments["result"] as List<GachaData>;
		if (drawn == null || drawn.Count == 0)
			return;
		// Storing the controller keeps Draw ignoring presses from here on. SetUp must receive the
		// currency and heroes before Show plays the animation.
		gachaController = ((GameObject)Instantiate(gachaController_Prefab)).GetComponent<GachaController>();
		gachaController.gameObject.SetActive(true);
		gachaController.SetUp(category.currencyType, drawn);
		gachaController.PlayBackgroundMusic();
		gachaController.Show();
	}

	public override void OnBeforeDismiss()
	{
		// Removing the listener on dismiss stops replies that arrive after leaving from reaching
		// this page.
		EventManager.GetInstance().removeEventListener(ServerEvent.GACHA, gameObject);
		base.OnBeforeDismiss();
	}

	public override void OnClickBack()
	{
		Game.mainUIController.PageShow(MainUIController.MainUIPage.MAIN);
	}
}
