/*
 * Drives the player header: level, name, currency, stamina with its regeneration countdown, and
 * the menu and side bars. SetUp subscribes to sync and purchase events, then calls UpdateData.
 * UpdateData asks ServerConnection to load player info, rereads the profile from GlobalData,
 * refreshes labels and fills, and restarts the countdown and name swap. The add and deduce stamina
 * coroutines share mMovingValue, mEndAPValue and mIsUpdatingAPBar, and they are started by name so
 * they can be stopped by name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class UIPlayerInfo : MonoBehaviour {
	/// <summary>
	/// Set while a bar coroutine runs; mMovingValue is the fill currently shown and mEndAPValue the
	/// fill it moves toward.
	/// </summary>
	public bool mIsUpdatingAPBar;
	public float mEndAPValue;
	public float mMovingValue;

	public List<Button> menuButton;

	public GameObject allDetail;
	public GameObject allMenuButton;

	public Text levelLabel;
	public Text nameLabel;
	public Text diamondLabel;
	public Text coinLabel;

	public Text apLabel;
	public Text apTimeLabel;
	public Image apProgressImage;
	public Image expProgressImage;

	public Animation upBar;
	public Animation bottomBar;
	public Animation leftBar;
	public Animation rightBar;

	public Transform top1;
	public Transform top2;
	public Transform bottom1;
	public Transform bottom2;
	public Transform left;
	public Transform right;

	/// <summary>
	/// Copied from the profile by UpdateData; stamina and experience are capped at their maxima
	/// before the bar fractions are computed.
	/// </summary>
	private int displayLv;
	private long displayCoin;
	private long displayDiamond;
	private int displayMaxAp;
	private int displayAp;
	private float displayApBar;
	private int displayMaxExp;
	private int displayExp;
	private float displayExpBar;
	
	private PlayerProfile playerProfile;
	System.DateTime nextEnergyTime;

	private int energyTime;
	
	TimerComponent timer;

	public MainUIExpButton expButton;

	public void SetUp() {
		EventManager.GetInstance().addEventListener (SyncEvent.SYNC_USER_INFO, gameObject, "UpdateData");
		EventManager.GetInstance().addEventListener (ServerEvent.SHOP_BUY, gameObject, "BuyReply");
		EventManager.GetInstance().addEventListener (ServerEvent.USE_ENERGY_TICKET, gameObject, "BuyReply");

		UpdateData ();
	}

	private bool swaped = false;
	/// <summary>
	/// While the label is visible, it alternates the username in white for 3 s with the nickname in
	/// gold for 2 s. With an empty nickname the text is left alone, but the timing still
	/// alternates. While the label is inactive, it waits one frame.
	/// </summary>
	public IEnumerator NameSwap() {
		swaped = false;

		while(true) {
			if(nameLabel.gameObject.activeSelf) {
				string name = nameLabel.text;	
				Color32 color = new Color32(255, 255, 255, 255);

                if(playerProfile.nickname.CompareTo(string.Empty) != 0) {
    				if(swaped) {
    					name = playerProfile.nickname;

    					color = new Color32(225, 178, 81, 255);
    				} else {
    					name = playerProfile.username;
    				}
    				nameLabel.text = name;
    				nameLabel.color = color;
                }

				if(swaped) {
					yield return new WaitForSeconds(2f);
				} else {
					yield return new WaitForSeconds(3f);
				}
				
				swaped = !swaped;
			} else {
				yield return null;
			}
		}
	}

	void OnDestroy( ) {
		EventManager.RemoveAllEventListeners (gameObject);
	}
	
	public void UpdateData(SyncEvent e = null) {
		// An existing TimerComponent is reused and disabled before a new countdown is added;
		// otherwise one is attached.
		timer = gameObject.GetComponent<TimerComponent>();
		if(timer == null) {
			timer = gameObject.AddComponent<TimerComponent>();
		}  else {
			timer.enable = false;
		}

		ServerConnection.GetInstance().LoadPlayerInfo();
		playerProfile = GlobalData.GetInstance().playerProfile;
		
		displayLv = playerProfile.currentLevel;
		displayCoin = playerProfile.coin;
		displayDiamond = playerProfile.diamond;

		displayMaxAp = playerProfile.maxStamina;
		// Capping lets the label read 55/50 while the bar stays full.
		displayAp = Mathf.Min(playerProfile.currentStamina, playerProfile.maxStamina);
		displayMaxExp = playerProfile.nextExp;
		displayExp = Mathf.Min(playerProfile.currentExp, playerProfile.nextExp);

		float startApBar = (float)displayAp / (float)displayMaxAp;
		float startExpBar = (float)displayExp/(float)displayMaxExp;
		
		levelLabel.text = displayLv + "";
		expButton.Setup ();
		diamondLabel.text = displayDiamond + "";

        // Below 1000, plain digits are shown. From 1000 up, the invariant "#,#" format groups
        // thousands, so 12345 becomes 12,345. The split also keeps zero from formatting as an
        // empty string.
        if(displayCoin < 1000) {
            coinLabel.text = "" + displayCoin;
        } else {
		    coinLabel.text = displayCoin.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture);
        }
		apLabel.text = playerProfile.currentStamina + "/" + displayMaxAp;

		float apValue = displayAp > 0 ? startApBar : 0;
		float expValue = displayExp > 0 ? startExpBar : 0;

		apProgressImage.fillAmount = apValue;
		expProgressImage.fillAmount = expValue;
		
		nameLabel.text = playerProfile.username;
		Color32 color = new Color32(255, 255, 255, 255);
		nameLabel.color = color;
		
		// At or above maximum, the countdown is replaced by fixed text; otherwise a regeneration
		// timer is scheduled.
		if(playerProfile.currentStamina >= playerProfile.maxStamina) {
			setApTimeLabel("max");
		}  else {
			updateApTimeLabel();
		}	


	    // Stopping before starting keeps only one name swap running.
	    if(playerProfile.nickname != string.Empty) {	
    		StopCoroutine("NameSwap");
    		StartCoroutine("NameSwap");
        } else {
    		StopCoroutine("NameSwap");
        }
	}

	public void AddAPBar(int startAP, int endAP) {
		// One stamina point as a fraction of the full bar, e.g. a maximum stamina of 50 gives a
		// unit of 0.02.
		float unit = 1f / GlobalData.GetInstance().playerProfile.maxStamina;

		float start = unit * startAP;
		float end = unit * endAP;

		// When no animation runs, the bar grows from the lower of start and the shown value. With
		// maximum 50 and startAP 20, start is 0.4; if 0.3 is shown, it grows from 0.3. During an
		// animation it restarts from start.
		mMovingValue = mIsUpdatingAPBar ? start : Mathf.Min(start, mMovingValue);
		mEndAPValue = end;

		if (mIsUpdatingAPBar) {
			// The bar coroutines are started by name so these string-based calls stop the running
			// animation.
			StopCoroutine("AddAPBarPerFrame");
			StopCoroutine("DeduceAPBarPerFrame");
		}

		StartCoroutine("AddAPBarPerFrame");
	}

	public void DeduceAPBar(int startAP, int endAP) {
		float unit = 1f / GlobalData.GetInstance().playerProfile.maxStamina;

		float start = unit * startAP;
		float end = unit * endAP;

		// Mirror of AddAPBar: without a running animation, the bar drains from the higher of start
		// and the shown value.
		mMovingValue = mIsUpdatingAPBar ? start : Mathf.Max(start, mMovingValue);
		mEndAPValue = end;

		if (mIsUpdatingAPBar) {
			StopCoroutine("AddAPBarPerFrame");
			StopCoroutine("DeduceAPBarPerFrame");
		}

		StartCoroutine("DeduceAPBarPerFrame");
	}

	public IEnumerator AddAPBarPerFrame() {
		mIsUpdatingAPBar = true;

		while (mMovingValue < mEndAPValue) {
			// The fill moves by Time.deltaTime per step, so 0 to 1 takes about a second whatever
			// the maximum stamina. The last step is clamped to the target.
			mMovingValue += Time.deltaTime;

			if (mMovingValue > mEndAPValue) {
				mMovingValue = mEndAPValue;
			}

			apProgressImage.fillAmount = mMovingValue;

			yield return new WaitForFixedUpdate();
		}

		// Cleared only when the target is reached, so a coroutine stopped by name leaves it set
		// until its replacement finishes.
		mIsUpdatingAPBar = false;
	}

	public IEnumerator DeduceAPBarPerFrame() {
		mIsUpdatingAPBar = true;

		while (mMovingValue > mEndAPValue) {
			mMovingValue -= Time.deltaTime;

			if (mMovingValue < mEndAPValue) {
				mMovingValue = mEndAPValue;
			}

			apProgressImage.fillAmount = mMovingValue;

			yield return new WaitForFixedUpdate();
		}

		mIsUpdatingAPBar = false;
	}
	
	public void Show(bool withBar, bool withInfo, bool withAnim) {

        if(withInfo) {
    		foreach( Button b in menuButton ) {
    			b.enabled = true;
    		}
    		// Requires at least six entries in menuButton.
    		menuButton [5].enabled = true;

    		allDetail.gameObject.SetActive (true);
    		allMenuButton.gameObject.SetActive (true);

    		if(withAnim) {
    			allDetail.GetComponent <Animation>().Play("PlayInfoDetailShow");
    			allMenuButton.GetComponent <Animation>().Play("PlayInfoMenuShow");
    		} else {
                allDetail.transform.localPosition = new Vector3(0, 0, 0);
                allMenuButton.transform.localPosition = new Vector3(0, 0, 0);
    		}
        }

		if(withBar) {
			upBar.gameObject.SetActive (true);
			bottomBar.gameObject.SetActive(true);
			leftBar.gameObject.SetActive (true);
			rightBar.gameObject.SetActive (true);

			if(withAnim) {
				upBar.Play("PlayInfoDetailShow");
				bottomBar.Play("PlayInfoMenuShow");
				leftBar.Play("PlayInfoBarLShow");
				rightBar.Play("PlayInfoBarRShow");
			} else {
				upBar.transform.localPosition = new Vector3( 0, 0, 0);
				bottomBar.transform.localPosition = new Vector3(0, 0, 0);
				leftBar.transform.localPosition = new Vector3(-361.56f, 0, 0);
				rightBar.transform.localPosition = new Vector3(361.55f, 0, 0);
			}
		}

	}
	
	public void Hide(bool withBar, bool withAnim) {
		// Buttons are disabled in both branches. With animation the panels stay active while hide
		// clips run; without it they are deactivated.
		foreach( Button b in menuButton ) {
			b.enabled = false;
		}
		if(withAnim) {

			allDetail.GetComponent <Animation>().Play("PlayInfoDetailHide");
			allMenuButton.GetComponent <Animation>().Play("PlayInfoMenuHide");

			if(withBar) {
				upBar.Play("PlayInfoDetailHide");
				bottomBar.Play("PlayInfoMenuHide");
				leftBar.Play("PlayInfoBarLHide");
				rightBar.Play("PlayInfoBarRHide");
			}
		} else {
			allDetail.gameObject.SetActive (false);
			allMenuButton.gameObject.SetActive (false);

			if(withBar) {
				upBar.gameObject.SetActive (false);
				bottomBar.gameObject.SetActive(false);
				leftBar.gameObject.SetActive (false);
				rightBar.gameObject.SetActive (false);
			}
		}

	}
	
	public void AddCoin(int addValue) {	
		// Restarting by name keeps one count-up running at a time.
		StopCoroutine("AddCoinWithAnim");
		StartCoroutine("AddCoinWithAnim", addValue);
	}

	public void UpdateCoin() {
		 long coin = GlobalData.GetInstance().playerProfile.coin;

        if(coin < 1000) {
            coinLabel.text = "" + coin;
        } else {
		    coinLabel.text = coin.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture);
        }
	}
	
	public IEnumerator AddCoinWithAnim(int addValue) {
		// The profile already holds the new total, so the count runs up to it over half a second.
		// Adding 500 to reach 1200 shows 700 rising to 1200.
		long toValue = GlobalData.GetInstance().playerProfile.coin;
		long fromValue = toValue - addValue;
		float time = 0;
		
		while(time < 0.5f) {
			long value = (long)(time/0.5f * addValue) + fromValue;

			if(value < 1000) {
				coinLabel.text = "" + value;
			} else {
				coinLabel.text = value.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture); 
			}
			

			time += Time.deltaTime;
			yield return 0;
		}

		// The loop exits before time reaches 0.5, so this sets the exact total.
		if(toValue < 1000) {
			coinLabel.text = "" + toValue;
		} else {
			coinLabel.text = toValue.ToString("#,#", System.Globalization.CultureInfo.InvariantCulture); 
		}

	}
	
	public void onClickBuy() {
		ServerConnection.GetInstance().BuyShopItem(7,7, 0);
	}

	// A refused purchase (such as too few diamonds) or stamina ticket shows the error; closing it ends the request.
	void BuyReply(ServerEvent e) {
		if(e.result != ServerEvent.ServerResultCode.SUCCESS) {
			UIController.getInstance().showErrorPopup(e.error);
		}
	}
	
	public void updateApTimeLabel() {
		UserSyncData userSyncData = DB.GetInstance().getUser();
		// The target is the last sync time plus the recovery period in seconds; sync time T with a
		// period of 300 gives T plus five minutes.
		System.DateTime updateDate = Parser.JsonParse<System.DateTime>(userSyncData.updateDate); 
		 
		energyTime =  ServerConnection.GetInstance().energyRecoverPeriod;
		nextEnergyTime = updateDate.AddSeconds(energyTime);
		timer.addTimer(setApTimeLabel, nextEnergyTime, TimerController.TimeStringType.MMSS, apTimerTimesUp);
	}

	public void setApTimeLabel(string time) {
		apTimeLabel.text = time;
	}

	public void apTimerTimesUp() {
		// Each expiry adds one stamina locally, moves the target one period later and refreshes
		// the label and bar. A new timer is scheduled only while stamina is below maximum.
		timer.enable = false;
		nextEnergyTime = nextEnergyTime.AddSeconds(energyTime);
		PlayerProfile playerProfile = GlobalData.GetInstance ().playerProfile;
		playerProfile.currentStamina++;

		this.playerProfile = GlobalData.GetInstance().playerProfile;
		
		apLabel.text = playerProfile.currentStamina + "/" + playerProfile.maxStamina;

        int playerApMin = Mathf.Min(playerProfile.currentStamina, playerProfile.maxStamina);
		float startAPBar = (float)playerApMin / (float)playerProfile.maxStamina;
		float apValue = playerApMin > 0 ? startAPBar : 0;

		apProgressImage.fillAmount = apValue;
		
		if(playerProfile.currentStamina < playerProfile.maxStamina) {
			timer.addTimer(setApTimeLabel, nextEnergyTime, TimerController.TimeStringType.MMSS, apTimerTimesUp);
		} else {
			setApTimeLabel("MAX");
		}
	}
}
