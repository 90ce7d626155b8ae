/*
 * Shows hunting-mode point totals and hides itself in other modes. It has no animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIBattleResult_HuntingTranscript : UIBattleResult_Component
{
	public RectTransform mainContainer_RT;

	public Text[] value_Labels;

	public override void Setup(UIBattleResult_Data resultData)
	{
		mainContainer_RT.gameObject.SetActive(resultData.isHuntingMode);
		if (resultData.isHuntingMode)
		{
			// value_Labels needs at least six entries, filled in this fixed order: totalPoint,
			// point, kill, die, damage, hurt.
			value_Labels[0].text = resultData.huntingPoint.totalPoint.ToNumberString();
			value_Labels[1].text = resultData.huntingPoint.point.ToNumberString();
			value_Labels[2].text = resultData.huntingPoint.kill.ToNumberString();
			value_Labels[3].text = resultData.huntingPoint.die.ToNumberString();
			value_Labels[4].text = resultData.huntingPoint.damage.ToNumberString();
			value_Labels[5].text = resultData.huntingPoint.hurt.ToNumberString();
		}
	}

	public override IEnumerator Play()
	{
		yield return null;
	}

	public override void ForceDone()
	{
	}
}
