/*
 * Drives a story scene from a JSON script. On start it reads the StorySceneParam passed through
 * GlobalData, loads character layout data and the script asset, then preloads profile bundles,
 * prefab instances and character portraits before it plays the requested show. A show is a list of
 * story entries indexed by mCurrentShow and mCurrentScript. StartNextScript hands the current
 * entry to ProcessDialogue, which dispatches on its type, and each handler ends in
 * ReportScriptDone, either directly or through a callback given to a UI component.
 * ReportScriptDone advances the index and either schedules the next entry or runs EndOfDialogue,
 * whose stored reporter (PlayNext) chains to the next show or leaves the scene. Fast-forward mode
 * replaces the scripted music, background and wait delays with fastForwardDelay.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class StoryDialogueHandler : UIController
{
	/// <summary>
	/// Index of the current entry within the current show's story list. PlayTheShow sets it to -1
	/// so the first NextDialogue call moves it to 0.
	/// </summary>
	private int mCurrentScript;
	private int mCurrentShow;
	/// <summary>
	/// Row index within the current entry's content. NextDialogue resets it to -1 and NextRow
	/// advances it.
	/// </summary>
	private int mCurrentSubScript;

	private List<StoryDialogueDataServerData> storyDialogueList = new List<StoryDialogueDataServerData>();
 
	public int currentScript { get { return mCurrentScript; } }
	public int currentShow { get { return mCurrentShow; } }
	/// <summary>
	/// Entry count of the current show, or 0 before the script has been parsed.
	/// </summary>
	public int totalScript { get 
		{ 
			if (storyDialogue == null) 
			{
				return 0; 
			} 
			return storyDialogue.scripts[mCurrentShow].story.Count;
		} 
	}
	public int totalShow { get
		{ 
			if (storyDialogue == null) 
			{
				return 0;
			} 
			return storyDialogue.scripts.Count;
		} 
	}

	public delegate void ReportScriptDoneDelegate();
	public delegate void ReportScriptPlayBGDelegate(string BGname);

	public GameObject dialogueUI;
	[HideInInspector]
	public DialogueUI dialogueUIScript;
	public GameObject allUICanvas;
	[HideInInspector]
	public AnimeUIBase allUICanvasScript;

	public GameObject blackScreenDialogueUI;
	[HideInInspector]
	public BlackScreenDialogue blackScreenDialogueUIScript;

	public GameObject prefabUI;
	/// <summary>
	/// Prefab instances created by SetupData, keyed by asset name. PlayBG moves an instance from
	/// here into bgList instead of creating a copy, so one object can be referenced from both maps.
	/// </summary>
	private Dictionary<string, GameObject> prefabList = new Dictionary<string, GameObject>();

	public GameObject BGUI;
	/// <summary>
	/// Backgrounds already parented under BGUI; mCurrentBackground is the one currently in use.
	/// </summary>
	private Dictionary<string, GameObject> bgList = new Dictionary<string, GameObject>();
	private GameObject mCurrentBackground;

	public GameObject skipButton;
	public GameObject blackScreenSkip;
	public AnimationClip blackScreenSkipAnime;
	public GameObject closeButton;
	public UIDialogueHistory historyReview;

	private StoryDialogueDataServerData storyDialogue;
	/// <summary>
	/// Portrait holders built by SetupCharacter, keyed by character id.
	/// </summary>
	private Dictionary<int, DialogueProfilePicInfo> characterList = new Dictionary<int, DialogueProfilePicInfo>();
	/// <summary>
	/// Layout data for every character from the CharacterCasualData asset; DialoguePosition gives
	/// the on-screen spot for a portrait.
	/// </summary>
	private Dictionary<int, CharacterCasualDataServerData> mCharacterCasualData = new Dictionary<int, CharacterCasualDataServerData>();

	/// <summary>
	/// Callback run when a show finishes; EndDialogue clears it after use.
	/// </summary>
	private ReportScriptDoneDelegate reportToHandler;

	private StorySceneParam param;

	// Use this for initialization
	protected override void Start()
	{
		// Because of the exact-type check, a subclass of StorySceneParam is not accepted and
		// leaves param null, so Start returns without loading anything.
		if (GlobalData.GetInstance().paramToNextScene != null && GlobalData.GetInstance().paramToNextScene.GetType() == typeof(StorySceneParam))
		{
			param = (StorySceneParam)GlobalData.GetInstance().paramToNextScene;
		}

		if (param == null)
		{
			return;
		}

		if (param.scriptName == string.Empty)
		{
			ReturnScene();
			return;
		}

		if (dialogueUIScript != null)
		{
			// Character data must be loaded before PreloadScript, because PreloadCharacter later
			// looks up each preloaded id in mCharacterCasualData.
			LoadCharacterCasualData();
			PreloadScript(param.scriptName);
		}
	}

	void CompletedLoadAssetHandler()
	{
	}

	// Awake is called before Start()
	protected override void Awake()
	{
		mCamera.orthographicSize = BattleFieldCamera.Resize(mCamera.orthographicSize);
		currentScene = SceneID.STORY;
		base.Awake();
		dialogueUIScript = dialogueUI.GetComponent<DialogueUI>();
		dialogueUIScript.storyDialogueParent = this;
		blackScreenDialogueUIScript = blackScreenDialogueUI.GetComponent<BlackScreenDialogue>();
		allUICanvasScript = allUICanvas.GetComponent<AnimeUIBase>();
	}

	public void LoadCharacterCasualData()
	{
		string JSCharacter = AssetBundleController.GetInstance().GetJSText("CharacterCasualData");

		List<object> jsonCharacter = (List<object>)MiniJSON.Json.Deserialize(JSCharacter);

		for (int i = 0; i < jsonCharacter.Count; i++)
		{
			Dictionary<string, object> di = jsonCharacter[i] as Dictionary<string, object>;

			CharacterCasualDataServerData data = CharacterCasualDataServerData.Parse(di);

			// Dictionary.Add throws on a repeated id, so the asset must list each character once.
			mCharacterCasualData.Add(data.id, data);
		}
	}

	// ------------------------- interface ------------------------------------

	public void ReportScriptDone()
	{
		bool valid = NextDialogue();

		if (valid)
		{
			// The next entry starts on a later fixed update rather than inside this call, so
			// entries that report synchronously, such as SHOW and HIDE, do not nest
			// ProcessDialogue calls on the stack.
			StartCoroutine(StartNextScriptOnNextUpdate());
		}
		else
		{
			EndOfDialogue();
		}
	}

	public IEnumerator StartNextScriptOnNextUpdate()
	{
		yield return new WaitForFixedUpdate();

		StartNextScript();
	}

	public void ReturnScene()
	{
		// Fades from black to the parameter's next scene, or to the main screen when no parameter
		// arrived.
		if (param != null)
		{
			AutoFade.LoadLevelAsync(param.nextScene, 0, 0, new Color(0f, 0f, 0f));
		}
		else
		{
			AutoFade.LoadLevelAsync(ScreenId.MAIN_SCREEN, 0, 0, new Color(0f, 0f, 0f));
		}
	}

	IEnumerator PlayNextOnNextFrame(int nextId)
	{
		yield return new WaitForFixedUpdate();
		
		PlayTheShow(nextId, PlayNext);
	}

	public void PlayNext()
	{
		// When the parameter turns off chaining, finishing one show leaves the scene. Otherwise
		// shows play in order: with 3 shows and mCurrentShow 1, show 2 plays next, and after show
		// 2 the scene is left.
		if (param != null && !param.autoNextScript)
		{
			ReturnScene();
			return;
		}

		if (storyDialogue.scripts.Count > (mCurrentShow + 1))
		{
			StartCoroutine(PlayNextOnNextFrame(mCurrentShow+1));
		}
		else
		{
			ReturnScene();
		}
	}

	/// <summary>
	/// Plays the dialogue at specified id
	/// </summary>
	/// <param name="showId">Show identifier.</param>
	public void PlayTheShow(int showId, ReportScriptDoneDelegate theReporter)
	{
		// With no parsed script or an out-of-range show id, the reporter runs at once and no index
		// changes.
		if (storyDialogue == null)
		{
			theReporter();
			return;
		}

		if (showId >= storyDialogue.scripts.Count)
		{
			theReporter();
			return;
		}

		allUICanvasScript.enable = true;

		// Both indices start at -1 so that NextDialogue below lands on entry 0.
		mCurrentScript = -1;
		mCurrentSubScript = -1;
		mCurrentShow = showId;

		reportToHandler = theReporter;

		bool valid = NextDialogue();

		// If the show has no entries, nothing starts and the reporter is not called from here.
		if (valid)
		{
			skipButton.SetActive(storyDialogue.scripts[mCurrentShow].canSkip);
			// The show's background is registered but kept hidden (initShow false); the first
			// SCRIPT entry activates it.
			PlayBG(storyDialogue.scripts[mCurrentShow].background, false);
			StartNextScript();
		}
	}

	/// <summary>
	/// Switches the active background to bgName. The first time a name is used, the matching
	/// preloaded prefab instance is moved under BGUI and recorded in bgList. Names with no
	/// preloaded prefab are ignored, and an empty name keeps the current background.
	/// </summary>
	public void PlayBG(string bgName, bool initShow = true)
	{
		if (bgName != string.Empty)
		{
			if (!bgList.ContainsKey(bgName) && prefabList.ContainsKey(bgName))
			{
				GameObject go = prefabList[bgName];
				FixBackgoundBug(go);

				go.transform.SetParent(BGUI.transform);
				go.transform.localPosition = Vector3.zero;
				bgList.Add(bgName, go);
				bgList[bgName].SetActive(initShow);
			}

			if (bgList.ContainsKey(bgName) && mCurrentBackground != bgList[bgName])
			{
				if (mCurrentBackground != null)
				{
					mCurrentBackground.SetActive(false);
				}
				
				mCurrentBackground = bgList[bgName];
				// initShow decides visibility, so a caller can swap the current background without
				// showing it yet.
				mCurrentBackground.SetActive(initShow);
			}
		}
	}

	/// <summary>
	/// Handles BACKGROUND entries: it waits the entry's delay, then shows the background and
	/// reports the entry done. The lookup into prefabList has no presence check, so the name must
	/// have been preloaded.
	/// </summary>
	public IEnumerator PlayBGDelay(string bgName, float delay)
	{
		if (isFastForward)
		{
			delay = fastForwardDelay;
		}

		yield return new WaitForSeconds(delay);
		
		if (bgName != string.Empty)
		{
			if (!bgList.ContainsKey(bgName))
			{
				GameObject go = prefabList[bgName];
				FixBackgoundBug(go);
				
				go.transform.SetParent(BGUI.transform);
				go.transform.localPosition = Vector3.zero;
				bgList.Add(bgName, go);
				bgList[bgName].SetActive(true);
			}

			if (mCurrentBackground != bgList[bgName])
			{
				if (mCurrentBackground != null)
				{
					mCurrentBackground.SetActive(false);
				}

				mCurrentBackground = bgList[bgName];
				mCurrentBackground.SetActive(true);
			}
		}

		// This is reported even when bgName is empty, so an empty BACKGROUND entry acts as a plain
		// delay.
		ReportScriptDone();
	}

	/// <summary>
	/// Replaces every SpriteRenderer material whose name contains "Default", including those on
	/// inactive children, with defaultMaterial. It runs on each prefab instance when it is created
	/// and again when it becomes a background.
	/// </summary>
	void FixBackgoundBug(GameObject go)
	{
		SpriteRenderer[] SpriteList = go.GetComponentsInChildren<SpriteRenderer>(true);
		foreach (SpriteRenderer item in SpriteList)
		{
			if (item.material != null && item.material.name.Contains("Default"))
			{
				item.material = defaultMaterial;
			}
		}
	}

	public void StartNextScript()
	{
		// The entry is looked up by mCurrentShow and mCurrentScript, so NextDialogue must already
		// have moved mCurrentScript into range. ProcessDialogue's result is not used here.
		if (storyDialogue.scripts[mCurrentShow].story[mCurrentScript] != null)
		{
			ProcessDialogue(storyDialogue.scripts[mCurrentShow].story[mCurrentScript]);
		}
	}

	public bool NextDialogue()
	{
		mCurrentSubScript = -1;
		// Pre-increment: starting from -1, the first call yields 0 and returns true for any
		// non-empty story.
		return (++mCurrentScript) < storyDialogue.scripts[mCurrentShow].story.Count;
	}

	public bool NextRow()
	{
		// Within this class it is called once per SCRIPT entry, right after NextDialogue has reset
		// the row to -1, so it only checks that the entry has at least one content row.
		return (++mCurrentSubScript) < storyDialogue.scripts[mCurrentShow].story[mCurrentScript].content.Count;
	}

	void PlayBGM(string BGMname1, string BGMname2, float delay)
	{
		StartCoroutine(PlayBGMDelay(BGMname1, BGMname2, delay));
	}

	/// <summary>
	/// Waits the delay, or fastForwardDelay in fast-forward, and then plays BGMname1.
	/// </summary>
	private IEnumerator PlayBGMDelay(string BGMname1, string BGMname2, float delay)
	{
		if (isFastForward)
		{
			delay = fastForwardDelay;
		}
		yield return new WaitForSeconds(delay);

		AudioController.PlayBGM(BGMname1, true);
	}

	void StopBGM(float delay)
	{
		if (isFastForward)
		{
			delay = fastForwardDelay;
		}
		StartCoroutine(StopBGMDelay(delay));
	}

	private IEnumerator StopBGMDelay(float delay)
	{
		yield return new WaitForSeconds(delay);

		AudioController.StopBGM();
		AudioController.StopBGM2();
		AudioController.StopBGMEffect();
	}

	/// <summary>
	/// Processes the dialogue.
	/// </summary>
	/// <returns><c>true</c>, if dialogue was processed, <c>false</c> otherwise.</returns>
	/// <param name="data">Data.</param>
	private bool ProcessDialogue(StoryServerData data)
	{
		// A stop flag takes priority. Otherwise a start track is played (paired with the loop
		// track, or with itself when there is none), and a loop-only entry plays the loop track.
		// An entry with neither name leaves the music unchanged.
		if (data.BGM != null)
		{
			if (data.BGM.isStop)
			{
				StopBGM(data.BGM.delay);
			}
			else if (data.BGM.start != string.Empty)
			{
				if (data.BGM.loop != string.Empty)
				{
					PlayBGM(data.BGM.start, data.BGM.loop, data.BGM.delay);
				}
				else
				{
					PlayBGM(data.BGM.start, data.BGM.start, data.BGM.delay);
				}
			}
			else if (data.BGM.loop != string.Empty)
			{
				PlayBGM(data.BGM.loop, data.BGM.loop, data.BGM.delay);
			}
		}

		// The type is matched case-insensitively after trimming, so " script " acts as SCRIPT.
		// Each handled branch leads to ReportScriptDone, directly or through a callback. Unknown
		// types get only the BGM handling above.
		switch (data.type.ToUpper().Trim())
		{
			case "SCRIPT":
				// A background staged hidden by PlayTheShow becomes visible at the first spoken
				// line.
				if (mCurrentBackground != null)
				{
					mCurrentBackground.SetActive(true);
				}
				bool valid = NextRow();
				
				if (valid)
				{
					ProcessScript(data);
				}
				else
				{
					// An entry with no content rows returns false and reports nothing.
					return false;
				}
				
				break;
			
			case "PREFAB":
				// PREFAB, BLACKSCREEN, BACKGROUND and WAIT entries read content[0], so each needs
				// at least one content row.
				ProcessPrefab(data.content[0]);
				break;
			
			case "SHOW":
				ProcessShow(data);
				ReportScriptDone();
				break;
			
			case "HIDE":
				ProcessHide(data);
				dialogueUIScript.ClearText();
				ReportScriptDone();
				break;

			case "BLACKSCREEN":
				ProcessBlackScreenScript(data.content[0]);
				break;

			case "BACKGROUND":
				StartCoroutine(PlayBGDelay(data.content[0].script, data.content[0].delay));
				break;
			
			case "WAIT":
				// The delay is truncated to whole seconds: 2.7 waits 2 seconds, and anything under
				// 1 waits 0.
				ProcessWait((int)data.content[0].delay);
				break;
			default:
				
				break;
		}
		
		return true;
	}

	private void ProcessClear()
	{
		dialogueUIScript.ClearText();
		ReportScriptDone();
	}

	private void ProcessWait(int seconds)
	{
		if (isFastForward)
		{
			// With the default 0.001, the cast to int gives 0, so the wait is zero seconds.
			seconds = (int)(fastForwardDelay);
		}

		// The next button is made non-interactive for the wait; this method does not turn it back
		// on.
		dialogueUIScript.nextButtonComponent.interactable = false;

		StartCoroutine(LetsWait(seconds));
	}

	private IEnumerator LetsWait(int seconds)
	{
		yield return new WaitForSeconds(seconds);
		ReportScriptDone();
	}

	private void ShowCharacter(int characterId)
	{
		// Both maps are indexed directly, so this throws if the id was not preloaded.
		dialogueUIScript.ShowCharacter(characterId, characterList[characterId], new Vector3(mCharacterCasualData[characterId].DialoguePosition.x, mCharacterCasualData[characterId].DialoguePosition.y, 0f));
	}

	private void HideCharacter(int characterId)
	{
		dialogueUIScript.HideCharacter(characterList[characterId]);
	}

	private void HideAll()
	{
		foreach (DialogueProfilePicInfo item in characterList.Values)
		{
			dialogueUIScript.HideCharacter(item);
		}
	}

	private void ShowAll()
	{
		foreach (KeyValuePair<int, DialogueProfilePicInfo> item in characterList)
		{
			int id = item.Key;
			// Every id in characterList also has casual data. PreloadCharacter indexes
			// mCharacterCasualData with the same ids before SetupCharacter can run, so a missing
			// id would already have thrown there.
			dialogueUIScript.ShowCharacter(id, characterList[id], new Vector3(mCharacterCasualData[id].DialoguePosition.x, mCharacterCasualData[id].DialoguePosition.y, 0f));
		}
	}

	private void ProcessBlackScreenScript(ContentServerData data)
	{
		// The dialogue box and its next button are switched off while the black screen plays, and
		// the black screen receives ReportScriptDone as its completion callback.
		dialogueUIScript.nextButtonComponent.enabled = false;
		dialogueUIScript.nextButtonComponent.interactable = false;
		dialogueUIScript.enable = false;
		blackScreenDialogueUIScript.enable = true;
		blackScreenDialogueUIScript.Play(ReportScriptDone, data.script);
	}

	private void ProcessScript(StoryServerData data)
	{
		blackScreenDialogueUIScript.enable = false;

		int characterId = (int)data.charID;

		// Portrait and position are passed only when the speaker has both layout data and a
		// preloaded portrait; otherwise the line plays without a portrait.
		if (mCharacterCasualData.ContainsKey(characterId) && characterList.ContainsKey(characterId))
		{
			dialogueUIScript.Play(ReportScriptDone, characterId, data.charName, data.content, characterList[characterId], new Vector3(mCharacterCasualData[characterId].DialoguePosition.x, mCharacterCasualData[characterId].DialoguePosition.y, 0f));
		}
		else
		{
			dialogueUIScript.Play(ReportScriptDone, characterId, data.charName, data.content);
		}

		dialogueUIScript.enable = true;

		// Every played line is also appended to the history log.
		historyReview.AddItem(data);
	}

	private void ProcessPrefab(ContentServerData data)
	{
		dialogueUIScript.nextButtonComponent.interactable = false;
		blackScreenDialogueUIScript.enable = false;
		StartCoroutine(ProcessPrefabDelay(data));
	}

	private IEnumerator ProcessPrefabDelay(ContentServerData data)
	{
		// Waits one frame before activating the prefab.
		yield return 0;
		if (prefabList.ContainsKey(data.script))
		{
			prefabList[data.script].SetActive(true);
			// The script is looked up on the root first, then among its children. It reports back
			// through ReportScriptDone and can switch backgrounds through PlayBG.
			DialoguePrefabScript prefabScript = prefabList[data.script].GetComponent<DialoguePrefabScript>();
			if (prefabScript == null)
			{
				prefabScript = prefabList[data.script].transform.GetComponentInChildren<DialoguePrefabScript>();
			}
			if (prefabScript != null)
			{
				prefabScript.Play(ReportScriptDone, data, bgName => PlayBG(bgName), isFastForward);
			}
		}
	}

	private void ProcessShow(StoryServerData data)
	{
		// A charID of 0 means all preloaded characters.
		if (data.charID == 0)
		{
			ShowAll();
		}
		else
		{
			ShowCharacter((int)data.charID);
		}
	}

	private void ProcessHide(StoryServerData data)
	{
		if (data.charID == 0)
		{
			HideAll();
		}
		else
		{
			HideCharacter((int)data.charID);
		}
		// A HIDE entry whose first content row reads DIALOGUE, in any case, also hides the
		// dialogue box.
		if (data.content[0].script.ToUpper() == "DIALOGUE")
		{
			dialogueUIScript.enable = false;
		}
	}

	public void SkipDialogue()
	{
		// In the tutorial world, the skip is saved in PlayerPrefs under SkipTutorStory before the
		// show ends.
		if (GlobalData.GetInstance().currentWorld == World.TUTOR)
		{
			PlayerPrefs.SetInt("SkipTutorStory", 1);
			PlayerPrefs.Save();
		}
		EndOfDialogue();
	}

	public void EndOfDialogue()
	{
		AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");

		blackScreenDialogueUIScript.enable = false;
		dialogueUIScript.enable = false;

		prefabUI.SetActive(false);
		if (mCurrentBackground != null)
		{
			mCurrentBackground.SetActive(false);
		}
		// blackScreenSkip is shown and faded to opaque while EndDialogue waits 2.5 seconds, so the
		// reporter runs behind a black screen.
		blackScreenSkip.SetActive(true);
		
		StartCoroutine(BlackScreenFadeInAnime());
		allUICanvasScript.enable = false;
		skipButton.SetActive(false);
		// Only stop everything when the story is done.
		StartCoroutine(EndDialogue());
	}

	public IEnumerator BlackScreenFadeInAnime()
	{
		Image anime = blackScreenSkip.GetComponent<Image>();

		float step = 0.1f;
		// Alpha steps through 0, 0.1 and so on, one step per fixed update, about eleven steps in
		// all. Float rounding can stop the loop just short of 1, so alpha is set to exactly 1
		// afterwards.
		for (float i = 0f; i <= 1f; i += step)
		{
			anime.color = new Color(anime.color.r, anime.color.g, anime.color.b, i);
			
			yield return new WaitForFixedUpdate();
		}
		
		anime.color = new Color(anime.color.r, anime.color.g, anime.color.b, 1f);
	}

	public IEnumerator EndDialogue()
	{
		yield return new WaitForSeconds(2.5f);
		// The reporter is nulled after it runs, so a second EndOfDialogue, such as a skip during
		// the ending, does not invoke it again. PlayNext schedules the next show for a later fixed
		// update, so the reporter that PlayTheShow stores then is not cleared here.
		if (reportToHandler != null)
		{
			// Hack to stop Worlds from inheriting Story Dialogue BGM/SFX
			AudioController.StopBGM();
			AudioController.StopBGM2();
			AudioController.StopBGMEffect();

			reportToHandler();
			reportToHandler = null;
		}
	}

	#region Preload Script

	/// <summary>
	/// Shows the loading indicator and requests the JSON for param.scriptName; parsing continues in
	/// DownloadScriptDataSccess.
	/// </summary>
	public void PreloadScript(string scriptPrefabName)
	{
		UIController.getInstance().showLoading();

		storyDialogueList.Clear();
		mCurrentScript = 0;

		AssetBundleController.GetInstance().LoadJSAsset(param.scriptName, 0, new AssetBundleController.AssetBundleCallback(DownloadScriptDataSccess), true);
	}

	public void DownloadScriptDataSccess(bool success)
	{
		// Runs in order: parse the script, request each character's profile bundle, then start the
		// download whose completion builds the scene.
		string JSData = AssetBundleController.GetInstance().GetJSText(param.scriptName);

		Dictionary<string, object> json = (Dictionary<string, object>)MiniJSON.Json.Deserialize(JSData);

		storyDialogue = StoryDialogueDataServerData.Parse(json);

		UIController.getInstance().hideLoading();

		PreloadCharacter();

		storyDialogueList.Clear();

		AssetBundleController.GetInstance().StartDownload(true, DownloadAssetHandler);
	}

	private void DownloadAssetHandler(bool success)
	{
		if (success)
		{
			// After the download, prefab instances are built first, then portraits, then the
			// requested show plays with PlayNext as the reporter that chains shows.
			SetupData();
			SetupPrefab();
			SetupCharacter();
			
			PlayTheShow(param.scriptId, PlayNext);
		}
		else
		{
			UIController.getInstance().PromptDownloadError();
		}
	}

	public void SetupData()
	{
		if (storyDialogue == null)
		{
			return;
		}

		// The prefab root is inactive while instances are created and attached, then re-enabled.
		// Each instance stays inactive until a PREFAB entry or PlayBG activates it.
		prefabUI.SetActive(false);

		for (int i = 0; i < storyDialogue.preload.prefabs.Count; ++i)
		{
			if (storyDialogue.preload.prefabs[i].prefabscontent != null)
			{
				// The same string serves as both bundle name and asset name.
				GameObject prefab = AssetBundleController.GetInstance().GetAsset<GameObject>(storyDialogue.preload.prefabs[i].prefabscontent, storyDialogue.preload.prefabs[i].prefabscontent);

				if (prefab != null)
				{
					GameObject go = Instantiate(prefab) as GameObject;
					
					FixBackgoundBug(go);

					go.transform.SetParent(prefabUI.transform);
					go.transform.localPosition = Vector3.zero;
					// A repeated prefab name throws here.
					prefabList.Add(storyDialogue.preload.prefabs[i].prefabscontent, go);
					prefabList[storyDialogue.preload.prefabs[i].prefabscontent].SetActive(false);
				}
			}
		}
		
		prefabUI.SetActive(true);
	}

	public void SetupPrefab()
	{
	}

	public void SetupCharacter()
	{
		if (storyDialogue == null)
		{
			return;
		}

		for (int i = 0; i < storyDialogue.preload.characters.Count; i++)
		{
			// Ids of 0 or less are skipped.
			if (storyDialogue.preload.characters[i].characterscontent > 0)
			{
				int id = (int)storyDialogue.preload.characters[i].characterscontent;
				GameObject ProfilePicContainer = (GameObject)Instantiate(Resources.Load("Characters/ProfilePicContainer", typeof(GameObject)));
				ProfilePicContainer.name = "CharacterProfilePic_" + id;
				DialogueProfilePicInfo dialogueProfilePicInfo = ProfilePicContainer.AddComponent<DialogueProfilePicInfo>();
				dialogueProfilePicInfo.id = id;


				HeroProfile_TextureRawBundle textureRawBundle = DLC.Loader.GetTextureRawBundle<HeroProfile_TextureRawBundle>(UIHeroData.GetAssetName(id, UIHeroData.AssetType.PROFILE));

				if (textureRawBundle != null)
				{
					// The X offset is negated and Y is kept: offsets (30, 12) give (-30, 12, 0).
					dialogueProfilePicInfo.offsetPosition = new Vector3(-textureRawBundle.dialogueOffsetX, textureRawBundle.dialogueOffsetY, 0f);
					// Setting the component's name renames the container object, so the name given
					// above is replaced by the bundle's name, or by the bare id when no bundle is
					// found.
					dialogueProfilePicInfo.name = textureRawBundle.name;
					dialogueProfilePicInfo.AddProfile(id, textureRawBundle.GetSprite());
					dialogueProfilePicInfo.SetProfile(id);
				}
				else
				{
					dialogueProfilePicInfo.offsetPosition = Vector3.zero;
					dialogueProfilePicInfo.name = id.ToString();
				}

				if (ProfilePicContainer != null)
				{
					// A repeated id throws here. Containers start inactive under the dialogue UI's
					// portrait holder.
					characterList.Add(id, dialogueProfilePicInfo);

					ProfilePicContainer.SetActive(false);
					ProfilePicContainer.transform.SetParent(dialogueUIScript.mProfilePicContainer.transform);
				}
			}
		}

	}

	public void PreloadCharacter()
	{
		if (storyDialogue == null)
		{
			return;
		}
		
		for (int i = 0; i < storyDialogue.preload.characters.Count; i++)
		{
			if (storyDialogue.preload.characters[i].characterscontent > 0)
			{
				// Throws if a preloaded character has no casual data, which stops the load before
				// the download starts.
				CharacterCasualDataServerData data = mCharacterCasualData[(int)storyDialogue.preload.characters[i].characterscontent];

				// The id is padded to four digits: id 12 requests char_0012_profile.lz4.
				AssetBundleController.GetInstance().LoadAsset(string.Format("char_{0:D4}_{1}", data.id, "profile") + ".lz4");
			}
		}
	}

	private void OnDestroy()
	{
		ReleaseCache();
	}

	public void ReleaseCache()
	{
		if (storyDialogue == null)
		{
			return;
		}

		for (int i = 0; i < storyDialogue.preload.prefabs.Count; ++i)
		{
			if (storyDialogue.preload.prefabs[i].prefabscontent != null)
			{
				// Releases each preloaded prefab asset by the same name SetupData loaded it with.
				AssetBundleController.GetInstance().ReleaseAsset(storyDialogue.preload.prefabs[i].prefabscontent);
			}
		}
	}
	#endregion
	
	#region Fast Forward
	[HideInInspector]
	public bool isFastForward = false;
	public GameObject fastForwardBtn;
	public GameObject fastForwardStopBtn;
	public Material defaultMaterial;

	/// <summary>
	/// Delay in seconds used in place of scripted delays while fast-forwarding.
	/// </summary>
	public float fastForwardDelay = 0.001f;

	public void fastForwardStart()
	{
		// Acts as a toggle: a second press ends fast-forward.
		if (isFastForward)
		{
			fastForwardEnd();
			return;
		}
		fastForwardBtn.SetActive(false);
		fastForwardStopBtn.SetActive(true);
		isFastForward = true;

		// If the current line has finished, it moves on; otherwise the running line is handed to
		// InteruptAndFastForward.
		if (dialogueUIScript.isPlayedLine)
		{
			dialogueUIScript.HandleNext();
		}
		else
		{
			dialogueUIScript.InteruptAndFastForward();
		}
	}

	public void fastForwardEnd()
	{
		fastForwardBtn.SetActive(true);
		fastForwardStopBtn.SetActive(false);
		isFastForward = false;

		// Ending fast-forward also advances past a finished line.
		if (dialogueUIScript.isPlayedLine)
		{
			dialogueUIScript.HandleNext();
		}
	}
	#endregion
}
