/// <summary>What the general popup shows: a message, an optional title, and up to two buttons.</summary>
public class MainUIPopupData
{
	public string message;
	public string title = string.Empty;
	public MainUIGeneralPopup_ButtonData button01;
	public MainUIGeneralPopup_ButtonData button02;

	public MainUIPopupData(string message)
	{
		this.message = message;
	}

	public MainUIPopupData SetButton01(MainUIGeneralPopup_ButtonData button01)
	{
		this.button01 = button01;
		return this;
	}

	public MainUIPopupData SetButton02(MainUIGeneralPopup_ButtonData button02)
	{
		this.button02 = button02;
		return this;
	}
}
