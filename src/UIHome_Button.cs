using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A feature button of the home / camp pages: a translated title and the action run on click.
/// </summary>
public class UIHome_Button : iMono
{
	public class Setting
	{
		public string titleTranslationKey;
		public Action onClick;

		public Setting(string titleTranslationKey, Action onClick)
		{
			this.titleTranslationKey = titleTranslationKey;
			this.onClick = onClick;
		}
	}

	public Button button;
	public Text title_Label;

	public Setting setting { get; private set; }

	public void Setup(Setting setting)
	{
		this.setting = setting;
		title_Label.text = Translate.T(setting.titleTranslationKey);
		// Listeners are replaced, so setting the button up again does not run two actions.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(OnClicked);
	}

	public void OnClicked()
	{
		if (setting != null && setting.onClick != null)
			setting.onClick();
	}
}
