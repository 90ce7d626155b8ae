using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after a battle when the player's level went up: the levels before and after. With no
/// level up it is not shown and onComplete runs at once.
/// </summary>
public class UserLevelUpPopup : MainUIPopUp
{
	public Text fromLevel_Label;
	public Text toLevel_Label;
	public Text stamina_Label;

	public static UserLevelUpPopup Get()
	{
		return iMono.InstantiateAtStaging<UserLevelUpPopup>(MainUIConfig.GetInstance().mainUIUserLevelUpPopup_GO);
	}

	public void SetupAndShow(MatchResultReturnServerData resultData, Action onComplete)
	{
		ServerUserMatchResultData user = resultData != null ? resultData.user : null;
		if (user == null || user.toLevel <= user.fromLevel)
		{
			Destroy(gameObject);
			if (onComplete != null)
				onComplete();
			return;
		}

		fromLevel_Label.text = user.fromLevel.ToString();
		toLevel_Label.text = user.toLevel.ToString();
		PlayerProfile playerProfile = GlobalData.GetInstance().playerProfile;
		stamina_Label.text = playerProfile.currentStamina + "/" + playerProfile.maxStamina;

		if (onComplete != null)
			onAfterDismiss += onComplete;
		SetupButton(new MainUIGeneralPopup_ButtonData("OK", null, true).SetBackAction(true));
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/level_up");
		Register();
	}
}
