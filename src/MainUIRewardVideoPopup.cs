using System;
using UnityEngine;

/// <summary>
/// The reward popup after a battle's automatic rewards, offering a rewarded video for a bonus when
/// one can be played (JalnorexMonetization); OK closes it and then onComplete runs.
/// </summary>
public class MainUIRewardVideoPopup : MainUIRewardPopup
{
	public GameObject watchVideoButton_GO;

	public new void SetupAndShow(UserAssetCollection userAssetCollection, Action onComplete)
	{
		if (onComplete != null)
			onAfterDismiss += onComplete;

		Fill(userAssetCollection);

		bool videoAvailable = JalnorexMonetization.GetInstance().isPlayable;
		if (watchVideoButton_GO != null)
			watchVideoButton_GO.SetActive(videoAvailable);

		MainUIGeneralPopup_ButtonData okButtonData = new MainUIGeneralPopup_ButtonData("OK", null, true).SetBackAction(true);
		if (videoAvailable)
			SetupButton(okButtonData, new MainUIGeneralPopup_ButtonData("WATCH_VIDEO", () => JalnorexMonetization.GetInstance().PlayVideo(null), true));
		else
			SetupButton(okButtonData);
		Register();
	}
}
