using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The one or two buttons at the bottom of a popup. Setup shows a button per data given; a click
/// runs the data's action and, when the data says so, onClose (the popup's Unregister).
/// </summary>
public class MainUIGeneralPopup_ButtonControl : iMono
{
	public Button button01;
	public Button button02;
	public Text button01_Label;
	public Text button02_Label;
	public Image button01_Image;
	public Image button02_Image;
	// Sprites by MainUIGeneralPopup_ButtonData.Style (LIGHT, DARK).
	public Sprite[] styleSprites;

	public Action onClose;

	MainUIGeneralPopup_ButtonData buttonData01;
	MainUIGeneralPopup_ButtonData buttonData02;

	public void Setup(MainUIGeneralPopup_ButtonData buttonData01, MainUIGeneralPopup_ButtonData buttonData02 = null)
	{
		this.buttonData01 = buttonData01;
		this.buttonData02 = buttonData02;
		SetupButton(button01, button01_Label, button01_Image, buttonData01, OnClicked_Button01);
		SetupButton(button02, button02_Label, button02_Image, buttonData02, OnClicked_Button02);
	}

	void SetupButton(Button button, Text label, Image image, MainUIGeneralPopup_ButtonData data, UnityEngine.Events.UnityAction onClick)
	{
		if (button == null)
			return;
		button.gameObject.SetActive(data != null);
		button.onClick.RemoveAllListeners();
		if (data == null)
			return;
		button.interactable = true;
		button.onClick.AddListener(onClick);
		if (label != null)
			label.text = data.text;
		int style = (int)data.buttonStyle;
		if (image != null && styleSprites != null && style < styleSprites.Length)
			image.sprite = styleSprites[style];
	}

	public void OnClicked_Button01()
	{
		Click(buttonData01);
	}

	public void OnClicked_Button02()
	{
		Click(buttonData02);
	}

	/// <summary>Presses the button marked as back action, if there is one.</summary>
	public bool ClickBackAction()
	{
		if (buttonData01 != null && buttonData01.isBackAction)
		{
			Click(buttonData01);
			return true;
		}
		if (buttonData02 != null && buttonData02.isBackAction)
		{
			Click(buttonData02);
			return true;
		}
		return false;
	}

	void Click(MainUIGeneralPopup_ButtonData data)
	{
		if (data == null || EventSystemManager.isPopupHolding)
			return;
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		if (data.onClicked != null)
			data.onClicked();
		if (data.isCloseAfterClicked && onClose != null)
			onClose();
	}
}
