/*
 * Slides the more-info panel in and out of the hero profile and tracks whether it is open in
 * isShow. The panel is instantiated on the first PopUp and reused afterwards, so its contents are
 * filled from the profile only that once.
 */
using UnityEngine;

public class UIHeroProfilePopup_MoreInfoController : iMono
{
    private UIHeroProfilePopup heroProfile;
    public GameObject moreInfoPrefab;
    public RectTransform moreInfoContainer_RT;
    private UIHeroProfilePopup_MoreInfo moreInfo;
    public CanvasGroup moreInfoCanvasGroup;

    public bool isShow;

    public void Setup(UIHeroProfilePopup heroProfile)
    {
        this.heroProfile = heroProfile;
    }

    public void OnClicked_StoryButton()
    {
        if (isShow)
        {
            PopOut();
        }
        else
        {
            PopUp();
        }
    }

    void SetupMoreInfo()
    {
        if (moreInfo == null)
        {
            moreInfo = iMono.InstantiateAt<UIHeroProfilePopup_MoreInfo>(moreInfoPrefab, moreInfoContainer_RT, true);
            moreInfo.Setup(heroProfile);
        }
    }

    /// <summary>
    /// An input hold is kept for the 0.3 s slide, and isShow turns true only when the slide ends.
    /// </summary>
    void PopUp()
    {
        EventSystemManager.AddHold(this, "CardStoryPopup");
        SetupMoreInfo();
        
        Tween.Add(gameObject, 0.3f,
            () =>
            {
                PopInOut(0f);
                moreInfoContainer_RT.gameObject.SetActive(true);
            },
            (float offset) =>
            {
                PopInOut(offset);
            },
            () =>
            {
                isShow = true;
                EventSystemManager.RemoveHold(this, "CardStoryPopup");
            }, EaseType.easeInOutCubic);
    }

    /// <summary>
    /// Plays the same motion in reverse, then deactivates the container once it has fully faded
    /// out.
    /// </summary>
    void PopOut()
    {
        EventSystemManager.AddHold(this, "CardStoryPopout");
        Tween.Add(gameObject, 0.3f,
            (float offset) =>
            {
                PopInOut(1f-offset);
            },
            () =>
            {
                isShow = false;
                moreInfoContainer_RT.gameObject.SetActive(false);
                EventSystemManager.RemoveHold(this, "CardStoryPopout");
            }, EaseType.easeInOutCubic);
    }

    /// <summary>
    /// At offset 0 the panel sits one panel-height above its resting Y of -100 with alpha 0. For
    /// example, a 400-high panel starts at 300 and settles at -100 fully opaque.
    /// </summary>
    void PopInOut(float offset)
    {
        moreInfoContainer_RT.anchoredPosition = new Vector2(0, Mathf.Lerp(-100f + moreInfoContainer_RT.rect.height, -100f, offset));
        moreInfoCanvasGroup.alpha = offset;
    }
}
