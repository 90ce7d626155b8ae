/*
 * Shows a passive skill's icon, name and description as a child pop-up that scales in over a
 * tinted overlay and destroys itself when dismissed. isBusy is held through both animations, so
 * OnClicked_Back is ignored while either one is running.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeroProfilePopup_Skill : iMono
{
    public RectTransform mainContent_T;
    public Text name_Label;
    public Text desciprtion_Label;
    SkillIcon skillIcon;
    public RectTransform skillIconContainer_RT;

    bool isBusy;
    private MainUIGeneralPopup_ButtonControl buttonControl;

    public RawImage overlayImage;
    /// <summary>
    /// Upper bound for the overlay tint; currentAlpha clamps every value it is given to the range 0
    /// to maxAlpha.
    /// </summary>
    private float maxAlpha = 0.5f;

    public void Setup(UISkillData skillData)
    {
        skillIcon = SkillIcon.Load(skillIconContainer_RT);
        skillIcon.Setup(skillData);

        name_Label.text = skillData.skillName;
        desciprtion_Label.text = skillData.skillDescription;

        MainUIGeneralPopup_ButtonData backButtonData = new MainUIGeneralPopup_ButtonData("BACK", () => OnClicked_Back(), true)
            .SetButtonStyle(MainUIGeneralPopup_ButtonData.Style.DARK);

        Show();
    }

    void SetupButton(MainUIGeneralPopup_ButtonData buttonData01, MainUIGeneralPopup_ButtonData buttonData02 = null)
    {
        if (buttonControl == null)
        {
            buttonControl = MainUIConfig.GetInstance().GetGeneralPopupButtonControl(mainContent_T);
        }
        buttonControl.Setup(buttonData01, buttonData02);
    }

    public void OnClicked_Back()
    {
        if (!isBusy)
        {
            Dismiss();
        }
    }

    /// <summary>
    /// Over 0.26 s the content scale eases from 1.3 to 1 on an ease-out-back curve, content alpha
    /// rises to 1 and the overlay rises to maxAlpha. A SHOW popup hold covers the whole animation.
    /// </summary>
    void Show()
    {
        alpha = 0f;
        mainContent_T.localScale = Vector3.zero;

        isBusy = true;

        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");
        Tween.Add(gameObject, 0.26f,
            () =>
            {
                EventSystemManager.AddPopupHold(this, "SHOW");

                alpha = 0f;
                mainContent_T.localScale = new Vector3(0.01f, 0.01f, 0.01f);

            },
            (offset) =>
            {
                alpha = Easing.easeOutCubic(0f, 1f, offset);
                float offsetFloat = Easing.easeOutBack(1.3f, 1f, offset);
                mainContent_T.localScale = new Vector3(offsetFloat, offsetFloat, offsetFloat);

                currentAlpha = Easing.easeOutCubic(0f, maxAlpha, offset);
            },
            () =>
            {
                EventSystemManager.RemovePopupHold(this, "SHOW");

                isBusy = false;
            }, EaseType.linear);
    }

    /// <summary>
    /// isBusy stays true for the whole 0.2 s fade, so further back clicks are ignored. At the end
    /// the popup hold is released and the game object is destroyed.
    /// </summary>
    public virtual void Dismiss()
    {
        isBusy = true;

        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_cross_button");
        Tween.Add(gameObject, 0.2f,
           () =>
           {
               EventSystemManager.AddPopupHold(this, "DISMISS");
           },
           (offset) =>
           {
               alpha = Easing.easeOutCubic(1f, 0f, offset);
               // Content shrinks from full to half size while fading out, and the overlay eases
               // back to 0.
               float offsetFloat = Easing.easeInCubic(1f, 0.5f, offset);
               mainContent_T.localScale = new Vector3(offsetFloat, offsetFloat, offsetFloat);

               currentAlpha = Easing.easeInCubic(maxAlpha, 0f, offset);
           },
           () =>
           {
               EventSystemManager.RemovePopupHold(this, "DISMISS");
               Destroy(gameObject);

                isBusy = false;
            }, EaseType.linear);
    }

    /// <summary>
    /// Overlay strength, stored as the overlay colour's alpha; the setter writes the clamped value
    /// to both the green channel and alpha, with red and blue at 0.
    /// </summary>
    float currentAlpha
    {
        get
        {
            return overlayImage.color.a;
        }

        set
        {
            overlayImage.color = new Color(0, Mathf.Clamp(value, 0, maxAlpha), 0, Mathf.Clamp(value, 0, maxAlpha));
        }
    }
}
