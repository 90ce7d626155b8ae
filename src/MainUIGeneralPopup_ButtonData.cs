using System;

/// <summary>
/// One button of a popup: its text key, what a click does, whether the click also closes the
/// popup, whether the device's back key presses it, and its look. The Set methods return the same
/// instance for chaining.
/// </summary>
public class MainUIGeneralPopup_ButtonData
{
	public enum Style
	{
		LIGHT,
		DARK,
	}

	public string localizationKey;
	public Action onClicked;
	public bool isCloseAfterClicked;
	public bool isBackAction;
	public Style buttonStyle = Style.LIGHT;

	public MainUIGeneralPopup_ButtonData(string localizationKey, Action onClicked, bool isCloseAfterClicked = false)
	{
		this.localizationKey = localizationKey;
		this.onClicked = onClicked;
		this.isCloseAfterClicked = isCloseAfterClicked;
	}

	/// <summary>The button's text (the key translated).</summary>
	public string text { get { return Translate.T(localizationKey); } }

	public MainUIGeneralPopup_ButtonData SetBackAction(bool isBackAction)
	{
		this.isBackAction = isBackAction;
		return this;
	}

	public MainUIGeneralPopup_ButtonData SetButtonStyle(Style buttonStyle)
	{
		this.buttonStyle = buttonStyle;
		return this;
	}
}
