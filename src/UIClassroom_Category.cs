/*
 * Fills one classroom category: sets its title and creates one content entry per tutorial under
 * the container, each wired to the shared click callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIClassroom_Category : iMono {
	public Text catrgoryTitle_Label;
	public RectTransform contentContainer_RT;
	public GameObject content_Prefab;
	private List<UIClassroom_Content> contents = new List<UIClassroom_Content>();

	public void Setup(string title, List<TutorialData> tutorialDatas, Action<TutorialData> onClick) {
		catrgoryTitle_Label.text = title;
		// The list is replaced on each Setup and then holds only this call's entries.
		contents = new List<UIClassroom_Content>();
		foreach(TutorialData tutorialData in tutorialDatas) {
			UIClassroom_Content uicontent = InstantiateAt<UIClassroom_Content>(content_Prefab, contentContainer_RT);
			uicontent.Setup(tutorialData, onClick);
			contents.Add(uicontent);
		}
	}
}
