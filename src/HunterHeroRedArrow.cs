using UnityEngine;

/// <summary>
/// The arrow over a hero in a hunting battle, in the colour of its player's seat. setup is
/// called on the prefab before it is instantiated, so it only sets serialized state that the
/// copy carries.
/// </summary>
public class HunterHeroRedArrow : MonoBehaviour
{
	public SpriteRenderer arrowRenderer;
	/// <summary>
	/// One sprite per seat (1P to 4P).
	/// </summary>
	public Sprite[] playerSprites;
	public int playerIndex;

	public void setup(int i)
	{
		playerIndex = i;
		if (arrowRenderer != null && playerSprites != null && i >= 0 && i < playerSprites.Length)
		{
			arrowRenderer.sprite = playerSprites[i];
		}
	}
}
