using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialogue box of the story scene: the speaker's name and portrait, and the line, written
/// out a few characters at a time (each content row after its delay). The next button first
/// completes a line still being written, then reports the step done to the story handler. In
/// fast forward the lines are completed at once and the next step follows by itself.
/// </summary>
public class DialogueUI : UIObjectWithText
{
	public Text characterNameText;
	public GameObject namePlate;
	public Text dialogueText;
	public Button nextButtonComponent;
	/// <summary>Shown when the line is complete and the next button moves on.</summary>
	public GameObject nextIndicator;
	/// <summary>Parent of the characters' portrait containers.</summary>
	public GameObject mProfilePicContainer;
	public float charactersPerSecond = 30f;

	/// <summary>The story handler of the scene (set by the handler when it wakes).</summary>
	public StoryDialogueHandler storyDialogueParent { get; set; }

	/// <summary>The whole line is on screen.</summary>
	public bool isPlayedLine { get; private set; }

	private StoryDialogueHandler.ReportScriptDoneDelegate reportToHandler;
	private List<ContentServerData> rows = new List<ContentServerData>();
	private Coroutine writing;
	private DialogueProfilePicInfo speaker;
	private List<DialogueProfilePicInfo> shownCharacters = new List<DialogueProfilePicInfo>();

	bool isFastForward
	{
		get { return storyDialogueParent != null && storyDialogueParent.isFastForward; }
	}

	float fastForwardDelay
	{
		get { return storyDialogueParent != null ? storyDialogueParent.fastForwardDelay : 0f; }
	}

	public override void Awake()
	{
		base.Awake();
		if (nextButtonComponent != null)
			nextButtonComponent.onClick.AddListener(OnClickNext);
	}

	/// <summary>
	/// The script text as shown: URL-unescaped, "\n" as line breaks, entities decoded and the
	/// player tag replaced with the player's name.
	/// </summary>
	public static string FormatScript(string text)
	{
		if (string.IsNullOrEmpty(text))
			return string.Empty;
		text = WWW.UnEscapeURL(text, Encoding.UTF8);
		text = text.Replace("\\n", "\n");
		text = text.Replace("&lt;", "<");
		text = text.Replace("&gt;", ">");
		text = text.Replace("&quot;", "\"");
		text = text.Replace("&amp;", "&");
		text = text.Replace("<player>", ServerConnection.GetInstance().username);
		return text;
	}

	/// <summary>Plays a line without a portrait (narration, or a character without casual data).</summary>
	public void Play(StoryDialogueHandler.ReportScriptDoneDelegate reporter, int characterId, string charName, List<ContentServerData> content)
	{
		Play(reporter, characterId, charName, content, null, Vector3.zero);
	}

	/// <summary>
	/// Plays a line of characterId: shows its portrait (info, at position) as the speaker, its
	/// name, and writes the content rows one after the other. reporter is called when the player
	/// moves on from the complete line.
	/// </summary>
	public void Play(StoryDialogueHandler.ReportScriptDoneDelegate reporter, int characterId, string charName, List<ContentServerData> content, DialogueProfilePicInfo info, Vector3 position)
	{
		StopWriting();
		reportToHandler = reporter;
		rows = content != null ? content : new List<ContentServerData>();

		speaker = info;
		if (info != null)
			ShowCharacter(characterId, info, position);
		foreach (DialogueProfilePicInfo shown in shownCharacters)
			shown.SetSpeaking(speaker == null || shown == speaker);

		strCharacterNameText = FormatScript(charName);
		if (characterNameText != null)
			characterNameText.text = strCharacterNameText;
		if (namePlate != null)
			namePlate.SetActive(strCharacterNameText.Trim() != string.Empty);

		StringBuilder full = new StringBuilder();
		foreach (ContentServerData row in rows)
			full.Append(FormatScript(row.script));
		strDialogueText = full.ToString();
		SetShowingText(string.Empty);

		isPlayedLine = false;
		if (nextIndicator != null)
			nextIndicator.SetActive(false);
		if (nextButtonComponent != null)
		{
			nextButtonComponent.enabled = true;
			nextButtonComponent.interactable = true;
		}

		if (isFastForward)
			CompleteLine();
		else
			writing = StartCoroutine(WriteRows());
	}

	IEnumerator WriteRows()
	{
		string shown = string.Empty;
		foreach (ContentServerData row in rows)
		{
			if (row.delay > 0f)
				yield return new WaitForSeconds(row.delay);
			string text = FormatScript(row.script);
			for (int i = 0; i < text.Length; i++)
			{
				shown += text[i];
				SetShowingText(shown);
				if (charactersPerSecond > 0f)
					yield return new WaitForSeconds(1f / charactersPerSecond);
			}
		}
		writing = null;
		CompleteLine();
	}

	void SetShowingText(string text)
	{
		showingDialogueStr = text;
		if (dialogueText != null)
			dialogueText.text = text;
	}

	void StopWriting()
	{
		if (writing != null)
		{
			StopCoroutine(writing);
			writing = null;
		}
	}

	/// <summary>Puts the whole line on screen; in fast forward the next step follows shortly.</summary>
	void CompleteLine()
	{
		StopWriting();
		SetShowingText(strDialogueText);
		isPlayedLine = true;
		if (nextIndicator != null)
			nextIndicator.SetActive(true);
		if (isFastForward)
			StartCoroutine(NextAfterFastForwardDelay());
	}

	IEnumerator NextAfterFastForwardDelay()
	{
		yield return new WaitForSeconds(fastForwardDelay);
		if (isFastForward && isPlayedLine)
			HandleNext();
	}

	/// <summary>The next button.</summary>
	public void OnClickNext()
	{
		if (nextButtonComponent != null && (!nextButtonComponent.enabled || !nextButtonComponent.interactable))
			return;
		HandleNext();
	}

	/// <summary>Completes a line still being written; moves on (reports the step done) from a complete one.</summary>
	public void HandleNext()
	{
		if (!isPlayedLine)
		{
			CompleteLine();
			return;
		}
		StoryDialogueHandler.ReportScriptDoneDelegate reporter = reportToHandler;
		reportToHandler = null;
		if (reporter != null)
			reporter();
	}

	/// <summary>Fast forward was pressed while the line is being written: it is completed at once.</summary>
	public void InteruptAndFastForward()
	{
		CompleteLine();
	}

	public void ClearText()
	{
		StopWriting();
		strCharacterNameText = string.Empty;
		strDialogueText = string.Empty;
		SetShowingText(string.Empty);
		if (characterNameText != null)
			characterNameText.text = string.Empty;
		if (namePlate != null)
			namePlate.SetActive(false);
	}

	/// <summary>Shows the character's portrait at position (plus the portrait's own offset).</summary>
	public void ShowCharacter(int characterId, DialogueProfilePicInfo info, Vector3 position)
	{
		if (info == null)
			return;
		if (mProfilePicContainer != null && info.transform.parent != mProfilePicContainer.transform)
			info.transform.SetParent(mProfilePicContainer.transform, false);
		info.transform.localPosition = position + info.offsetPosition;
		info.SetProfile(characterId);
		info.gameObject.SetActive(true);
		if (!shownCharacters.Contains(info))
			shownCharacters.Add(info);
	}

	public void HideCharacter(DialogueProfilePicInfo info)
	{
		if (info == null)
			return;
		info.gameObject.SetActive(false);
		shownCharacters.Remove(info);
		if (speaker == info)
			speaker = null;
	}
}
