using UnityEngine;

/// <summary>
/// A vine drawn from a hero to a monster it binds (the Rafflesia pull), following both.
/// </summary>
public class FlowerLine : MonoBehaviour
{
	public LineRenderer line;
	public Transform from;
	public Transform to;
	public int type;

	public void setup(Transform from, Transform to, int type)
	{
		this.from = from;
		this.to = to;
		this.type = type;
		if (line == null)
			line = GetComponent<LineRenderer>();
		if (line == null)
			line = gameObject.AddComponent<LineRenderer>();
		UpdateLine();
	}

	public void UpdateLine()
	{
		if (from == null || to == null || line == null)
			return;
		line.SetPosition(0, new Vector3(from.position.x, from.position.y, -1f));
		line.SetPosition(1, new Vector3(to.position.x, to.position.y, -1f));
	}

	void LateUpdate()
	{
		UpdateLine();
	}
}
