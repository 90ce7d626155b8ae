/*
 * Lazily created singleton that derives the tutorial stage from the player profile's passTutorial
 * code.
 */
using UnityEngine;

public class UITutorialController
{
    private static UITutorialController __instance;

    public UITutorialController() {
    }

    public static UITutorialController GetInstance() {
        if (__instance == null) {
            __instance = new UITutorialController();
        }
        return __instance;
    }

    public int stateCode {
		get {
			// 0 when no profile is loaded, which maps to the basic tutorial.
			return (GlobalData.GetInstance().playerProfile == null ? 0 : GlobalData.GetInstance().playerProfile.passTutorial);
		}
    }

    public bool isTutorial {
        get { return state != TutorialState.NONE; }
    }

    public TutorialState state {
        get {
            // Codes below 1 mean BASIC_TUTORIAL, 1 means DRAW_CARD, and 2 or more mean NONE;
            // isTutorial is true for the first two.
            if (stateCode < 1) return TutorialState.BASIC_TUTORIAL;
            if (stateCode < 2) return TutorialState.DRAW_CARD;
            return TutorialState.NONE;
        }
    }
}
