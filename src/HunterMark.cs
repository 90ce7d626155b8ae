using UnityEngine;

/// <summary>
/// A player's mark on the hunting battle field (one per seat, reused). It shows the seat's
/// sprite at the marked world point until it is hidden.
/// </summary>
public class HunterMark : MonoBehaviour
{
	public SpriteRenderer markRenderer;
	/// <summary>
	/// One sprite per seat (1P to 4P).
	/// </summary>
	public Sprite[] playerSprites;

	public void show(int playerId, Vector2 pos)
	{
		transform.position = new Vector3(pos.x, pos.y, transform.position.z);
		if (markRenderer != null && playerSprites != null && playerId >= 0 && playerId < playerSprites.Length)
		{
			markRenderer.sprite = playerSprites[playerId];
		}
		gameObject.SetActive(true);
		// The appear animation restarts when a seat marks again.
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Stop();
			anim.Play();
		}
	}

	public void hide()
	{
		gameObject.SetActive(false);
	}
}
