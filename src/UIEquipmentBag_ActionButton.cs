/*
 * Button that forwards clicks only while enabled. Setup stores the callback and the translated
 * label, and SetEnable toggles interactivity and tints panel, icon and label white or half grey.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIEquipmentBag_ActionButton : NonDrawingGraphic
{
	private readonly static Color whiteColor = new Color(1, 1, 1, 1);
	private readonly static Color darkColor = new Color(0.5f, 0.5f, 0.5f, 1);

	public Button button;
	public Image panelImage;
	public Image iconImage;
	public Text label;

	private Action onClicked;
	/// <summary>
	/// Starts false, so clicks are ignored until SetEnable(true) is called.
	/// </summary>
	private bool isButtonEnable;

	public void Setup(string title, Action onClicked)
	{
		this.onClicked = onClicked;

		this.label.text = Translate.T(title);
	}

	public void OnClicked()
	{
		if (this.onClicked != null && isButtonEnable)
		{
			this.onClicked();
		}
	}

	public void SetEnable(bool isButtonEnable)
	{
		this.isButtonEnable = isButtonEnable;
		this.button.interactable = isButtonEnable;
		this.panelImage.color = isButtonEnable ? whiteColor : darkColor;
		this.iconImage.color = isButtonEnable ? whiteColor : darkColor;
		this.label.color = isButtonEnable ? whiteColor : darkColor;
	}
}
