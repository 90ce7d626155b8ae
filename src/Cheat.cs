/*
 * Shows an on-screen text log that a bottom-right button toggles. Awake stores the newest instance
 * as the shared one, so GetInstance returns null until some Cheat has woken.
 */
using UnityEngine;
using System.Linq;

public class Cheat : MonoBehaviour {

    public float pressDeltaTime = 0;
    public bool pressed = false;
    public Texture btnTexture;
    public string theText = string.Empty;

	// Use this for initialization
	void Start () {
	
	}

    private static Cheat mInstance = null;

    public static Cheat GetInstance()
    {
        return mInstance;
    }
	
	// Update is called once per frame
	void Update () {
	}

    void Awake()
    {
        mInstance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    private void UpdateText()
    {
    }

    void OnGUI()
    {
        if (pressed)
        {
            GUI.TextArea(new Rect(10, 10, Screen.width - 20, Screen.height - 100), theText);
        }
        // The 50x50 button sits 5 pixels in from the bottom-right corner. Each click flips
        // pressed.
        if (GUI.Button(new Rect(Screen.width - 55, Screen.height - 55, 50, 50), btnTexture))
        {
            pressed = !pressed;
        }
    }

    public void AddText(string txt)
    {
        theText = txt + theText;
        // New text goes first, so trimming drops the oldest characters. Example: 8000 existing
        // characters plus 500 new gives 8500, cut to 8192, losing 308.
        theText = theText.Substring(0, Mathf.Min(theText.Length,8192));
    }
}
