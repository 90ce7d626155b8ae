/*
 * Result header that shows the stage name and one star per objective, then plays the stars one
 * after another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleResult_HeaderWithStars : UIBattleResult_Component
{
	public Text stageName_Label;

	public GameObject objectiveStar_Prefab;

	public RectTransform objectiveStarContainer_RT;

	private List<UIBattleResult_ObjectiveStar> objectiveStars = new List<UIBattleResult_ObjectiveStar>();

	private bool canSkip = true;

	public override void Setup(UIBattleResult_Data resultData)
	{
		stageName_Label.text = resultData.stageName;
		foreach (UIBattleResult_Data.Objective objective in resultData.objectives)
		{
			// Stars are created in objective order, which is also the order they play in.
			UIBattleResult_ObjectiveStar uIBattleResult_ObjectiveStar = InstantiateAt<UIBattleResult_ObjectiveStar>(objectiveStar_Prefab, objectiveStarContainer_RT, true);
			uIBattleResult_ObjectiveStar.Setup(objective);
			objectiveStars.Add(uIBattleResult_ObjectiveStar);
		}
	}

	public override IEnumerator Play()
	{
		// Returns after one frame while the star sequence keeps running on its own coroutine.
		// GetCanSkip stays true until that sequence finishes or ForceDone is called.
		StartCoroutine(_Play());
		yield return null;
	}

	private IEnumerator _Play()
	{
		if (objectiveStars.Count > 0)
		{
			yield return new WaitForSeconds(0.2f);
			foreach (UIBattleResult_ObjectiveStar objectiveStar in objectiveStars)
			{
				// Each star's Play returns how long to wait before the next star starts.
				yield return new WaitForSeconds(objectiveStar.Play());
			}
			yield return new WaitForSeconds(0.2f);
		}
		canSkip = false;
	}

	public override void ForceDone()
	{
		canSkip = false;
		foreach (UIBattleResult_ObjectiveStar objectiveStar in objectiveStars)
		{
			objectiveStar.ForceDone();
		}
	}

	public override bool GetCanSkip()
	{
		return canSkip;
	}
}
