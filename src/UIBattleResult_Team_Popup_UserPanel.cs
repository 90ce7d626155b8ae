/*
 * Draws and steps the player's level bar on the team result popup. Setup draws the starting state,
 * and Refresh(int, ...) is called repeatedly with step amounts to count exp up and roll over
 * levels. ForceDone jumps to the final level and exp. levelGained and expGained carry the progress
 * between calls.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBattleResult_Team_Popup_UserPanel : iMono {

	private int levelGained;
	private int expGained;

	public UnityEngine.UI.Text	userRank_Label;
	public UnityEngine.UI.Text	userExpUp_Label;
	public UnityEngine.UI.Text	userExpNext_Label;
	
	public UnityEngine.UI.Image	userLevelProgressImage;
	public UnityEngine.UI.Image	userLevelUpImage;

	private UIBattleResult_Data.ExpData.UserData	userData;

	/// <summary>
	/// Step size is 2% of the current level's span, rounded up, at least 1 and at most gain: a
	/// 500-exp span gives 10, or 4 when gain is 4. At max level the whole gain is returned.
	/// </summary>
	public int GetClampedExpGain(int gain) {
		int	exp_from = ServerConnection.GetInstance().UserLevelupPreview(userData.levelFrom + levelGained);
		int	exp_to	 = ServerConnection.GetInstance().UserLevelupPreview(userData.levelFrom + levelGained + 1);;

		if(exp_to <= exp_from)
			return gain;

		return Mathf.CeilToInt( Mathf.Clamp( (exp_to - exp_from) * 0.02f, 1, gain));
	}

	public void Setup(UIBattleResult_Data.ExpData.UserData userData) {
		this.userData = userData;

		bool	dump_bool = true;
		// Applies zero exp just to draw the starting bar and labels; the out values are discarded.
		Refresh(0, out dump_bool, out dump_bool);
	}

	public bool ForceDone() {
		UIBattleResult_Data.ExpData.UserData.Progress	progress = userData.GetExpProgress(userData.levelTo, userData.expTo);

		// A zero-width level span yields a non-finite ratio, which is shown as a full bar.
		userLevelProgressImage.fillAmount	= (float.IsNaN(progress.progress) || float.IsInfinity(progress.progress)) ? 1 : progress.progress;

		userRank_Label.text		= userData.levelTo.ToString();

		if(progress.isMaxLevel) {
			userExpUp_Label.text	= "--";
			userExpNext_Label.text	= "--";
		}
		else {
			userExpUp_Label.text	= "+" + userData.expGain;
			userExpNext_Label.text	= progress.expRequiredToNext.ToNumberString();
		}

		userLevelUpImage.gameObject.SetActive(userData.isLevelUp);

		return		userData.isLevelUp;
	}

	/// <summary>
	/// Reports whether exp remains to be shown and whether this step crossed a level; at max level
	/// both are false.
	/// </summary>
	public void Refresh(int expGain, out bool haveExpLeft, out bool isLevelUp) {
		expGained	+= expGain;

		UIBattleResult_Data.ExpData.UserData.Progress	progress = Refresh();
		
		if(progress.isMaxLevel) {
			haveExpLeft	= false;
			isLevelUp	= false;
			return;
		}

		haveExpLeft	= expGained < userData.expGain;
		isLevelUp	= progress.isLevelUp;

		// Crossing a level bumps levelGained so the next draw uses the following thresholds, then
		// the bar is redrawn at that level.
		if(progress.isLevelUp) {
			++levelGained;

			if(progress.expOverflow > 0) {
				expGained	-= progress.expOverflow;
			}

			userLevelUpImage.gameObject.SetActive(true);

			Refresh();
		}
	}

	public UIBattleResult_Data.ExpData.UserData.Progress Refresh() {
		// Shown exp is capped at the battle's total gain, so a step that overshoots never pushes
		// past expTo.
		UIBattleResult_Data.ExpData.UserData.Progress	progress = userData.GetExpProgress(userData.levelFrom + levelGained, userData.expFrom + Mathf.Min(expGained, userData.expGain));
		
		userLevelProgressImage.fillAmount	= (float.IsNaN(progress.progress) || float.IsInfinity(progress.progress)) ? 1 : progress.progress;

		userRank_Label.text		= (userData.levelFrom + levelGained).ToString();

		if(progress.isMaxLevel) {
			userExpUp_Label.text	= "--";
			userExpNext_Label.text	= "--";
		}
		else {
			userExpUp_Label.text	= "+" + Mathf.Min(expGained, userData.expGain).ToNumberString();
			userExpNext_Label.text	= progress.expRequiredToNext.ToNumberString();
		}
		return progress;
	}
}
