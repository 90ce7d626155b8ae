/*
 * Shows asset bundle download progress while tutorial tips play, reading the shared
 * AssetBundleController on each fixed step. Show records the stack size as the total file count.
 * The current file number comes from how many entries have left the stack, so ResetFilesCount must
 * be called again if the stack is refilled. Tips are picked at random from tutorial data that is
 * loaded once from DB. A button click swaps in another tip when the non-tutorial panel is active.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UIDownloadPopup : TheFirstContent {
	public delegate void AlertPopupButtonCallback();
	public AlertPopupButtonCallback callback;

	public Text fileText;
	public tk2dTextMesh loadingText;
	public bool isShowing = false;
	public Transform loadingBar;
	public string lastFile = string.Empty;

	public TheFirst_Resources tutorialResources;
	public Text speedText;
	public float lastProgress;
	public float lastBytes;
	public bool slowSpeed;

	private int totalFiles;

	public GameObject nonTutorPanel;
	public GameObject tutorPanel;

	List<TutorialData> __tutorialDatas;

	protected override void Awake() {
		this.isShowing = false;
	}

	void FixedUpdate() {
		if (AssetBundleController.GetInstance().currentAssetBundle != null) {
			// With 5 files recorded and 3 still on the stack, currentFile is 5 - 3 + 1 = 3.
			int currentFile = totalFiles - AssetBundleController.GetInstance().assetStack.Count + 1;

			int maxFiles = totalFiles;

            string loading = string.Empty;
            if(AssetBundleController.GetInstance().currentAssetBundle.download != null) {
    			// Finished files plus the fraction of the current download, e.g. file 3 of 5 at
    			// 0.5 gives (2 + 0.5) / 5 * 100 = 50.
    			float progress = ((currentFile - 1) + (AssetBundleController.GetInstance().currentAssetBundle.download.progress))/ maxFiles * 100;

    			int p = (int)progress;

                
                loading = p + "%";
                loadingBar.localScale = new Vector3(progress/100, 1, 1);
                if(lastFile != AssetBundleController.GetInstance().currentAssetBundle.download.url) {
                    lastFile = AssetBundleController.GetInstance().currentAssetBundle.download.url;
                }
            } else {
                // Without a live download, the cast to float keeps the division from truncating;
                // file 3 of 5 shows 40%.
                float progress = ((float)(currentFile -1) / maxFiles) *100;
                int p = (int)progress;
                loading = p + "%";
                loadingBar.localScale = new Vector3(progress/100, 1, 1);
            }

			loadingText.text = loading;
			fileText.text = "( " + currentFile + "/" + maxFiles + ")" ;
		}
	}

	public void Setup(AlertPopupButtonCallback callback) {
		this.callback = callback;
	}

	public override void Show() {
		// do something when showing dialog
		isShowing = true;

		transform.localPosition = new Vector3 (0, 0, -19f);

		totalFiles = AssetBundleController.GetInstance().assetStack.Count;
		StartTheFirstTutor(nonTutorPanel.activeSelf);
	}

	public override void Hide() {
		// do something when hiding dialog
		isShowing = false;
	}

	public void onClickButton() {
		if(nonTutorPanel.activeSelf) {
			updateTutorial ();
		} 
	}

	public void ResetFilesCount() {
		totalFiles = AssetBundleController.GetInstance().assetStack.Count;
	}

	/// <summary>
	/// Loaded on first access with GetTutorialData(true) and reused afterwards.
	/// </summary>
	List<TutorialData> tutorialDatas {
		get {
			if (__tutorialDatas == null) {
				__tutorialDatas = DB.GetInstance ().GetTutorialData (true);
			}

			return __tutorialDatas;
		}
	}

	public void setupTutorial() {
		nonTutorPanel.SetActive (true);
		tutorPanel.SetActive (false);

		this.SetTutorials (tutorialResources.resouces);
		// Passing false loads a tip without starting it; starting is left to the
		// StartTheFirstTutor call in Show.
		updateTutorial (false);
	}

	private bool checkIsStageOneToThreeTutorial(int index) {
		return index >= 14 && index <= 23
		|| index == 26
		|| index >= 32 && index <= 39
		|| index >= 42 && index <= 54
		|| index >= 59 && index <= 69
		|| index == 71
		|| index >= 73 && index <= 81;
	}

	private void updateTutorial(bool start = true) {
		// Clears the previous tip before a new one is added.
		ResetTutorial ();

		// The int overload of Random.Range excludes its upper bound, so Count as the bound lets
		// every tutorial entry be picked.
		int index = UnityEngine.Random.Range (0, tutorialDatas.Count);

		AddTutorial (tutorialDatas [index]);

		if (start) {
			StartTheFirstTutor ();
		}
	}
}
