using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The classroom's lesson popup: shows the pages of the chosen tutorials one after another
/// (picture and text) over the main UI, and closes itself after the last page or on close.
/// </summary>
public class UILivClassroomPopup : TheFirstContent
{
	public TheFirst_Resources tutorialResources;
	public Button next_Button;
	public Button close_Button;

	private Action onAfterDismiss;

	/// <summary>
	/// A new popup in the main UI's staging layer.
	/// </summary>
	public static UILivClassroomPopup Create()
	{
		return iMono.InstantiateAtStaging<UILivClassroomPopup>(MainUIConfig.GetInstance().mainUILivClassroomPopup_GO);
	}

	/// <summary>
	/// Shows the tutorials with these ids, in the given order; ids missing from the tutorial
	/// table are skipped.
	/// </summary>
	public void SetupAndShow(int[] tutorialIds, Action onAfterDismiss = null)
	{
		this.onAfterDismiss = onAfterDismiss;
		next_Button.onClick.AddListener(onClickNext);
		close_Button.onClick.AddListener(onClickClose);

		SetTutorials(tutorialResources.resouces, Dismiss, true);
		ResetTutorial();
		foreach (int id in tutorialIds)
		{
			AddTutorial(Game.runtimeData.db.tutorialDataTable.FindByKey(id));
		}
		StartTheFirstTutor();
	}

	/// <summary>
	/// The close button: ends the lesson at once.
	/// </summary>
	public void onClickClose()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_cross_button");
		End();
	}

	private void Dismiss()
	{
		Destroy(gameObject);
		if (onAfterDismiss != null)
			onAfterDismiss();
	}
}
