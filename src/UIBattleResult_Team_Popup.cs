using System.Collections;
using UnityEngine;

/// <summary>
/// Team exp popup: after the header panels, the player's level bar and each team hero's bar fill
/// with the exp gained in the battle, step by step at the fixed timestep, rolling over levels.
/// </summary>
public class UIBattleResult_Team_Popup : UIBattleResult_Popup
{
	public UIBattleResult_Team_Popup_UserPanel userPanel;
	/// <summary>
	/// One panel per team position (leader first); positions past the server's heroes show empty.
	/// </summary>
	public UIBattleResult_Team_Popup_HeroPanel[] heroPanels;

	protected override void OnSetup()
	{
		userPanel.Setup(resultData.expData.userData);
		for (int i = 0; i < heroPanels.Length; ++i)
		{
			heroPanels[i].Setup(i < resultData.expData.heroDatas.Count ? resultData.expData.heroDatas[i] : null);
		}
	}

	protected override IEnumerator PlayExtra()
	{
		int step = Mathf.Max(1, resultData.expData.stageExpGainPerFrame);

		bool userExpLeft = true;
		bool[] heroExpLeft = new bool[heroPanels.Length];
		for (int i = 0; i < heroPanels.Length; ++i)
		{
			heroExpLeft[i] = !heroPanels[i].isEmptySlot;
		}

		while (true)
		{
			bool anyLeft = false;
			bool anyLevelUp = false;
			bool isLevelUp;

			if (userExpLeft)
			{
				userPanel.Refresh(userPanel.GetClampedExpGain(step), out userExpLeft, out isLevelUp);
				anyLevelUp |= isLevelUp;
				anyLeft |= userExpLeft;
			}
			for (int i = 0; i < heroPanels.Length; ++i)
			{
				if (!heroExpLeft[i])
					continue;
				heroPanels[i].Refresh(step, out heroExpLeft[i], out isLevelUp);
				anyLevelUp |= isLevelUp;
				anyLeft |= heroExpLeft[i];
			}

			if (anyLevelUp)
				AudioController.Play("Sounds/SFX Master/ogg/UI/Fuse/fuse_level_up");

			if (!anyLeft)
				break;
			yield return new WaitForFixedUpdate();
		}
	}

	protected override void ForceDoneExtra()
	{
		userPanel.ForceDone();
		foreach (UIBattleResult_Team_Popup_HeroPanel heroPanel in heroPanels)
		{
			heroPanel.ForceDone();
		}
	}
}
