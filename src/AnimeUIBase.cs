using UnityEngine;

/// <summary>
/// Base of the story scene's UI objects. enable shows or hides the object's UI (its canvases and
/// graphics) while the object itself keeps running.
/// </summary>
public class AnimeUIBase : MonoBehaviour
{
	bool isEnabled = true;

	public virtual void Awake()
	{
	}

	public bool enable
	{
		get { return isEnabled; }
		set
		{
			isEnabled = value;
			foreach (Canvas canvas in GetComponentsInChildren<Canvas>(true))
				canvas.enabled = value;
			foreach (UnityEngine.UI.Graphic graphic in GetComponentsInChildren<UnityEngine.UI.Graphic>(true))
				graphic.enabled = value;
		}
	}
}
