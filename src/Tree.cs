using UnityEngine;

/// <summary>
/// A tree of the map: a solid obstacle that shakes when a unit bumps into it.
/// </summary>
public class Tree : MonoBehaviour
{
	public const string SHAKE_CLIP = "shake";

	void OnCollisionEnter2D(Collision2D coll)
	{
		Animation anim = GetComponent<Animation>();
		if (anim != null && anim.GetClip(SHAKE_CLIP) != null)
			anim.Play(SHAKE_CLIP);
	}
}
