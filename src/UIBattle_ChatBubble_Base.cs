using UnityEngine;

/// <summary>
/// A chat bubble over a player slot of the hunting battle HUD. It shows for showTime seconds and
/// then goes away; Hide removes it at once (a newer bubble replaces it).
/// </summary>
public class UIBattle_ChatBubble_Base : iMono
{
	public float showTime = 3f;

	private bool hidden;

	protected void Show()
	{
		hidden = false;
		gameObject.SetActive(true);
		alpha = 1f;
		CancelInvoke("Hide");
		Invoke("Hide", showTime);
	}

	public void Hide()
	{
		if (hidden)
		{
			return;
		}
		hidden = true;
		CancelInvoke("Hide");
		Destroy(gameObject);
	}
}
