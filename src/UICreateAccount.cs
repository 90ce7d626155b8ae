/*
 * Popup that takes a name and passes it to the cover page controller for registration, or shows an
 * alert when the name is too long. The controller is looked up once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICreateAccount : UIPopup {
    public InputField nameField;
    CoverPageController coverPageController;

    public UICreateAccount(){}

    protected override void Awake() {
        base.Awake ();
        coverPageController = CoverPageController.getInstance ();
    }

    public override void Show() {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_error_menu_pop_up");
    }

    public override void Hide() {
    }

    public override void onClickBack() {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_back_button");
        coverPageController.hideCreateAccount ();
    }

    public void onClickOk() {
        string name = nameField.text;
        // A trimmed length above 20, as measured by GetUTF8Length, is refused. The untrimmed text
        // is what register receives.
        if (name.Trim ().GetUTF8Length () > 20) {
            AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
            coverPageController.showAlertPopup (Translate.T ("ALERT_CREATE_ACCOUNT_WRONG_NAME"), StringDefine.OK);
        } else {
            AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_yes_button");
            // The popup is closed through onClickBack before register runs, so the back sound also
            // plays.
            this.onClickBack ();
            coverPageController.register (name);
        }
    }

    public void endEdit(string text) {
    }
}
