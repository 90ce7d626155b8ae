using UnityEngine;

/// <summary>
/// Base of the full-screen scenes of the main menu that are not pages (the gacha): Show starts
/// it, Hide leaves it, PlayBackgroundMusic sets its music.
/// </summary>
public class MainUI : MonoBehaviour
{
	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	public virtual void PlayBackgroundMusic()
	{
	}
}
