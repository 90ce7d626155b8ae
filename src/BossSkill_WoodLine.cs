using UnityEngine;

/// <summary>
/// The wooden line a boss draws to a monster it links: stretched each frame from the boss to the
/// monster.
/// </summary>
public class BossSkill_WoodLine : MonoBehaviour
{
	protected Transform from;
	protected Transform to;

	public void setup(Transform from, Transform to)
	{
		this.from = from;
		this.to = to;
		UpdateLine();
	}

	void Update()
	{
		UpdateLine();
	}

	/// <summary>
	/// Puts the line halfway, turns it toward the target and stretches it (x) over the distance.
	/// </summary>
	protected void UpdateLine()
	{
		if (from == null || to == null)
			return;
		Vector3 a = from.position;
		Vector3 b = to.position;
		Vector3 mid = (a + b) / 2f;
		mid.z = Mathf.Min(a.z, b.z) - 0.1f;
		transform.position = mid;
		transform.rotation = Quaternion.Euler(0, 0, Common.getAngle(a, b));
		float length = Vector2.Distance(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
		transform.localScale = new Vector3(length, transform.localScale.y == 0 ? 1f : transform.localScale.y, 1f);
	}
}
