using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces the stages that became playable (after a battle). With none it is not shown and
/// onComplete runs at once.
/// </summary>
public class MainUIChapterUnlockPopup : MainUIPopUp
{
	public Text message_Label;

	public static MainUIChapterUnlockPopup Get()
	{
		return iMono.InstantiateAtStaging<MainUIChapterUnlockPopup>(MainUIConfig.GetInstance().mainUIChapterUnlockPopup_GO);
	}

	public void SetupAndShow(List<UIStageData> newStages, Action onComplete)
	{
		if (newStages == null || newStages.Count == 0)
		{
			Destroy(gameObject);
			if (onComplete != null)
				onComplete();
			return;
		}

		List<string> names = new List<string>();
		foreach (UIStageData stage in newStages)
			names.Add(stage.stageName);
		message_Label.text = Translate.T("CHAPTER_UNLOCKED", string.Join("\n", names.ToArray()));
		// Announced once: the stage table keeps its new stages until their announcer clears them.
		Game.runtimeData.db.stageTable.newStageIDs.Clear();

		if (onComplete != null)
			onAfterDismiss += onComplete;
		SetupButton(new MainUIGeneralPopup_ButtonData("OK", null, true).SetBackAction(true));
		Register();
	}
}
