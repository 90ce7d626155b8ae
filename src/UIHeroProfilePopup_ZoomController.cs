/*
 * Animates the hero profile between its normal layout and a zoomed view of the hero platform, and
 * exposes the current state in isZoomed. Both directions run the same ZoomInOut blend for 0.3 s
 * under an input hold, where offset 1 is the normal layout and 0 is the zoomed one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeroProfilePopup_ZoomController : iMono
{
    private UIHeroProfilePopup heroProfile;
    public RawImage background_Image;
    public Image blackOverlay_Image;
    public RectTransform platform_RT;
    public CanvasGroup storyButton_CG;
    public CanvasGroup detailPanel_CG;
    public CanvasGroup skillPanel_CG;

    public bool isZoomed
    {
        get; private set;
    }

    public void Setup(UIHeroProfilePopup heroProfile)
    {
        this.heroProfile = heroProfile;
    }

    /// <summary>
    /// isZoomed turns true when the tween starts, not when it ends. The detail, skill and story
    /// panels are deactivated only after they have faded to 0.
    /// </summary>
    public void ZoomIn()
    {
        isZoomed = true;
        EventSystemManager.AddHold(this, "CardZoomIn");
        Tween.Add(gameObject, 0.3f,
            (float offset) =>
            {
                ZoomInOut(1f - offset);
            },
            () =>
            {
                detailPanel_CG.gameObject.SetActive(false);
                skillPanel_CG.gameObject.SetActive(false);
                storyButton_CG.gameObject.SetActive(false);
                EventSystemManager.RemoveHold(this, "CardZoomIn");
            }, EaseType.easeInOutCubic);
    }

    /// <summary>
    /// The panels are reactivated before the tween so that their fade-in from 0 is visible.
    /// </summary>
    public void ZoomOut()
    {
        isZoomed = false;

        detailPanel_CG.gameObject.SetActive(true);
        skillPanel_CG.gameObject.SetActive(true);
        storyButton_CG.gameObject.SetActive(true);
        EventSystemManager.AddHold(this, "CardZoomOut");
        Tween.Add(gameObject, 0.3f,
            (float offset) =>
            {
                ZoomInOut(offset);
            },
            () =>
            {
                EventSystemManager.RemoveHold(this, "CardZoomOut");
            }, EaseType.easeInOutCubic);
    }

    /// <summary>
    /// At offset 0.5, for example, the platform sits at (60, -50) with scale 1.075, and the
    /// background tint is halfway between 0.7 grey and white.
    /// </summary>
    void ZoomInOut(float offset)
    {
        blackOverlay_Image.SetAlpha(offset);

        storyButton_CG.alpha = offset;
        detailPanel_CG.alpha = offset;
        skillPanel_CG.alpha = offset;

        float platformScaleOffset = Mathf.Lerp(1.15f, 1f, offset);
        platform_RT.anchoredPosition = new Vector2(Mathf.Lerp(0f, 120f, offset), Mathf.Lerp(-100f, 0f, offset));
        platform_RT.localScale = new Vector3(platformScaleOffset, platformScaleOffset, platformScaleOffset);

        background_Image.color = Color.Lerp(new Color(0.7f, 0.7f, 0.7f, 1f), new Color(1f, 1f, 1f, 1f), offset);
        background_Image.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(50f, -40f, offset), Mathf.Lerp(280f, 300f, offset));
    }
}
