using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of the main scene's popups. A popup fills itself in, sets its buttons (SetupButton) and
/// calls Register: MainUIPopUpController shows it (Show). Unregister dismisses it (Dismiss): it
/// animates out, is destroyed, and then onAfterDismiss runs. The device's back key presses the
/// button marked as back action (OnClicked_BackButton).
/// </summary>
public class MainUIPopUp : iMono
{
	public enum ShowAnimationType
	{
		NONE,
		POP_UP,
	}

	public enum DismissAnimationType
	{
		NONE,
		POP_DOWN,
	}

	// The popup's content (scaled by the show and dismiss animations; the buttons go under it).
	public Transform mainContent_T;
	// Where SetupAssetPanel lists the player's holdings.
	public RectTransform assetPanel_RT;

	public Action onAfterShow;
	public Action onAfterDismiss;
	// True while the popup animates; back presses are ignored then.
	public bool isBusy;
	public bool useDefaultSound = true;

	protected MainUIGeneralPopup_ButtonControl buttonControl;
	bool isDismissing;

	public const float showTime = 0.26f;
	public const float dismissTime = 0.2f;

	#region Register
	/// <summary>Shows this popup (through MainUIPopUpController).</summary>
	public void Register()
	{
		MainUIPopUpController.Register(this);
	}

	/// <summary>Dismisses this popup; onAfterDismiss runs once it is gone.</summary>
	public void Unregister()
	{
		MainUIPopUpController.Unregister(this);
	}
	#endregion

	#region Buttons
	/// <summary>Sets the popup's one or two buttons.</summary>
	public void SetupButton(MainUIGeneralPopup_ButtonData buttonData01, MainUIGeneralPopup_ButtonData buttonData02 = null)
	{
		if (buttonControl == null)
		{
			buttonControl = MainUIConfig.GetInstance().GetGeneralPopupButtonControl(mainContent_T != null ? mainContent_T : transform);
			buttonControl.onClose = Unregister;
		}
		buttonControl.Setup(buttonData01, buttonData02);
	}

	/// <summary>
	/// Lists, in the asset panel, the player's holdings of the given asset types (NONE: no entry);
	/// withDefaultAssets puts coins and diamonds first.
	/// </summary>
	public void SetupAssetPanel(bool withDefaultAssets, UserAsset.Type asset01, UserAsset.Type asset02)
	{
		if (assetPanel_RT == null)
			return;
		for (int i = assetPanel_RT.childCount - 1; i >= 0; i--)
			Destroy(assetPanel_RT.GetChild(i).gameObject);

		List<UserAsset.Type> types = new List<UserAsset.Type>();
		if (withDefaultAssets)
		{
			types.Add(UserAsset.Type.COIN);
			types.Add(UserAsset.Type.DIAMOND);
		}
		types.Add(asset01);
		types.Add(asset02);

		foreach (UserAsset.Type type in types)
		{
			if (type == UserAsset.Type.NONE)
				continue;
			UserAsset asset = new UserAsset(type, 1);
			GameObject entry = new GameObject(type.ToString());
			entry.transform.SetParent(assetPanel_RT, false);
			Image icon = new GameObject("Icon").AddComponent<Image>();
			icon.transform.SetParent(entry.transform, false);
			icon.sprite = asset.sprite;
			Text label = new GameObject("Label").AddComponent<Text>();
			label.transform.SetParent(entry.transform, false);
			label.text = asset.userHoldingCount.ToNumberString();
		}
		assetPanel_RT.gameObject.SetActive(true);
	}

	/// <summary>The device's back key: presses the back-action button (a popup without one stays).</summary>
	public virtual void OnClicked_BackButton()
	{
		if (isBusy || isDismissing)
			return;
		if (buttonControl != null)
			buttonControl.ClickBackAction();
	}
	#endregion

	#region Show / Dismiss
	public virtual void Show(ShowAnimationType showType = ShowAnimationType.POP_UP)
	{
		isDismissing = false;
		gameObject.SetActive(true);
		Transform content = mainContent_T != null ? mainContent_T : transform;

		if (showType == ShowAnimationType.NONE)
		{
			alpha = 1f;
			content.localScale = Vector3.one;
			if (onAfterShow != null)
				onAfterShow();
			return;
		}

		isBusy = true;
		if (useDefaultSound)
			AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");

		Tween.Add(gameObject, showTime,
			() =>
			{
				EventSystemManager.AddPopupHold(this, "SHOW");
				alpha = 0f;
				content.localScale = Vector3.zero;
			},
			(offset) =>
			{
				alpha = offset;
				float scale = Easing.easeOutBack(1.5f, 1f, offset);
				content.localScale = new Vector3(scale, scale, scale);
			},
			() =>
			{
				EventSystemManager.RemovePopupHold(this, "SHOW");
				isBusy = false;
				if (onAfterShow != null)
					onAfterShow();
			}, EaseType.linear);
	}

	/// <summary>
	/// Animates the popup out; then destroys it (or only hides it) and runs onAfterDismiss once.
	/// </summary>
	public virtual void Dismiss(DismissAnimationType dismissType = DismissAnimationType.POP_DOWN, bool destroyAutomatically = true)
	{
		if (isDismissing)
			return;
		isDismissing = true;
		Transform content = mainContent_T != null ? mainContent_T : transform;

		if (dismissType == DismissAnimationType.NONE || !gameObject.activeInHierarchy)
		{
			FinishDismiss(destroyAutomatically);
			return;
		}

		isBusy = true;
		if (useDefaultSound)
			AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_cross_button");

		Tween.Add(gameObject, dismissTime,
			() =>
			{
				EventSystemManager.AddPopupHold(this, "DISMISS");
			},
			(offset) =>
			{
				alpha = 1f - offset;
				float scale = Easing.easeInCubic(1f, 0f, offset);
				content.localScale = new Vector3(scale, scale, scale);
			},
			() =>
			{
				EventSystemManager.RemovePopupHold(this, "DISMISS");
				FinishDismiss(destroyAutomatically);
			}, EaseType.linear);
	}

	void FinishDismiss(bool destroyAutomatically)
	{
		isBusy = false;
		if (destroyAutomatically)
			Destroy(gameObject);
		else
			gameObject.SetActive(false);

		Action callback = onAfterDismiss;
		onAfterDismiss = null;
		if (callback != null)
			callback();
	}

	/// <summary>Hidden at once, with no callback (another popup covers it, or it is dropped).</summary>
	public void HideSilently(bool destroy)
	{
		// A show or dismiss animation cut short must not keep the input held.
		EventSystemManager.RemovePopupHold(this, "SHOW");
		EventSystemManager.RemovePopupHold(this, "DISMISS");
		isBusy = false;
		if (destroy)
		{
			isDismissing = true;
			Destroy(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
	#endregion
}
