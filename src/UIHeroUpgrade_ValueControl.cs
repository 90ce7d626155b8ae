/*
 * Shows one upgrade stat as a before value plus a gain. Setup sets the translated title and zeroes
 * both values; Refresh stores before and after and resets the gain animation; Play switches the
 * animator to its gain state only when the value rose.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIHeroUpgrade_ValueControl : iMono
{
    #region Variables (Public)
    public Animator animator;
    public Text titleLabel;
    public Text valueFromLabel;
    public Text valueGainLabel;
    #endregion

    #region Variables (Private)
    int valueBefore;
    int valueAfter;
    #endregion

    #region Properties
    /// <summary>
    /// The gain is after minus before; for example, 120 to 150 gives +30. A drop or no change
    /// counts as no gain, so Play skips the animation.
    /// </summary>
    int valueGain { get { return valueAfter - valueBefore; } }
    bool haveGain { get { return valueGain > 0; } }
    #endregion

    #region Methods (Public)
    public void Setup(string title)
    {
        this.valueBefore = 0;
        this.valueAfter = 0;

        titleLabel.text = Translate.T(title);
    }

    public void Refresh(int valueBefore, int valueAfter)
    {
        this.valueBefore = valueBefore;
        this.valueAfter = valueAfter;
        this.valueFromLabel.text = valueBefore.ToString();
        this.valueGainLabel.text = "+" + valueGain.ToString();

        animator.SetBool("isGain", false);
    }

    public IEnumerator Play()
    {
        if (haveGain)
        {
            animator.SetBool("isGain", haveGain);
            yield return new WaitForSeconds(0.2f);
        }

        yield return null;
    }

    public void ShowResult()
    {
        AudioController.Play("Sounds/SFX Master/ogg/UI/ScoreBoard/score_board_pop_up");
        valueFromLabel.text = valueAfter.ToString();
    }
    #endregion
}
