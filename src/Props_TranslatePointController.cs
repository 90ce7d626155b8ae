using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the points a unit may be moved to (its children): a boss digging away comes out at one
/// of them, drawn with the battle's random numbers.
/// </summary>
public class Props_TranslatePointController : Props
{
	public List<Transform> points = new List<Transform>();

	public Transform GetRandomTranslatePoint()
	{
		if (points.Count == 0)
		{
			for (int i = 0; i < transform.childCount; i++)
				points.Add(transform.GetChild(i));
		}
		if (points.Count == 0)
			return transform;
		int index = TempSceneController.GetInstance().getRandomRange(0, points.Count);
		if (index < 0 || index >= points.Count)
			index = 0;
		return points[index];
	}
}
