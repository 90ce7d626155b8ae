/*
 * Drives the loading scene. Once the loading UI is shown and any fade has ended, it reads the
 * SwitchSceneParam left in GlobalData, queues the text and data assets the target scene needs with
 * AssetBundleController, and starts the download with CompletedDLC as the callback. On success
 * CompletedDLC runs LoadAyncScene, which holds the screen for up to defaultMinDelay seconds while
 * the downloading UI is showing and then hands off to AutoFade; on failure it shows the download
 * error prompt. Story scenes take an extra step through finishedDLStory, which parses the loaded
 * script and queues its preload assets. The sceneParam field is set in DoItAfterUIShow and read by
 * every later step.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;
using System;

public class UILoadingController : UIController {
	public Camera camera;
	private SwitchSceneParam sceneParam;

	public float defaultMinDelay = 3f;

	public DateTime currentDateTime = DateTime.MinValue;

	protected override void Awake () {
		base.Awake();
		currentScene = SceneID.LOADING;
	}

	protected override void Start () {
		base.Start();
		// Resizes the camera through BattleFieldCamera.Resize before the loading UI is attached.
		camera.orthographicSize = BattleFieldCamera.Resize(camera.orthographicSize);

		// Parents the loading UI under this controller and has its canvas render through mCamera.
		if (uILoading != null) {
			uILoading.GetComponent<Canvas> ().worldCamera = mCamera;
			uILoading.transform.SetParent (this.transform);
			uILoading.transform.localPosition = new Vector3 (0, 0, -8);
		}

		uILoading.SetActive (true);
		uILoading.Show ();
		uIDownloading.setupTutorial ();
	 	StartCoroutine(DoItAfterUIShow());
		// Recorded as the start of the minimum display time that LoadAyncScene measures against.
		currentDateTime = DateTime.Now;
	}

	private System.Collections.IEnumerator DoItAfterUIShow()
	{
		// Waits one fixed update, then until AutoFade stops fading, so queueing starts only once
		// no fade is running.
		yield return new WaitForFixedUpdate();
		while (AutoFade.Fading) {
			yield return 0;
		}

		sceneParam = GlobalData.GetInstance().paramToNextScene as SwitchSceneParam;
		// Without a SwitchSceneParam nothing is queued, and CompletedDLC is not reached from here.
		if(sceneParam!=null) {
			HandleDifferentScreenDownload(sceneParam.nextScene, sceneParam.handleDLC);
		}
	}

	/// <summary>
	/// This is the callback for every StartDownload in this class; only a successful download moves
	/// on to the next scene.
	/// </summary>
	public void CompletedDLC ( bool success ) {
		if (success) {
			StartCoroutine ( LoadAyncScene() );
		} else {
			PromptDownloadError ( );
		}
	}

	public void HandleDifferentScreenDownload(string nextScene, bool handleDLC)
	{
		// Battle, hunter, mini game and new tutorial scenes share the text, tutorial and character
		// data plus the stage prefabs. The first StartDownload argument is true only when
		// something is queued.
		if(nextScene==ScreenId.BATTLE_SCREEN || nextScene == ScreenId.HUNTER || nextScene == ScreenId.MINI_GAME|| nextScene== ScreenId.NEWTUTORIAL )
		{
			AssetBundleController.GetInstance ().LoadJSAsset ("text"+ServerConnection.GetInstance().GetSuffix(), 0, ServerConnection.GetInstance().SetupText, true, false);
			AssetBundleController.GetInstance ().LoadJSAsset ("tutorial"+ServerConnection.GetInstance().GetSuffix(), 0, null, true, false);
			AssetBundleController.GetInstance ().LoadJSAsset ("CharacterCasualData", 0, null, true, false);
			StageDataLoader.GetInstance().LoadPrefab (false, string.Empty);
			AssetBundleController.GetInstance().StartDownload((AssetBundleController.GetInstance().assetStack.Count>0), 
			                                                  new AssetBundleController.AssetBundleCallback(this.CompletedDLC) );
		}
		else if(nextScene==ScreenId.TUTORIAL1 || nextScene==ScreenId.TUTORIAL2 || nextScene==ScreenId.TUTORIAL3 || 
		        nextScene==ScreenId.TUTORIAL4 || nextScene==ScreenId.TUTORIAL5)
		{
			AssetBundleController.GetInstance ().LoadJSAsset ("text"+ServerConnection.GetInstance().GetSuffix(), 0, ServerConnection.GetInstance().SetupText, true, false);
			AssetBundleController.GetInstance ().LoadJSAsset ("tutorial"+ServerConnection.GetInstance().GetSuffix(), 0, null, true, false);
			AssetBundleController.GetInstance ().LoadJSAsset ("CharacterCasualData", 0, null, true, false);
			StageDataLoader.GetInstance().LoadPrefab (false, string.Empty);
			// Tutorial scenes pass false to StartDownload whatever is queued, and they also show
			// the loading overlay.
			AssetBundleController.GetInstance ().StartDownload (false, new AssetBundleController.AssetBundleCallback (this.CompletedDLC));
			UIController.getInstance ().showLoading ();
		}
		else if(nextScene == ScreenId.PRACTICE_MODE)
		{
			AssetBundleController.GetInstance ().LoadJSAsset ("text"+ServerConnection.GetInstance().GetSuffix(), 0, ServerConnection.GetInstance().SetupText, true, false);
			AssetBundleController.GetInstance ().LoadJSAsset ("tutorial"+ServerConnection.GetInstance().GetSuffix(), 0, null, true, false);
			// Practice mode queues the PraticeStage asset instead of the stage prefabs and the
			// casual data.
			AssetBundleController.GetInstance ().LoadAsset ("PraticeStage", 0, null, true, true, false, false);
			AssetBundleController.GetInstance().StartDownload( (AssetBundleController.GetInstance().assetStack.Count>0), 
			                                                  new AssetBundleController.AssetBundleCallback(this.CompletedDLC) );
		}
		else if(nextScene==ScreenId.MAIN_SCREEN)
		{
			AssetBundleController.GetInstance().LoadJSAsset ("text"+ServerConnection.GetInstance().GetSuffix(), 0, ServerConnection.GetInstance().SetupText, true, false);
			AssetBundleController.GetInstance().LoadJSAsset ("tutorial"+ServerConnection.GetInstance().GetSuffix(), 0, null, true, false);
			// Only with handleDLC does the main screen queue the login resources, every asset of
			// each DLC character and each stage story. loginDLC is cleared afterwards, so the
			// login resources are queued once.
			if(handleDLC) {
				// Unused DLC is cleared only while the saved key differs from
				// ServerConnection.bundleVersion.
				if(PlayerPrefs.GetString ("clientVersionClearDLC", string.Empty) != ServerConnection.bundleVersion) {
					DB.GetInstance ().ClearUnusedDLC ();
				}

				Dictionary<int, BagHeroes> dlc = ServerConnection.GetInstance().GetAllDLCCharacters();
				ResourceData loginDLC = GlobalData.GetInstance().loginDLC;
				if(loginDLC!=null) {
					foreach(ResourceContentData rcd in loginDLC.resourceData) {
						AssetBundleController.GetInstance().LoadAsset(rcd.file, rcd.resourceID, null, false, false, false, false);
					}
				}

				if(dlc.Count>0) {
					foreach(KeyValuePair<int, BagHeroes> pair in dlc) {
						List<string> assetNames = UIHeroData.GetAllRelativeAssetNames(pair.Value);

						foreach(string assetName in assetNames) {
							AssetBundleController.GetInstance().LoadAsset(assetName, 0, null, false, false, false, false);
						}
					}
				}

				List<StageStaticInfo> listStages = ServerConnection.GetInstance().GetAllStages();
				foreach(StageStaticInfo stageInfo in listStages) {
					// Stories with a null or empty name are skipped.
					if(!string.IsNullOrEmpty(stageInfo.story) && stageInfo.story!= string.Empty)
						AssetBundleController.GetInstance().LoadJSAsset(stageInfo.story, 0, null, false, false);
				}

				GlobalData.GetInstance().loginDLC=null;
			}

			// The loading UI is hidden whenever anything is queued for download.
			if(AssetBundleController.GetInstance().assetStack.Count > 0)
			{
				uILoading.Hide();
			}

			AssetBundleController.GetInstance().StartDownload( 
			                                                  (AssetBundleController.GetInstance().assetStack.Count>0), 
			                                                  new AssetBundleController.AssetBundleCallback(this.CompletedDLC) );
		}
		else if(nextScene==ScreenId.STORY_SCENE)
		{
			AssetBundleController.GetInstance().LoadJSAsset ("text"+ServerConnection.GetInstance().GetSuffix(), 0, ServerConnection.GetInstance().SetupText, true, false);
			AssetBundleController.GetInstance().LoadJSAsset ("tutorial"+ServerConnection.GetInstance().GetSuffix(), 0, null, true, false);
			AssetBundleController.GetInstance().LoadJSAsset ("CharacterCasualData", 0, null, true, false);
			// The cast needs the story scene to have been given a StorySceneParam; a parameter of
			// another type throws InvalidCastException.
			string nameScript = ((StorySceneParam)sceneParam.paramsToNextScene).scriptName;

			// With an empty script name no script is queued and the download starts directly
			// through finishedDLStory.
			if(nameScript != string.Empty)
			{
				AssetBundleController.GetInstance().LoadJSAsset(nameScript, 0, 
				                                                new AssetBundleController.AssetBundleCallback(finishedDLStory), true, false);				
			}
			else
			{
				finishedDLStory(true);
			}
		}
		else if(nextScene == ScreenId.PRACTICE_MODE)
		{
			AssetBundleController.GetInstance().StartDownload(
				(AssetBundleController.GetInstance().assetStack.Count>0), 
				new AssetBundleController.AssetBundleCallback(this.CompletedDLC) );
		}
		else {
			// Scenes with no assets to fetch go straight on to loading the next scene.
			CompletedDLC(true);
		}
	}

	/// <summary>
	/// Runs after the story script has loaded, or directly when the script name is empty; the
	/// success flag is not read. It builds a map of casual data keyed by id, queues the profile
	/// asset of each preloaded character and each named prefab, and then starts the download.
	/// </summary>
	public void finishedDLStory(bool success)
	{
		string nameScript = ((StorySceneParam)sceneParam.paramsToNextScene).scriptName;
		if(nameScript != string.Empty)
		{			
			string textJS = AssetBundleController.GetInstance().GetJSText(nameScript);
			string casual = AssetBundleController.GetInstance().GetJSText("CharacterCasualData");
			List<object> listCasual = (List<object>)Json.Deserialize(casual);
			Dictionary<int, CharacterCasualDataServerData> dicCharacterCasual = new Dictionary<int, CharacterCasualDataServerData>();
			// CharacterCasualData is queued in the story branch before this runs, and a duplicate
			// id would make Add throw.
			for(int i = 0; i < listCasual.Count; i++)
			{
				CharacterCasualDataServerData data = CharacterCasualDataServerData.Parse(listCasual[i] as Dictionary<string, object>);
				dicCharacterCasual.Add(data.id, data);
			}
			Dictionary<string, object> data2 = (Dictionary<string, object>)Json.Deserialize(textJS);
			StoryDialogueDataServerData storyScript = StoryDialogueDataServerData.Parse(data2);
			//check preload
			for(int i = 0; i < storyScript.preload.characters.Count; i++)
			{
				// Characters with a value of 0 or below are skipped; any other value must be a key
				// in the map, or the lookup throws KeyNotFoundException.
				if(storyScript.preload.characters[i].characterscontent>0)
				{
					CharacterCasualDataServerData dataCasual = dicCharacterCasual[(int)storyScript.preload.characters[i].characterscontent];
					// Profile asset names get ".lz4" appended.
					AssetBundleController.GetInstance().LoadAsset(UIHeroData.GetAssetName(dataCasual.id, UIHeroData.AssetType.PROFILE)+ ".lz4", 0, null, false, false, false, false);
				}
			}
			for(int i = 0; i < storyScript.preload.prefabs.Count; i++)
			{
				if(storyScript.preload.prefabs[i].prefabscontent!= string.Empty)
					AssetBundleController.GetInstance().LoadAsset(storyScript.preload.prefabs[i].prefabscontent, 0, null, false, true, false, false);
			}
		}

		string nextScene = ((StorySceneParam)sceneParam.paramsToNextScene).nextScene;

		// Story scenes that lead into a battle, tutorial, hunter or mini game scene also queue the
		// stage prefabs before the download.
		if(nextScene==ScreenId.BATTLE_SCREEN || nextScene == ScreenId.TUTORIAL1 || nextScene == ScreenId.TUTORIAL2 ||
		   nextScene == ScreenId.TUTORIAL3 || nextScene == ScreenId.TUTORIAL4 || nextScene == ScreenId.TUTORIAL5 ||
		   nextScene == ScreenId.HUNTER || nextScene == ScreenId.MINI_GAME)
		{
			StageDataLoader.GetInstance().LoadPrefab (false, string.Empty);
		}

		AssetBundleController.GetInstance().StartDownload((AssetBundleController.GetInstance().assetStack.Count>0),
		                                                   new AssetBundleController.AssetBundleCallback(this.CompletedDLC));
	}

	public IEnumerator LoadAyncScene () {
		// An empty nextScene ends the coroutine without switching scenes or hiding the loading UI.
		if(sceneParam.nextScene!=string.Empty) {
			var nextScene = sceneParam.nextScene;
			var b = sceneParam.b;

			float timeDiff = 0;
			if(UIController.getInstance().uIDownloading.isShowing && UIController.getInstance().uIDownloading.gameObject.activeSelf) {
				// The remaining delay is defaultMinDelay minus the seconds since Start, for
				// example 3 - 1.2 = 1.8 s. After 3 s or more Max clamps it to 0, and it is also 0
				// when the downloading UI is not showing.
				timeDiff = defaultMinDelay - (float)DateTime.Now.Subtract (currentDateTime).TotalSeconds;
			}

			yield return new WaitForSeconds (Mathf.Max(0, timeDiff));

			AutoFade.CompletedLoading(sceneParam.nextScene, 0f, 0f, Color.black,
			                          true, sceneParam.paramsToNextScene);
			// The loading and downloading displays are hidden after the hand-off to AutoFade.
			hideLoading ();
			hideDownloading();
		}
	}
}
