using System;

/// <summary>
/// The shared parameters of one kind of functional area: how many turns it lasts, its value
/// and its range.
/// </summary>
[Serializable]
public class FunctionalAreaTypeServerData
{
	public int turn;
	public float value;
	public float range;

	public FunctionalAreaTypeServerData()
	{
	}

	public FunctionalAreaTypeServerData(int turn, float value, float range)
	{
		this.turn = turn;
		this.value = value;
		this.range = range;
	}
}
