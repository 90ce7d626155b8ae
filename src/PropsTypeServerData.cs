using System;

/// <summary>
/// The shared parameters of one kind of prop: how many turns it lasts, its value and range.
/// </summary>
[Serializable]
public class PropsTypeServerData
{
	public int turn;
	public float value;
	public float range;

	public PropsTypeServerData()
	{
	}

	public PropsTypeServerData(int turn, float value, float range)
	{
		this.turn = turn;
		this.value = value;
		this.range = range;
	}
}
