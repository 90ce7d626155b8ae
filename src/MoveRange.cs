using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Trigger on the movable base of a super skill (the spot a hero will fly or teleport to): it
/// keeps the colliders it overlaps, so the spot is valid only while it touches nothing solid; the
/// base turns red while it is not.
/// </summary>
public class MoveRange : MonoBehaviour
{
	protected List<Collider2D> overlaps = new List<Collider2D>();

	public bool isValid
	{
		get
		{
			overlaps.RemoveAll(c => c == null || !c.enabled || !c.gameObject.activeInHierarchy);
			return overlaps.Count == 0;
		}
	}

	/// <summary>Whether the skill may fire with its base here.</summary>
	public bool canFire()
	{
		return isValid;
	}

	/// <summary>Forgets the overlaps (the base was moved back to its start).</summary>
	public void reset()
	{
		overlaps.Clear();
		refreshColor();
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other == null || other.isTrigger || other.GetComponent<Heros>() != null)
			return;
		if (!overlaps.Contains(other))
			overlaps.Add(other);
		refreshColor();
	}

	void OnTriggerExit2D(Collider2D other)
	{
		overlaps.Remove(other);
		refreshColor();
	}

	void OnDisable()
	{
		overlaps.Clear();
		refreshColor();
	}

	void refreshColor()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null)
			sr.color = isValid ? new Color(1, 1, 1, 0.5f) : new Color(1, 0.3f, 0.3f, 0.5f);
	}
}
