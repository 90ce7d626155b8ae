/*
 * Keeps the HUD's wave counter, hunting points and tutorial button in step with their UI elements.
 * Each setter stores the value first, then writes it to its Text, and skips any element not
 * assigned in the scene.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The top bar of the battle HUD: wave counter, tutorial button and the hunting points.
/// </summary>
public class BattleUIHud : MonoBehaviour
{
	public Text waveText;
	public GameObject tutorialButton;
	public Text personalPointText;
	public Text teamPointText;

	public int wave;
	public int totalWave;
	public int personalPoint;
	public int teamPoint;

	public void SetWave(int wave)
	{
		// Reuses the stored total, so later calls can change only the wave number.
		SetWave(wave, totalWave);
	}

	public void SetWave(int wave, int totalWave)
	{
		this.wave = wave;
		this.totalWave = totalWave;
		if (waveText != null)
			waveText.text = totalWave > 0 ? wave + "/" + totalWave : wave.ToString();
	}

	public void SetTutorialButton(bool show)
	{
		if (tutorialButton != null)
			tutorialButton.SetActive(show);
	}

	public void SetPersonalPoint(int point)
	{
		personalPoint = point;
		if (personalPointText != null)
			personalPointText.text = point.ToString();
	}

	public void SetTeamPoint(int point)
	{
		teamPoint = point;
		if (teamPointText != null)
			teamPointText.text = point.ToString();
	}
}
