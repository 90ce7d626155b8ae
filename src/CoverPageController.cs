using System.Collections;
using UnityEngine;

/// <summary>
/// The start class of the first scene (the cover page). It plays the opening (once per device
/// unless skipped), then logs in with the stored credentials, or asks for a name and creates an
/// account when the device has none. After login the game goes through the loading scene to the
/// main screen, which first downloads what the login brought.
/// </summary>
public class CoverPageController : UIController
{
	const string OPENING_SEEN_KEY = "OpeningSeen";

	public SCOpening opening;
	public UICreateAccount uICreateAccount;
	/// <summary>The cover picture shown under the popups once the opening is over.</summary>
	public GameObject cover;
	/// <summary>Seconds the opening runs when nothing ends it earlier.</summary>
	public float openingLength = 8f;

	bool openingPlaying;
	bool loggingIn;

	static CoverPageController coverInstance;

	/// <summary>
	/// The cover page of the running scene (null outside it). Found in the scene when asked before
	/// its Awake ran (the popups under it wake first).
	/// </summary>
	public static new CoverPageController getInstance()
	{
		if (coverInstance == null)
			coverInstance = FindObjectOfType<CoverPageController>();
		return coverInstance;
	}

	protected override void Awake()
	{
		base.Awake();
		coverInstance = this;
		currentScene = SceneID.COVER;
	}

	protected override void Start()
	{
		base.Start();
		ServerConnection.GetInstance();
		EventManager.GetInstance().addEventListener(ServerEvent.LOGIN, gameObject, "LoginEventHandler");
		EventManager.GetInstance().addEventListener(ServerEvent.REGISTER, gameObject, "RegisterEventHandler");

		if (uICreateAccount != null)
			uICreateAccount.gameObject.SetActive(false);

		// The files shipped with the game are put in place (once per client version) first.
		PreDownload.CopyStreamingAssets(this, ShowCover);
	}

	void ShowCover()
	{
		// The texts the device holds (downloaded at an earlier start, else the shipped ones) before anything is shown.
		ServerConnection.GetInstance().SetupText(true);
		if (opening != null && PlayerPrefs.GetInt(OPENING_SEEN_KEY, 0) == 0)
			PlayOpening();
		else
			SkipOpening(false);
	}

	protected override void OnDestroy()
	{
		EventManager.RemoveAllEventListeners(gameObject);
		if (coverInstance == this)
			coverInstance = null;
		base.OnDestroy();
	}

	#region Opening
	void PlayOpening()
	{
		openingPlaying = true;
		if (cover != null)
			cover.SetActive(false);
		opening.Setup(this);
		opening.gameObject.SetActive(true);
		StartCoroutine(EndOpeningAfter(openingLength));
	}

	IEnumerator EndOpeningAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (openingPlaying)
			opening.End();
	}

	/// <summary>
	/// Ends the opening (when it runs) and starts the game. markSeen: the opening has been seen
	/// and is not played at the next start.
	/// </summary>
	public void SkipOpening(bool markSeen)
	{
		if (markSeen)
		{
			PlayerPrefs.SetInt(OPENING_SEEN_KEY, 1);
			PlayerPrefs.Save();
		}
		openingPlaying = false;
		if (opening != null)
			opening.gameObject.SetActive(false);
		if (cover != null)
			cover.SetActive(true);
		StartGame();
	}

	/// <summary>The skip button of the opening.</summary>
	public void onClickSkipOpening()
	{
		if (openingPlaying)
			opening.End();
	}
	#endregion

	#region Account and login
	/// <summary>
	/// Logs in with the stored credentials, or asks for a name when there are none. A session
	/// still valid (the game restarted from the main screen) goes on at once.
	/// </summary>
	public void StartGame()
	{
		if (loggingIn)
			return;
		if (ServerConnection.GetInstance().PassedLogin())
		{
			loggingIn = true;
			GotoMain();
		}
		else if (ServerConnection.GetInstance().isRegister())
		{
			loggingIn = true;
			ServerConnection.GetInstance().MemberLogin();
		}
		else
		{
			showCreateAccount();
		}
	}

	public void showCreateAccount()
	{
		if (uICreateAccount == null)
			return;
		uICreateAccount.gameObject.SetActive(true);
		uICreateAccount.Show();
	}

	public void hideCreateAccount()
	{
		if (uICreateAccount == null)
			return;
		uICreateAccount.Hide();
		uICreateAccount.gameObject.SetActive(false);
	}

	/// <summary>Creates the account under name; the registration ends by logging in.</summary>
	public void register(string name)
	{
		if (loggingIn)
			return;
		loggingIn = true;
		ServerConnection.GetInstance().MemberRegister(name);
	}

	/// <summary>
	/// Goes through the loading scene to the main screen. The login's DLC is left to the main
	/// screen, which opens its download page first when the login brought any. A battle saved on
	/// the device is resumed instead: its stage and GlobalData come back from the save.
	/// </summary>
	void GotoMain()
	{
		ServerConnection.GetInstance().LoadPlayerInfo();
		if (ServerConnection.GetInstance().HasSavedStage())
		{
			StageDataLoader.GetInstance().LoadFromServer();
			StageDataLoader.LoadStageData();
			if (StageDataLoader.GetInstance().GetGameData() != null)
			{
				AutoFade.LoadLevelAsync(ScreenId.BATTLE_SCREEN, 0.5f, 0.5f, Color.black, true, null, true);
				return;
			}
		}
		AutoFade.LoadLevelAsync(ScreenId.MAIN_SCREEN, 0.5f, 0.5f, Color.black, true, null, false);
	}

	void RegisterEventHandler(ServerEvent e)
	{
		if (e.result == ServerEvent.ServerResultCode.SUCCESS)
			return;
		loggingIn = false;
		hideLoading();
		showErrorPopup(e.error, null, showCreateAccount);
	}

	void LoginEventHandler(ServerEvent e)
	{
		switch (e.result)
		{
		case ServerEvent.ServerResultCode.SUCCESS:
			hideLoading();
			GotoMain();
			break;
		case ServerEvent.ServerResultCode.SECRET_ERROR:
			// No usable credentials on this device: a new account is needed.
			loggingIn = false;
			hideLoading();
			showCreateAccount();
			break;
		default:
			loggingIn = false;
			hideLoading();
			showErrorPopup(e.error, null, StartGame);
			break;
		}
	}
	#endregion
}
