using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One stage objective in the result header: its description, and a star that lights up with a
/// pop when the objective was achieved.
/// </summary>
public class UIBattleResult_ObjectiveStar : iMono
{
	public Text description_Label;
	public Image star_Image;

	private UIBattleResult_Data.Objective objective;
	private bool isDone;

	private const float starTime = 0.3f;
	private const float failTime = 0.1f;

	public void Setup(UIBattleResult_Data.Objective objective)
	{
		this.objective = objective;
		description_Label.text = objective.description;
		star_Image.gameObject.SetActive(false);
	}

	/// <summary>
	/// Reveals this objective and returns how long its reveal takes; a star already shown
	/// returns 0.
	/// </summary>
	public float Play()
	{
		if (isDone)
			return 0f;
		isDone = true;
		if (!objective.isDone)
			return failTime;

		star_Image.gameObject.SetActive(true);
		StartCoroutine(PopIn());
		return starTime;
	}

	private IEnumerator PopIn()
	{
		Transform star = star_Image.transform;
		for (float t = 0; t < starTime; t += Time.deltaTime)
		{
			float scale = Easing.easeOutBack(2f, 1f, t / starTime);
			star.localScale = new Vector3(scale, scale, scale);
			yield return null;
		}
		star.localScale = Vector3.one;
	}

	public void ForceDone()
	{
		isDone = true;
		StopAllCoroutines();
		star_Image.gameObject.SetActive(objective.isDone);
		star_Image.transform.localScale = Vector3.one;
	}
}
