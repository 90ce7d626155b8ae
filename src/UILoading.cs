/*
 * Full-screen wait indicator reached through a static accessor. It shows a status line and
 * animated dots, and it places a hold on EventSystemManager while visible. Show and Hide act only
 * when the state changes, so repeated calls never stack holds or remove one twice.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UILoading : UIPopup {
    //it is the root GameObject. Any panel will be active under it
    public GameObject content;
    private bool isShowing = false;
    private Text text;
    private static UILoading _instance;
    public static UILoading GetInstance(){
        return _instance;
    }

    private UILoading mDownloadAllCallback;
    public Text statusText;
    public List<GameObject> loadingDots;
    public float dotsRefreshTimespan = 0.5f;

    public override void Show() {
        if(!this.isShowing) {
            EventSystemManager.AddHold(this, string.Empty);
            isShowing = true;
            content.SetActive (true);
            setProgressText("Please Wait...");
            // The IsInvoking check keeps a second repeating schedule from being added on a later
            // Show.
            if(!IsInvoking("PlayLoadingDots")) {
                InvokeRepeating("PlayLoadingDots", 0, dotsRefreshTimespan);    
            }
            // do something when showing dialog
        }
    }

    public override void Hide() {
        if(isShowing) {
            EventSystemManager.RemoveHold(this, string.Empty);
            isShowing = false;
            content.SetActive (false);
        }
        // do something when hiding dialog
    }

    public void setProgressText(string _text) {
        statusText.text = _text;
    }
    public void PlayLoadingDots() {
        // Each tick turns on the first inactive dot, and once all are on it turns them all off.
        // Three dots therefore cycle 1, 2, 3, then none.
        GameObject go = loadingDots.Find(x => !x.activeSelf);

        if(go == null) {
            foreach(GameObject _go in loadingDots ) {
                _go.SetActive(false);
            }
        }   else {
            go.SetActive(true);

        }
        
    }
}
