using System;
using System.Collections.Generic;

/// <summary>
/// The battle statistics in a form JsonUtility can save with a battle in progress.
/// </summary>
[Serializable]
public class StatisticControllerData
{
	public List<string> intKeys = new List<string>();
	public List<int> intValues = new List<int>();
	public List<string> floatKeys = new List<string>();
	public List<float> floatValues = new List<float>();
	public List<string> circleKeys = new List<string>();
	public List<CustomLandOnCircleStat> circleStats = new List<CustomLandOnCircleStat>();
}
