using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Base of each scene's controller, and the UI every scene shares: the loading indicator, message
/// boxes (alerts and server errors), the download popup, the web views of the social logins, and
/// scene changes. getInstance is the controller of the current scene (the last one awoken); when
/// no scene holds one, a plain one is created.
/// </summary>
public class UIController : MonoBehaviour
{
	static UIController instance;

	public Camera mCamera;
	public UILoading uILoading;
	public UIAlertPopup uIAlertPopup;
	public UIDownloadPopup uIDownloading;
	public oAuthConnection uIWebview;
	public oAuthConnection uIWebviewFullScreen;

	public SceneID currentScene = SceneID.NONE;


	public static UIController getInstance()
	{
		if (instance == null)
		{
			GameObject go = new GameObject("UIController");
			instance = go.AddComponent<UIController>();
		}
		return instance;
	}

	protected virtual void Awake()
	{
		instance = this;
	}

	protected virtual void Start()
	{
	}

	// A scene's controller ends with its scene, and a scene change ends whatever held the input.
	protected virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
		EventSystemManager.Clear();
	}

	#region Loading
	/// <summary>Shows the loading indicator (requests wait under it).</summary>
	public void showLoading()
	{
		if (uILoading != null)
			uILoading.Show();
	}

	public void hideLoading()
	{
		if (uILoading != null)
			uILoading.Hide();
	}

	public void setLoadingProgressText(string text)
	{
		if (uILoading != null)
			uILoading.setProgressText(text);
	}
	#endregion

	#region Popups
	/// <summary>Shows a message with one button; callback runs when it is pressed.</summary>
	public void showAlertPopup(string message, string buttonText, UIAlertPopup.AlertPopupButtonCallback callback = null, string title = "")
	{
		if (uIAlertPopup == null)
		{
			GameObject go = new GameObject("UIAlertPopup");
			go.transform.SetParent(transform, false);
			uIAlertPopup = go.AddComponent<UIAlertPopup>();
		}
		uIAlertPopup.Setup(message, buttonText, callback, title);
		uIAlertPopup.Show();
	}

	/// <summary>
	/// Shows a server error. Its handling decides what the button does: retry the pending request
	/// (then retryCallback), log in again, restart the game, or just close (then closeCallback).
	/// </summary>
	public void showErrorPopup(ServerError error, UIAlertPopup.AlertPopupButtonCallback retryCallback = null, UIAlertPopup.AlertPopupButtonCallback closeCallback = null)
	{
		if (error == null)
			return;
		hideLoading();
		// Closing the message ends the failed request, so that the next one is sent.
		UIAlertPopup.AlertPopupButtonCallback callback = () =>
		{
			ServerConnection.GetInstance().ResetRequest();
			if (closeCallback != null)
				closeCallback();
		};
		switch (error.errorHandleCode)
		{
		case ErrorHandler.ErrorHandle.RETRY:
			callback = () =>
			{
				ServerConnection.GetInstance().RetryRequest();
				if (retryCallback != null)
					retryCallback();
			};
			break;
		case ErrorHandler.ErrorHandle.RELOGIN:
			callback = () => ServerConnection.GetInstance().MemberLogin();
			break;
		case ErrorHandler.ErrorHandle.RESTART:
			callback = restartGame;
			break;
		}
		showAlertPopup(error.message, StringDefine.OK, callback, error.title);
	}

	/// <summary>A download failed: offers to try the failed files again.</summary>
	public void PromptDownloadError()
	{
		hideLoading();
		showAlertPopup(Translate.T("DOWNLOAD_ERROR"), Translate.T("RETRY"), () => AssetBundleController.GetInstance().RetryDownload());
	}

	public void hideDownloading()
	{
		if (uIDownloading != null)
			uIDownloading.Hide();
	}

	/// <summary>Shows the download popup over the given camera's view.</summary>
	public void showDownloadPopup(Camera camera, Transform parent)
	{
		if (uIDownloading == null)
			return;
		if (parent != null && uIDownloading.transform.parent != parent)
			uIDownloading.transform.SetParent(parent, false);
		uIDownloading.Show();
	}
	#endregion

	#region Scenes
	public void GotoScene(string sceneName)
	{
		hideLoading();
		SceneManager.LoadScene(sceneName);
	}

	/// <summary>Starts the game over from its first scene (after a language switch or a fatal error).</summary>
	public void restartGame()
	{
		hideLoading();
		ServerConnection.GetInstance().ResetRequest();
		RuntimeData.Reset();
		SceneManager.LoadScene(ScreenId.COVER_PAGE);
	}
	#endregion
}
