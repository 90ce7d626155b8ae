using System;
using UnityEngine;

/// <summary>
/// Keeps the main scene's popups: one is shown at a time (currentPopup). Registering a popup over
/// another hides the one below (kept as the last popup, which ShowLastPopup brings back); when the
/// shown popup is unregistered the hidden one is dropped. ShowSimple / Show open the general
/// message popup.
/// </summary>
public static class MainUIPopUpController
{
	public static MainUIPopUp currentPopup { get; private set; }
	static MainUIPopUp lastPopup;

	public static void Register(MainUIPopUp popup)
	{
		if (popup == null)
			return;
		if (popup.transform.parent == null && Game.mainUIController.mainContentStagingLayer_RT != null)
			popup.transform.SetParent(Game.mainUIController.mainContentStagingLayer_RT, false);

		if (popup == currentPopup)
		{
			popup.Show();
			return;
		}
		if (popup == lastPopup)
			lastPopup = null;

		if (currentPopup != null)
		{
			if (lastPopup != null)
				lastPopup.HideSilently(true);
			lastPopup = currentPopup;
			lastPopup.HideSilently(false);
		}
		currentPopup = popup;
		popup.gameObject.SetActive(true);
		popup.Show();
	}

	/// <summary>
	/// Dismisses popup; null dismisses whatever popup is shown and drops the hidden one.
	/// Unregistering a popup that is no longer registered does nothing.
	/// </summary>
	public static void Unregister(MainUIPopUp popup)
	{
		if (popup == null)
		{
			if (lastPopup != null)
				lastPopup.HideSilently(true);
			lastPopup = null;
			if (currentPopup != null)
			{
				MainUIPopUp shown = currentPopup;
				currentPopup = null;
				shown.Dismiss();
			}
			return;
		}

		if (popup == currentPopup)
		{
			currentPopup = null;
			if (lastPopup != null)
				lastPopup.HideSilently(true);
			lastPopup = null;
			popup.Dismiss();
		}
		else if (popup == lastPopup)
		{
			lastPopup = null;
			popup.HideSilently(true);
		}
	}

	/// <summary>Closes the shown popup and brings back the one it covered.</summary>
	public static void ShowLastPopup()
	{
		MainUIPopUp last = lastPopup;
		lastPopup = null;
		if (currentPopup != null)
		{
			MainUIPopUp shown = currentPopup;
			currentPopup = null;
			shown.Dismiss();
		}
		if (last != null)
		{
			currentPopup = last;
			last.gameObject.SetActive(true);
			last.Show();
		}
	}

	/// <summary>A message (a text key or a text) with one button (default OK) running onClicked.</summary>
	public static void ShowSimple(string message, string buttonKey = "OK", Action onClicked = null)
	{
		MainUIPopupData data = new MainUIPopupData(Translate.T(message));
		data.SetButton01(new MainUIGeneralPopup_ButtonData(string.IsNullOrEmpty(buttonKey) ? "OK" : buttonKey, onClicked, true).SetBackAction(true));
		Show(data);
	}

	public static void Show(MainUIPopupData data)
	{
		MainUIConfig.GetInstance().GetGeneralPopup().SetupAndShow(data);
	}

	/// <summary>Forgets the popups (the scene is going away).</summary>
	public static void Clear()
	{
		currentPopup = null;
		lastPopup = null;
	}
}
