using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// The bonus (boost) line in the hero upgrade result view: boosts used out of the maximum, with a
/// "+gain" label revealed by the animator when the upgrade added boosts.
/// </summary>
public class UIHeroUpgrade_BonusControl : iMono
{
    public Animator animator;
    public Text valueFromLabel;
    public Text valueGainLabel;

    int boostedBefore;
    int boostedAfter;
    int maxBefore;
    int maxAfter;

    int valueGain { get { return boostedAfter - boostedBefore; } }
    bool haveGain { get { return valueGain > 0; } }

    /// <summary>
    /// Shows the state before the upgrade; the animator is reset so an earlier gain does not
    /// carry over.
    /// </summary>
    public void Refresh(int boostedBefore, int boostedAfter, int maxBefore, int maxAfter)
    {
        this.boostedBefore = boostedBefore;
        this.boostedAfter = boostedAfter;
        this.maxBefore = maxBefore;
        this.maxAfter = maxAfter;

        valueFromLabel.text = boostedBefore + "/" + maxBefore;
        valueGainLabel.text = "+" + valueGain.ToString();

        animator.SetBool("isGain", false);
    }

    /// <summary>
    /// Reveals the gain (when any) and then shows the state after the upgrade.
    /// </summary>
    public IEnumerator Play()
    {
        if (haveGain)
        {
            animator.SetBool("isGain", true);
            yield return new WaitForSeconds(0.2f);
            AudioController.Play("Sounds/SFX Master/ogg/UI/ScoreBoard/score_board_pop_up");
        }

        valueFromLabel.text = boostedAfter + "/" + maxAfter;

        yield return null;
    }
}
