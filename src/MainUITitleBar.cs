/*
 * Drives a screen's title bar from a Setting object: the title text, an optional back button,
 * either a default action button or a caller-supplied custom one, and an optional extra button
 * whose icon depends on its type. Callers build Setting with chained setters and pass it to Setup,
 * which stores it. The click handlers and ShowActionButton later read and rewrite that stored
 * Setting, so Setup must run before any of them. Back clicks go to the main UI controller instead
 * of to a callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MainUITitleBar : iMono
{
	#region [-] Setting
	/// <summary>
	/// Each setter returns the same instance so calls can be chained, and the title is translated
	/// once in the constructor.
	/// </summary>
	public class Setting
	{
		public string title = string.Empty;
		public bool haveBackButton = true;
		public bool haveActionButton = false;
		public string actionButtonText = string.Empty;
		public Action onActionButtonClicked = null;
		public ExtraButtonType extraButtonType = ExtraButtonType.COLLECT;
		public Action onTitleBarClicked = null;
		public Action onExtraButtonClicked = null;
		public iMono customActionButton = null;

		public Setting(string titleTranslationKey)
		{
			this.title = Translate.T(titleTranslationKey);
		}

		/// <summary>
		/// Both SetActionButton overloads set haveActionButton. In Setup, a non-null
		/// customActionButton wins over any text set by the other overload.
		/// </summary>
		public Setting SetActionButton(iMono customActionButton)
		{
			haveActionButton = true;
			this.customActionButton = customActionButton;
			return this;
		}
		public Setting SetHaveBackButton(bool haveBackButton)
		{
			this.haveBackButton = haveBackButton;
			return this;
		}
		public Setting SetActionButton(string actionButtonText, Action onActionButtonClicked)
		{
			haveActionButton = true;
			this.actionButtonText = actionButtonText;
			this.onActionButtonClicked = onActionButtonClicked;
			return this;
		}
		public Setting SetTitleBarAction(Action onTitleBarClicked)
		{
			this.onTitleBarClicked = onTitleBarClicked;
			return this;
		}
		public Setting SetExtraButton(Action onExtraButtonClicked, ExtraButtonType extraButtonType = ExtraButtonType.COLLECT)
		{
			this.onExtraButtonClicked = onExtraButtonClicked;
			this.extraButtonType = extraButtonType;
			return this;
		}
	}
	public enum ExtraButtonType
	{
		COLLECT, HELP, REFRESH
	}
	#endregion [-] Setting

	#region [-] UI
	public Animator animator;

	public Text mainTitle01_Text; // for main
	public Text mainTitle02_Text; // for UI

	public Text actionButtonText;
	public RectTransform subPanelJoint_RT;

	public Button backButton;

	public Button defaulActionButton;
	public Button extraButton;
	public Image extraButtonImage;
	public Sprite[] extraButtonSprites;
	#endregion [-] UI

	#region [-] Logics
	Setting setting;
	public bool canClickBack = true;

	/// <summary>
	/// The custom button currently parented under this bar, kept so it can be destroyed when a
	/// later Setup supplies a different one.
	/// </summary>
	iMono customActionButton;
	#endregion [-] Logics


	#region [-] Actions
	public void Setup(Setting setting)
	{
		this.setting = setting;

		mainTitle01_Text.text = setting.title;
		mainTitle02_Text.text = setting.title;

		backButton.gameObject.SetActive(setting.haveBackButton);
		defaulActionButton.gameObject.SetActive(false);

		// A previous custom button is destroyed only when the new setting brings a different
		// object. Passing the same one again keeps it, and it is re-adopted below. The field is
		// cleared either way so it reflects only the current setting.
		if (customActionButton != null && customActionButton != setting.customActionButton)
		{
			customActionButton.Destroy(() =>
			{
			});
		}
		customActionButton = null;

		if (setting.haveActionButton)
		{
			if (setting.customActionButton != null)
			{
				customActionButton = setting.customActionButton;
				setting.customActionButton.SetParent(subPanelJoint_RT);
			}
			else
			{
				defaulActionButton.gameObject.SetActive(true);
				SetActionButtonText(setting.actionButtonText);
			}
		}

		// The extra button's visibility depends only on whether a click callback was given;
		// setting extraButtonType alone shows nothing.
		if (setting.onExtraButtonClicked != null)
		{
			ShowExtraButton();
		}
		else
		{
			HideExtraButton();
		}
	}
	public void SetActionButtonText(string text)
	{
		// The incoming text is treated as a translation key, and the translated result is written
		// back into the Setting as well as the label.
		text = Translate.T(text);
		setting.actionButtonText = text;
		actionButtonText.text = text;
	}
	public void OnTitleBarClicked()
	{
		if (setting.onTitleBarClicked != null)
		{
			setting.onTitleBarClicked();
		}
	}
	public void OnActionButtonClicked()
	{
		if (setting.onActionButtonClicked != null)
		{
			setting.onActionButtonClicked();
		}
	}
	public void OnExtraButtonClicked()
	{
		if (setting.onExtraButtonClicked != null)
		{
			setting.onExtraButtonClicked();
		}
	}
	public void HideExtraButton()
	{
		extraButton.interactable = false;
		extraButton.gameObject.SetActive(false);
	}
	public void ShowExtraButton()
	{
		// The sprite index follows the enum order, COLLECT 0, HELP 1, REFRESH 2, so
		// extraButtonSprites needs at least three entries.
		switch (setting.extraButtonType)
		{
			case ExtraButtonType.COLLECT:
				extraButtonImage.sprite = extraButtonSprites[0];
				break;
			case ExtraButtonType.HELP:
				extraButtonImage.sprite = extraButtonSprites[1];
				break;
			case ExtraButtonType.REFRESH:
				extraButtonImage.sprite = extraButtonSprites[2];
				break;
		}

		extraButton.interactable = true;
		extraButton.gameObject.SetActive(true);
	}

	public void OnBackButtonClicked()
	{
		Game.mainUIController.onClickBack(false);
	}

	public void HideActionButton()
	{
		defaulActionButton.interactable = false;
		defaulActionButton.gameObject.SetActive(false);
	}
	public void ShowActionButton()
	{
		defaulActionButton.interactable = true;
		defaulActionButton.gameObject.SetActive(true);
	}
	/// <summary>
	/// Replaces the stored text and callback, so later OnActionButtonClicked calls use the new
	/// callback. Needs a Setting already stored by Setup.
	/// </summary>
	public void ShowActionButton(string actionButtonText, Action onActionButtonClicked)
	{
		setting.actionButtonText = actionButtonText;
		setting.onActionButtonClicked = onActionButtonClicked;
		SetActionButtonText(setting.actionButtonText);
		ShowActionButton();
	}
	#region [-] 애니메이션
	/// <summary>
	/// Plays the "In" animator state with a slide sound; Dismiss plays "Out" with no sound.
	/// </summary>
	public void Show()
	{
		animator.Play("In");

		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");
	}
	public void Dismiss()
	{
		animator.Play("Out");
	}
	#endregion [-] 애니메이션
	#endregion [-] Actions
}
