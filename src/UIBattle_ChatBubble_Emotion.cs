using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chat bubble with one of the emoji (emotion) pictures.
/// </summary>
public class UIBattle_ChatBubble_Emotion : UIBattle_ChatBubble_Base
{
	public Image emotionImage;
	/// <summary>
	/// The emoji pictures, by emoji number.
	/// </summary>
	public Sprite[] emotionSprites;

	public void SetupAndShow(int emotionID)
	{
		if (emotionSprites != null && emotionID >= 0 && emotionID < emotionSprites.Length)
		{
			emotionImage.sprite = emotionSprites[emotionID];
		}
		Show();
	}
}
