/*
 * Shows a hero's profile as a pop-up. SetupAndShow queues the hero's DLC assets and the icons of
 * its favourite equipment, then waits for a short download. Once the download finishes, it hands
 * itself to the attribute, zoom and more-info sub-controllers, which read heroData and mode back
 * from it, fills the attribute view and registers the pop-up. The back button and card taps go
 * through one handler that closes the innermost open layer first. Skill details open as a child
 * pop-up through ShowSkill. Show and Dismiss override the base animations to lock input while
 * scaling in and to remove particle effects before closing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using DLC;

public class UIHeroProfilePopup : MainUIPopUp
{
    public enum Mode
    {
        NORMAL,
        GALLERY
    }
    
    public UIHeroProfilePopup_Attribute attribute;
    public UIHeroProfilePopup_ZoomController zoomController;
    public UIHeroProfilePopup_MoreInfoController moreInfoController;

    public GameObject skillPopupPrefab;
    public RectTransform skillPopup_RT;
    private UIHeroProfilePopup_Skill skillPopup;

    public UIHeroData heroData
    {
        get; private set;
    }

    public Mode mode
    {
        get; private set;
    }

    public Button mainButton;

    /// <summary>
    /// Instantiates the configured prefab at the staging area; nothing is filled or registered
    /// until SetupAndShow is called on the result.
    /// </summary>
    public static UIHeroProfilePopup Get()
    {
        UIHeroProfilePopup ui = iMono.InstantiateAtStaging<UIHeroProfilePopup>(MainUIConfig.GetInstance().mainUIHeroProfilePopup_GO);
        return ui;
    }

    /// <summary>
    /// Dismiss callbacks are added with +=, so calling this twice on one instance keeps both.
    /// heroData and mode are stored before the download starts so the sub-controllers can read them
    /// inside the completion callback.
    /// </summary>
    public void SetupAndShow(UIHeroData heroData, Mode mode = Mode.NORMAL, Action onAfterDismiss = null)
    {
        if (onAfterDismiss != null)
        {
            this.onAfterDismiss += onAfterDismiss;
        };
        this.heroData = heroData;
        this.mode = mode;

        Controller.AddAsset(heroData.GetAllDLCs());

        List<int> favEquipmentIDs = ServerConnection.GetInstance().GetFavouriteEquipmentByCardID(heroData.cardID);
        foreach (var favEquipmentID in favEquipmentIDs)
        {
            Controller.AddAsset(new TextureRawBundleAsset(UIEquipmentData.GetIconSpriteName(favEquipmentID)));
        }

        // Setup has to run before Refresh: the attribute view builds its skill and equipment icons
        // in Setup, and Refresh reads those icons and heroData through the profile it was given
        // there.
        Controller.StartDownload((List<Asset> assets) =>
        {
            attribute.Setup(this);
            zoomController.Setup(this);
            moreInfoController.Setup(this);

            attribute.Refresh();

            Register();
        }, DownloadType.SHORT_DOWNLOAD);
    }

    /// <summary>
    /// Closes one layer per tap, innermost first: zoom, then the story panel, then an open skill
    /// popup. Only when none of these is open does it call Unregister on the profile itself.
    /// </summary>
    public void OnClicked_Card()
    {
        if (zoomController.isZoomed)
        {
            AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
            zoomController.ZoomOut();
        }
        else if (moreInfoController.isShow)
        {
            AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
            moreInfoController.OnClicked_StoryButton();
        }
        else if (skillPopup != null)
        {
            skillPopup.OnClicked_Back();
        }
        else
        {
            Unregister();
        }
    }

    public void ShowSkill(UISkillData skillData)
    {
        skillPopup = iMono.InstantiateAt<UIHeroProfilePopup_Skill>(skillPopupPrefab, skillPopup_RT, true);
        skillPopup.Setup(skillData);
    }

    public void OnClicked_Zoom()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
        zoomController.ZoomIn();
    }

    public void OnClicked_Story()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_general_select_button");
        moreInfoController.OnClicked_StoryButton();
    }

    public override void OnClicked_BackButton()
    {
        OnClicked_Card();
    }

    /// <summary>
    /// Input stays locked for the whole 0.1 s tween: isBusy is set, the main button is disabled and
    /// a SHOW popup hold is kept until the end callback. Meanwhile alpha fades from 0 to 1 and the
    /// content scale eases from 1.3 down to 1.
    /// </summary>
    public override void Show(ShowAnimationType showType = ShowAnimationType.POP_UP)
    {
        isBusy = true;
        mainButton.interactable = false;

        if (useDefaultSound)
        {
            AudioController.Play("Sounds/SFX Master/ogg/UI/General/UI_menu_slide_back");
        }

        Tween.Add(gameObject, 0.1f,
            () =>
            {
                EventSystemManager.AddPopupHold(this, "SHOW");

                alpha = 0f;
                mainContent_T.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            },
            (offset) =>
            {
                alpha = Easing.easeOutCubic(0f, 1f, offset);
                float offsetFloat = Easing.easeOutCubic(1.3f, 1f, offset);
                mainContent_T.localScale = new Vector3(offsetFloat, offsetFloat, offsetFloat);
            },
            () =>
            {
                EventSystemManager.RemovePopupHold(this, "SHOW");
                mainButton.interactable = true;

                if (onAfterShow != null)
                    onAfterShow();

                isBusy = false;

                if (EventSystem.current != null)
                {
                    EventSystem.current.firstSelectedGameObject = null;
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }, EaseType.linear);
    }

    /// <summary>
    /// Destroys every particle system object under the pop-up before the base dismiss animation
    /// runs.
    /// </summary>
    public override void Dismiss(DismissAnimationType dismissType = DismissAnimationType.POP_DOWN, bool destroyAutomatically = true)
    {
        ParticleSystem[] ps = gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in ps)
        {
            Destroy(p.gameObject);
        }

        base.Dismiss(dismissType, destroyAutomatically);
    }
}
