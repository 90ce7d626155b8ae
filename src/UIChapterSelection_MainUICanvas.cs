using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chapter selection page of the world it is opened with: the available stages of its
/// chapters, by name. A tap on a stage opens the stage info popup with that stage and the team the
/// player used last.
/// </summary>
public class UIChapterSelection_MainUICanvas : MainUICanvas
{
	public GameObject stageButtonPrefab;
	public RectTransform stageContainer_RT;

	UIWorldData worldData;

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		return new MainUITitleBar.Setting(worldData.worldServerData.name);
	}

	public override void Setup()
	{
		worldData = GetParameter<UIWorldData>();
		foreach (UIChapterData chapterData in worldData.GetAllChapters())
		{
			foreach (UIStageData stageData in chapterData.GetAvailableStage())
			{
				UIStageData selected = stageData;
				InstantiateAt<UIHome_Button>(stageButtonPrefab, stageContainer_RT).Setup(new UIHome_Button.Setting(stageData.stageServerData.name, () => OnClicked_Stage(selected)));
			}
		}
		base.Setup();
	}

	void OnClicked_Stage(UIStageData stageData)
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		// The team last chosen, clamped to the teams held as the stage info popup's carousel does.
		List<Team> teams = ServerConnection.GetInstance().GetTeamList();
		UITeamData teamData = teams.Count == 0 ? null : new UITeamData(teams[Mathf.Clamp((int)GlobalData.GetInstance().gameSetting.lastTeam, 0, teams.Count - 1)]);
		MainUIConfig.GetInstance().GetStageInfoPopup().SetupAndShow(stageData, null, teamData);
	}
}
