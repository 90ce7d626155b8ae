using UnityEngine;

/// <summary>
/// A tower that a hero switches by bumping into it (collidsed stays set once hit).
/// </summary>
public class Props_OnOffTower : Props
{
	public bool collidsed;

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (coll.gameObject.GetComponent<Heros>() != null)
			collidsed = true;
	}

	public override PropsSaveData save()
	{
		PropsSaveData data = base.save();
		data.b1 = collidsed;
		return data;
	}

	public override void load(PropsSaveData data)
	{
		base.load(data);
		collidsed = data.b1;
	}
}
