using UnityEngine;

/// <summary>
/// A switch circle: each unit stopping on it flips it; it counts the flips.
/// </summary>
public class Props_OnOffCircle : Props
{
	public bool isOn;
	protected int triggerCount;

	public int getTriggerCount()
	{
		return triggerCount;
	}

	public void trigger()
	{
		triggerCount++;
		isOn = !isOn;
	}

	public override PropsSaveData save()
	{
		PropsSaveData data = base.save();
		data.i1 = triggerCount;
		data.b1 = isOn;
		return data;
	}

	public override void load(PropsSaveData data)
	{
		base.load(data);
		triggerCount = data.i1;
		isOn = data.b1;
	}
}
