/*
 * Shows a one-button alert. Setup fills the texts and stores the callback, Show activates the
 * object, and a click hides it and runs the callback once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>A message box with one button; the button closes it and calls back.</summary>
public class UIAlertPopup : MonoBehaviour
{
	public delegate void AlertPopupButtonCallback();

	public Text titleText;
	public Text messageText;
	public Text buttonText;

	public AlertPopupButtonCallback callback;
	public bool isShowing;

	public void Setup(string message, string button, AlertPopupButtonCallback callback, string title)
	{
		this.callback = callback;
		if (titleText != null) titleText.text = title ?? string.Empty;
		if (messageText != null) messageText.text = message ?? string.Empty;
		if (buttonText != null) buttonText.text = button ?? string.Empty;
	}

	public void Show()
	{
		isShowing = true;
		gameObject.SetActive(true);
		Debug.Log("[Alert] " + (messageText != null ? messageText.text : string.Empty));
	}

	public void Hide()
	{
		isShowing = false;
		gameObject.SetActive(false);
	}

	public void onClickButton()
	{
		Hide();
		AlertPopupButtonCallback cb = callback;
		// Cleared before the call so a callback that sets up a new alert keeps its own callback,
		// and a repeat click cannot rerun the old one.
		callback = null;
		if (cb != null)
			cb();
	}
}
