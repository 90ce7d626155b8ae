/*
 * Animates the target hero's level and experience bar after an upgrade. Refresh must be called
 * first: it stores the before and after hero data and the experience gained, shows the starting
 * level and progress, and hides the gain and level-up markers. Play then runs as a coroutine and
 * covers three cases: a fill within the same level; a fill to full followed by a level count-up
 * and a refill; or a level-up into max level, where the bar refills completely and the max marker
 * appears.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIHeroUpgrade_LevelControl : iMono
{
    #region Variables (Public)
    public Text levelLabel;
    public Text percentageLabel;
    public Text expLabel;
    public Image progressImage;
    public GameObject levelUpGO;
    public GameObject levelMaxGO;
    #endregion

    #region Variables (Private)
    int expGain;
    UIHeroData fromHeroData;
    UIHeroData toHeroData;
    #endregion

    #region Methods (Public)
    public void Refresh(UIHeroData fromHeroData, UIHeroData toHeroData, int expGain)
    {
        this.fromHeroData = fromHeroData;
        this.toHeroData = toHeroData;
        this.expGain = expGain;
        
        this.levelLabel.text = fromHeroData.level.ToString();
        this.expLabel.text = "+" + expGain.ToString();

        this.expLabel.gameObject.SetActive(false);
        this.levelUpGO.SetActive(false);
        

        // A hero already at max level shows a full bar with no percentage, and Play later skips
        // its animation for this case.
        if (fromHeroData.isMaxLevel)
        {
            this.levelMaxGO.SetActive(true);
            this.progressImage.fillAmount = 1f;
            this.percentageLabel.text = string.Empty;
        }
        else
        {
            this.levelMaxGO.SetActive(false);
            this.progressImage.fillAmount = fromHeroData.expProgress;
            this.percentageLabel.text = fromHeroData.expProgress.ToPercentageString(0);
        }
    }

    public IEnumerator Play()
    {
        // Nothing is animated when the hero was already at max level or gained no experience; only
        // the trailing pause runs.
        if (!fromHeroData.isMaxLevel && expGain > 0)
        {
            AudioController.Play("Sounds/SFX Master/ogg/UI/ScoreBoard/score_board_pop_up");
            this.expLabel.gameObject.SetActive(true);

            //Show exp text
            yield return new WaitForSeconds(0.3f);

            //Setup data for transition
            if (toHeroData.level == fromHeroData.level)
            {
                // The bar and the percentage label follow the same interpolated value for 0.5
                // seconds, and the wait below matches that duration.
                Tween.Add(gameObject, 0.5f, (offset)=> {
                    this.progressImage.fillAmount = Mathf.Lerp(fromHeroData.expProgress, toHeroData.expProgress, offset);
                    this.percentageLabel.text = Mathf.Lerp(fromHeroData.expProgress, toHeroData.expProgress, offset).ToPercentageString(0);
                    AudioController.Play("Sounds/SFX Master/ogg/UI/ScoreBoard/blue_level_bar", volume: 0);
                },EaseType.linear);
                
                yield return new WaitForSeconds(0.5f);
            }
            else if (toHeroData.level > fromHeroData.level)
            {
                Tween.Add(gameObject, 0.5f, (offset) =>
                {
                    this.progressImage.fillAmount = Mathf.Lerp(fromHeroData.expProgress, 1f, offset);
                    this.percentageLabel.text = Mathf.Lerp(fromHeroData.expProgress, 1f, offset).ToPercentageString(0);
                    AudioController.Play("Sounds/SFX Master/ogg/UI/ScoreBoard/blue_level_bar", volume: 0);
                },EaseType.linear);

                // Waits 0.7 seconds, 0.2 longer than the fill tween, before the level count-up
                // starts.
                yield return new WaitForSeconds(0.7f);

                Tween.Add(gameObject, 0.2f, (offset)=>{
                    // CeilToInt makes the label move to the next level as soon as the offset
                    // passes zero. For example, from 10 to 13 it shows 11 at offset 0.1, because
                    // 10.3 rounds up.
                    levelLabel.text = Mathf.CeilToInt(Mathf.Lerp(fromHeroData.level, toHeroData.level, offset)).ToString();
                },EaseType.linear);

                AudioController.Play("Sounds/SFX Master/ogg/UI/Fuse/fuse_level_up");
                this.levelUpGO.SetActive(true);

                yield return new WaitForSeconds(0.5f);

                if (toHeroData.isMaxLevel)
                {
                    this.percentageLabel.text = string.Empty;

                    Tween.Add(gameObject, 0.3f, (offset) =>
                    {
                        // At max level the bar restarts from empty and fills to full, and the
                        // percentage label stays blank.
                        this.progressImage.fillAmount = Mathf.Lerp(0, 1f, offset);
                        AudioController.Play("Sounds/SFX Master/ogg/UI/ScoreBoard/blue_level_bar", volume: 0);
                    }, EaseType.linear);

                    yield return new WaitForSeconds(0.7f);

                    this.levelMaxGO.SetActive(true);
                    AudioController.Play("Sounds/SFX Master/ogg/UI/Fuse/fuse_level_up");
                }
                else
                {
                    Tween.Add(gameObject, 0.3f, (offset) =>
                    {
                        // Otherwise the bar restarts from empty and fills to the new level's
                        // progress, with the percentage following it.
                        this.progressImage.fillAmount = Mathf.Lerp(0, toHeroData.expProgress, offset);
                        this.percentageLabel.text = Mathf.Lerp(0, toHeroData.expProgress, offset).ToPercentageString(0);
                        AudioController.Play("Sounds/SFX Master/ogg/UI/ScoreBoard/blue_level_bar", volume: 0);
                    }, EaseType.linear);

                    yield return new WaitForSeconds(0.7f);
                }
            }
        }

        yield return new WaitForSeconds(0.3f);
    }
    #endregion
}
