/*
 * One collapsible area section. Setup sets the title, creates one category object per dictionary
 * entry with the click callback passed down, and then collapses the section. Expanding or
 * collapsing shows or hides every category and resizes the title and the bottom padding.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIClassroom_Section : iMono
{
	private bool isShow;

	public VerticalLayoutGroup verticalLayoutGroup;
	public LayoutElement sectionTitle_LE;
	public Text sectionTitle_Label;
	public RectTransform categoryContainer_RT;
	public GameObject category_Prefab;

	private List<UIClassroom_Category> categories = new List<UIClassroom_Category>();

	public void Setup(string title, Dictionary<string, List<TutorialData>> categoryDict,
		System.Action<TutorialData> onClick)
	{
		sectionTitle_Label.text = title;

		categories = new List<UIClassroom_Category>();

		foreach (var category in categoryDict)
		{
			var newCategory = InstantiateAt<UIClassroom_Category>(category_Prefab, categoryContainer_RT, true);
			newCategory.Setup(category.Key, category.Value, onClick);
			categories.Add(newCategory);
		}

		Switch(false);
	}

	public void OnClickedExpand()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
		Switch(!isShow);
	}

	/// <summary>
	/// Expanded: title 600 by 50, categories shown, bottom padding 10. Collapsed: title 450 by 55,
	/// categories hidden, bottom padding 30.
	/// </summary>
	private void Switch(bool isShow)
	{
		this.isShow = isShow;
		sectionTitle_LE.preferredWidth = (isShow ? 600: 450);
		sectionTitle_LE.preferredHeight = (isShow ? 50 : 55);

		if (categories != null)
		{
			foreach (var category in categories)
			{
				category.SetActive(isShow);
			}
		}

		// Only the bottom padding changes; left, right and top are copied from the current value.
		verticalLayoutGroup.padding = new RectOffset(verticalLayoutGroup.padding.left,
			verticalLayoutGroup.padding.right, verticalLayoutGroup.padding.top, isShow ? 10 : 30);
	}
}
