using UnityEngine;

public class DialogueTest : MonoBehaviour {

    public StoryDialogueHandler dialogue;

    // Use this for initialization
    void Start () {
        // Character data must be loaded before the script is preloaded and played.
        dialogue.LoadCharacterCasualData();
        dialogue.PreloadScript("dialogue_1");
        // Plays from index 0 and calls back when done.
        dialogue.PlayTheShow(0, new StoryDialogueHandler.ReportScriptDoneDelegate(DialogueReturnReport));
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void DialogueReturnReport()
    {

    }
}
