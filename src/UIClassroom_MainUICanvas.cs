/*
 * Builds the tutorial index page. Setup reads every tutorial row from the runtime database and
 * groups the rows by area, then by category. It creates one section object per area and hands it
 * the area name, its category groups and the click handler. A tutorial click plays a sound and
 * opens the classroom popup for that single tutorial id, and the back button returns to the game
 * menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIClassroom_MainUICanvas : MainUICanvas
{
	public RectTransform sectionContainer_RT;
	public GameObject section_Prefab;
	public TheFirst_Resources tutorialResources;
	private TheFirstContent theTutorScript;

	private List<UIClassroom_Section> sections = new List<UIClassroom_Section>();

	public override MainUITitleBar.Setting SetupTitleBar()
	{
		var setting = new MainUITitleBar.Setting("TITLE_TUTORIAL");
		return setting;
	}

	public override void Setup ()
	{
		// Keyed by area, then by category. Each leaf list keeps its rows in table order.
		var sectionTable = new Dictionary<string, Dictionary<string, List<TutorialData>>>();

		foreach (var tutorialData in Game.runtimeData.db.tutorialDataTable.dataList)
		{
			if (!sectionTable.ContainsKey(tutorialData.area))
			{
				sectionTable.Add(tutorialData.area, new Dictionary<string, List<TutorialData>>());
			}

			if (!sectionTable[tutorialData.area].ContainsKey(tutorialData.cate))
			{
				sectionTable[tutorialData.area].Add(tutorialData.cate, new List<TutorialData>());
			}

			sectionTable[tutorialData.area][tutorialData.cate].Add(tutorialData);
		}

		// Reset so that the list holds only the sections created by this call.
		sections = new List<UIClassroom_Section>();

		foreach (var section in sectionTable)
		{
			var newSection = InstantiateAt<UIClassroom_Section>(section_Prefab, sectionContainer_RT, true);
			newSection.Setup(section.Key, section.Value, OnClicked);
			sections.Add(newSection);
		}

		base.Setup();
	}

	private void OnClicked(TutorialData tutorialData)
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");

		UILivClassroomPopup.Create().SetupAndShow(
			new int[]{ tutorialData.id }
		);
	}

	public override void OnClickBack ()
	{
		Game.mainUIController.PageShow(MainUIController.MainUIPage.GAME_MENU);
	}
		
	public void theFirstContentCallback()
	{
		theTutorScript.gameObject.SetActive(false);
	}
}
