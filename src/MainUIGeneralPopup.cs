using UnityEngine.UI;

/// <summary>The general message popup (MainUIPopUpController.ShowSimple / Show).</summary>
public class MainUIGeneralPopup : MainUIPopUp
{
	public Text title_Label;
	public Text message_Label;

	public void SetupAndShow(MainUIPopupData data)
	{
		if (title_Label != null)
		{
			title_Label.text = data.title ?? string.Empty;
			title_Label.gameObject.SetActive(!string.IsNullOrEmpty(data.title));
		}
		if (message_Label != null)
			message_Label.text = data.message;

		// A popup always has a way out: OK when no button was given.
		MainUIGeneralPopup_ButtonData button01 = data.button01;
		if (button01 == null && data.button02 == null)
			button01 = new MainUIGeneralPopup_ButtonData("OK", null, true).SetBackAction(true);
		SetupButton(button01, data.button02);

		Register();
	}
}
