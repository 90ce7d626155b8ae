using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Narration over a black screen in the story scene: the text is written out, stays for
/// holdSeconds (or until the screen is tapped), and then the step is reported done. A tap while
/// the text is being written completes it. In fast forward it is over at once.
/// </summary>
public class BlackScreenDialogue : UIObjectWithText
{
	public Text dialogueText;
	public Button nextButton;
	public float charactersPerSecond = 20f;
	public float holdSeconds = 2f;

	private StoryDialogueHandler.ReportScriptDoneDelegate reportToHandler;
	private Coroutine playing;
	private bool isWritten;

	StoryDialogueHandler storyHandler
	{
		get { return UIController.getInstance() as StoryDialogueHandler; }
	}

	bool isFastForward
	{
		get { return storyHandler != null && storyHandler.isFastForward; }
	}

	public override void Awake()
	{
		base.Awake();
		if (nextButton != null)
			nextButton.onClick.AddListener(OnClickNext);
	}

	/// <summary>Shows script on the black screen; reporter is called once it is over.</summary>
	public void Play(StoryDialogueHandler.ReportScriptDoneDelegate reporter, string script)
	{
		if (playing != null)
			StopCoroutine(playing);
		reportToHandler = reporter;
		strCharacterNameText = string.Empty;
		strDialogueText = DialogueUI.FormatScript(script);
		isWritten = false;
		SetShowingText(string.Empty);
		playing = StartCoroutine(PlayText());
	}

	IEnumerator PlayText()
	{
		if (!isFastForward)
		{
			string shown = string.Empty;
			for (int i = 0; i < strDialogueText.Length && !isWritten; i++)
			{
				shown += strDialogueText[i];
				SetShowingText(shown);
				if (charactersPerSecond > 0f)
					yield return new WaitForSeconds(1f / charactersPerSecond);
				if (isFastForward)
					break;
			}
		}
		SetShowingText(strDialogueText);
		isWritten = true;
		yield return new WaitForSeconds(isFastForward ? storyHandler.fastForwardDelay : holdSeconds);
		playing = null;
		Finish();
	}

	void SetShowingText(string text)
	{
		showingDialogueStr = text;
		if (dialogueText != null)
			dialogueText.text = text;
	}

	/// <summary>A tap: completes the text while it is written, ends the narration afterwards.</summary>
	public void OnClickNext()
	{
		if (reportToHandler == null)
			return;
		if (!isWritten)
		{
			isWritten = true;
			SetShowingText(strDialogueText);
			return;
		}
		if (playing != null)
		{
			StopCoroutine(playing);
			playing = null;
		}
		Finish();
	}

	void Finish()
	{
		StoryDialogueHandler.ReportScriptDoneDelegate reporter = reportToHandler;
		reportToHandler = null;
		if (reporter != null)
			reporter();
	}
}
