using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// A tutorial dialogue: shows the pages of the lessons added to it one after another (picture
/// and text), and calls back when the last page is closed.
/// </summary>
public class TheFirstContent : MonoBehaviour
{
	public GameObject Dialogue;
	public Image pageImage;
	public Text pageText;

	protected List<Sprite> resources = new List<Sprite>();
	protected List<TutorialData> tutorials = new List<TutorialData>();
	protected Action onEnd;
	protected bool closeOnEnd = true;
	protected int tutorialIndex;
	protected int pageIndex;

	public int currentTutorialIndex {
		get { return tutorialIndex; }
	}

	public int currentPageIndex {
		get { return pageIndex; }
	}

	protected virtual void Awake()
	{
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The pictures for the pages, what to call when all pages were read, and whether the dialogue
	/// closes then.
	/// </summary>
	public void SetTutorials(List<Sprite> resources, Action onEnd = null, bool closeOnEnd = true)
	{
		this.resources = resources ?? new List<Sprite>();
		this.onEnd = onEnd;
		this.closeOnEnd = closeOnEnd;
	}

	public void AddTutorial(TutorialData tutorial, bool start = false)
	{
		if (tutorial == null)
			return;
		tutorials.Add(tutorial);
		if (start)
			StartTheFirstTutor();
	}

	public void ResetTutorial()
	{
		tutorials.Clear();
		tutorialIndex = 0;
		pageIndex = 0;
	}

	/// <summary>
	/// Shows the first page of the first lesson (show false only prepares it).
	/// </summary>
	public void StartTheFirstTutor(bool show = true)
	{
		tutorialIndex = 0;
		pageIndex = 0;
		// Not the virtual Show: a page's Show (UIDownloadPopup) starts the lesson itself.
		if (show)
			gameObject.SetActive(true);
		ShowPage();
	}

	protected void ShowPage()
	{
		if (tutorialIndex >= tutorials.Count)
			return;
		TutorialData t = tutorials[tutorialIndex];
		if (pageText != null)
			pageText.text = pageIndex < t.texts.Count ? Translate.T(t.texts[pageIndex]) : string.Empty;
		if (pageImage != null)
		{
			string name = pageIndex < t.images.Count ? t.images[pageIndex] : string.Empty;
			pageImage.sprite = resources.Find(s => s != null && s.name == name);
		}
	}

	/// <summary>
	/// The next page; after the last page of the last lesson the dialogue ends.
	/// </summary>
	public void onClickNext()
	{
		if (tutorialIndex >= tutorials.Count)
		{
			End();
			return;
		}
		pageIndex++;
		if (pageIndex >= Math.Max(1, tutorials[tutorialIndex].pageCount))
		{
			pageIndex = 0;
			tutorialIndex++;
		}
		if (tutorialIndex >= tutorials.Count)
			End();
		else
			ShowPage();
	}

	protected void End()
	{
		if (closeOnEnd)
			Hide();
		Action cb = onEnd;
		if (cb != null)
			cb();
	}
}
