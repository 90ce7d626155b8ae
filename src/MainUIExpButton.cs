using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's exp gauge on the info bar: the progress bar and the exp numbers (current/next).
/// </summary>
public class MainUIExpButton : iMono
{
	public Image expProgressImage;
	public Text exp_Label;

	public void Setup()
	{
		PlayerProfile playerProfile = GlobalData.GetInstance().playerProfile;
		int nextExp = playerProfile.nextExp;
		int currentExp = Mathf.Min(playerProfile.currentExp, nextExp);
		expProgressImage.fillAmount = nextExp > 0 ? (float)currentExp / nextExp : 0f;
		exp_Label.text = nextExp > 0 ? currentExp.ToNumberString() + "/" + nextExp.ToNumberString() : "MAX";
	}
}
