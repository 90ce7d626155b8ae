using System;
using System.Collections.Generic;

/// <summary>
/// One wave of a stage: how it is triggered, its enemies in spawn order and its trigger value.
/// </summary>
[Serializable]
public class WaveServerData
{
	public Stage.WaveType type;
	public List<EnermyServerData> enermyList = new List<EnermyServerData>();
	public int value;

	public WaveServerData()
	{
	}

	public WaveServerData(Stage.WaveType type, List<EnermyServerData> enermyList, int value)
	{
		this.type = type;
		this.enermyList = enermyList ?? new List<EnermyServerData>();
		this.value = value;
	}
}
