/*
 * Shows the version text. Awake registers VersionEventHandler for SYNC_VERSION events and keeps
 * myRoot across scene loads, and each event writes "Version " followed by its version argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class Version2 : MonoBehaviour {
	public Text myText;
	public GameObject myRoot;

	void Awake () {
		EventManager.GetInstance().addEventListener(SyncEvent.SYNC_VERSION, this.gameObject,"VersionEventHandler");
		DontDestroyOnLoad(myRoot);
	}

	// Update is called once per frame
	void Update () {
	
	}

	void VersionEventHandler (CustomEvent e) {
		SyncEvent se = (SyncEvent)e;
		myText.text = "Version " + se.arguments["version"];
	}

	void Destroy () {
		DestroyObject(this.gameObject);
	}
}
