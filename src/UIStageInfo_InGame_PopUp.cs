/*
 * In-battle stage info popup. Show fills the chapter, stage and wave labels, creates one content
 * component per prefab set up with the current stage data, and scales the panel in. OnClicked_Back
 * animates the panel out, destroys it and then runs the stored onAfterDismiss. OnClicked_GiveUp
 * adds the give-up call to that same callback before closing, so giving up happens only after the
 * close animation ends.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

// 스테이지 정보 팝업
public class UIStageInfo_InGame_PopUp : iMono
{
	public Transform mainContent_T;

	public Transform dialog_T;
	public Transform giveUpButton_T;
	public Transform backButton_T;

	public Text chapterName_Label;
	public Text stageName_Label;
	public Text currentWave_Label;

	public Button giveUp_Button;
	public GameObject giveUpMask_GO;


	#region [-] UIStageInfoPopup_Base
	public GameObject[] contentComponentPrefabs;
	public RectTransform contentComponentContainerRT;
	#endregion [-] UIStageInfoPopup_Base



	/////
	Action onAfterDismiss;
	List<UIStageInfoPopup_Base> contentComponents;
	List<SlotIcon> slotIcons = new List<SlotIcon>();
	#region [-] Show
	public void Show(Action onAfterDismiss = null)
	{
		this.onAfterDismiss = onAfterDismiss;
		var stageData = UIStageData.Get(StageDataLoader.GetInstance().GetGameData().stageInfo.stageID);

		chapterName_Label.text = stageData.chapterData.chapterName;
		stageName_Label.text = stageData.stageName;
		// Shows the current wave over the total, for example wave 2 of 5 gives "WAVE 2/5".
		currentWave_Label.text = "WAVE " + TempSceneController.GetInstance().wave + "/" + TempSceneController.GetInstance().totalWave;

		foreach (var content in contentComponentPrefabs)
		{
			var newContent = InstantiateAt<UIStageInfoPopup_Base>(content, contentComponentContainerRT);
			newContent.Setup(stageData);
		}

		// Give-up is disabled while the tutorial is not passed. The mask follows the button's
		// interactable state, whatever set it.
		if(GlobalData.GetInstance().playerProfile.passTutorial == 0)
		{
			giveUp_Button.interactable = false;
		}
		
		giveUpMask_GO.SetActive(!giveUp_Button.interactable);

		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");
		// 팝업
		Tween.Add(gameObject, 0.26f, () =>
		{
			// The start callback hides and collapses the panel before the 0.26 s tween. Alpha then
			// rises linearly with offset while the scale uses the back easing.
			alpha = 0;
			mainContent_T.localScale = Vector3.zero;
		},(offset) =>
		{
			alpha = offset;
			var scaleOffset = Easing.easeOutBack(1.5f, 1, offset);
			mainContent_T.localScale = new Vector3(scaleOffset, scaleOffset, scaleOffset);
		}, EaseType.linear);
	}
	#endregion [-] Show

	#region [-] OnClicked_Back
	public void OnClicked_Back()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_cross_button");

		// 팝업
		Tween.Add(gameObject, 0.2f, (offset) =>
		{
			alpha = 1.0f - offset;
			var scaleOffset = Easing.easeInCubic(1, 0, offset);
			mainContent_T.localScale = new Vector3(scaleOffset, scaleOffset, scaleOffset);
		}, () =>
		{
			// Cleanup and onAfterDismiss run only in the completion callback, after the 0.2 s fade
			// and shrink.
			slotIcons.UnloadAll();
			Destroy();


			if (onAfterDismiss != null)
				onAfterDismiss();
		}, EaseType.linear);
	}
	#endregion [-] OnClicked_Back

	#region [-] OnClicked_GiveUp
	public void OnClicked_GiveUp()
	{
		BattleFieldCamera.getInstance().disableOnce = true;
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_back_button");
		onAfterDismiss += () =>
		{
			BattleUIController.getInstance().onClickMenuGiveUp();
		};
		OnClicked_Back();
	}
	#endregion [-] OnClicked_GiveUp
}
