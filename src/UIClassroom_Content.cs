/*
 * Tutorial list entry that shows its title and, when clicked, hands its own tutorial to the
 * callback given at setup, if there is one.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class UIClassroom_Content : iMono {
	public Text title_Label;
	TutorialData tutorialData;
	private Action<TutorialData> onClicked;
	public void Setup(TutorialData tutorialData, Action<TutorialData> onClicked) {
		this.onClicked = onClicked;
		this.tutorialData = tutorialData;
        title_Label.text = tutorialData.title;
	}

	public void OnClicked() {
		if(onClicked != null) {
			onClicked(tutorialData);
		}
	}
}
