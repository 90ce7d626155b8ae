using UnityEngine;

/// <summary>
/// The six-star heroes' super magic circle ("skillWaterMagicCircle6star") kept as a child of the
/// caster. Casting the skill again while it exists shows it again instead of laying a second
/// circle: it is switched on and its show animation restarts.
/// </summary>
public class MagicCircle_SIXSTARSUPERCIRCLE : MonoBehaviour
{
	public void showAgain()
	{
		gameObject.SetActive(true);
		Animation anim = GetComponent<Animation>();
		if (anim != null)
		{
			anim.Stop();
			anim.Play();
		}
	}
}
