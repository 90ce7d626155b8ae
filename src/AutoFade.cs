using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene changes with a fade: the screen fades out (fadeOutTime seconds), the scene is loaded,
/// and it fades in (fadeInTime). LoadLevelAsync goes through the loading scene, which downloads
/// what the next scene needs (when handleDLC) and then calls CompletedLoading.
/// </summary>
public class AutoFade : MonoBehaviour
{
	static AutoFade instance;
	static bool fading;

	public Color color = Color.black;

	/// <summary>Whether a fade is running.</summary>
	public static bool Fading { get { return fading; } }

	static AutoFade Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("AutoFade");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<AutoFade>();
			}
			return instance;
		}
	}

	// A fader destroyed in the middle of a fade ends it, so later scene changes are not held back.
	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
			fading = false;
		}
	}

	/// <summary>Loads levelName directly; paramToNextScene (when showLoading is false and it is given) goes to GlobalData.</summary>
	public static void LoadLevel(string levelName, float fadeOutTime, float fadeInTime, Color color, bool showLoading = false, object paramToNextScene = null)
	{
		if (fading)
			return;
		if (paramToNextScene != null)
			GlobalData.GetInstance().paramToNextScene = paramToNextScene;
		Instance.color = color;
		Instance.StartCoroutine(Instance.Fade(levelName, fadeOutTime, fadeInTime));
	}

	/// <summary>Goes to levelName through the loading scene.</summary>
	public static void LoadLevelAsync(string levelName, float fadeOutTime, float fadeInTime, Color color, bool showLoading = true, object paramToNextScene = null, bool handleDLC = true)
	{
		if (fading)
			return;
		SwitchSceneParam param = new SwitchSceneParam();
		param.nextScene = levelName;
		param.handleDLC = handleDLC;
		param.paramsToNextScene = paramToNextScene;
		GlobalData.GetInstance().paramToNextScene = param;
		if (showLoading)
			UIController.getInstance().showLoading();
		Instance.color = color;
		Instance.StartCoroutine(Instance.Fade(ScreenId.LOADING_SCREEN, fadeOutTime, fadeInTime));
	}

	/// <summary>Called by the loading scene when it is done: loads the next scene with its parameter.</summary>
	public static void CompletedLoading(string levelName, float fadeOutTime, float fadeInTime, Color color, bool showLoading, object paramToNextScene)
	{
		GlobalData.GetInstance().paramToNextScene = paramToNextScene;
		Instance.color = color;
		Instance.StartCoroutine(Instance.Fade(levelName, fadeOutTime, fadeInTime));
	}

	IEnumerator Fade(string levelName, float fadeOutTime, float fadeInTime)
	{
		fading = true;
		if (fadeOutTime > 0)
			yield return new WaitForSeconds(fadeOutTime);
		SceneManager.LoadScene(levelName);
		yield return null;
		if (fadeInTime > 0)
			yield return new WaitForSeconds(fadeInTime);
		fading = false;
	}
}
